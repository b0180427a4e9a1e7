/*
 * Shows a button that opens a context menu of the items given through DisplayMenuItems and raises
 * OnSelectedMenuItem when a leaf item is chosen. Assigning DisplayMenuItems copies the given tree
 * into a holder item. Each click then rebuilds the context menu by copying the holder's entries
 * again, so the caller's own items are not what appears on screen. Every leaf copy is wired to
 * MenuItem_Clicked, which passes the clicked copy on as sender.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;

namespace Privaro.WinForms
{
  public class MenuButton : UserControl
  {
    #region Fields (6) 

    private string _text;
    private List<ToolStripMenuItem> _displayMenuItems;
    /// <summary>
    /// Not added to any menu here. It only holds the copied menu tree as its drop-down items, and
    /// each button click builds the context menu from that tree.
    /// </summary>
    private ToolStripMenuItem _selectedToolStripMenuItem;
    private ContextMenuStrip _contextMenuStrip;
    private IContainer components;
    private Button uxMenuButton;

    #endregion Fields 

    #region Constructors (1) 

    public MenuButton()
    {
      InitializeComponent();

      _contextMenuStrip = new ContextMenuStrip(components);
      _contextMenuStrip.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(1)));

      _selectedToolStripMenuItem = new ToolStripMenuItem();
      _selectedToolStripMenuItem.Font = new Font(FontFamily.GenericSansSerif, 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte)(1)));
    }

    #endregion Constructors 

    #region Properties (3) 

    [DefaultValue("")]
    public override string Text
    {
      // The getter reads the button itself, and _text only mirrors the last value set.
      get { return uxMenuButton.Text; }
      set
      {
        _text = value;
        uxMenuButton.Text = _text;
      }
    }

    public List<ToolStripMenuItem> DisplayMenuItems
    {
      get { return _displayMenuItems; }
      set 
      {
        // A null assignment is ignored and keeps the previous items. The list is kept by reference
        // but copied into the holder only here, so items added to it later appear only after it is
        // assigned again.
        if (value != null)
        {
          _displayMenuItems = value;
          _selectedToolStripMenuItem.DropDownItems.Clear();
          foreach (ToolStripMenuItem dropDownItem in _displayMenuItems)
          {
            AddMenuItemAndSetEventHandler(_selectedToolStripMenuItem, dropDownItem);
          }
        }
      }
    }

    public ToolStripMenuItem SelectedToolStripMenuItem
    {
      get { return _selectedToolStripMenuItem; }
    }

    #endregion Properties 

    #region Events and Handlers (2) 

    public event EventHandler OnSelectedMenuItem;

    private void uxMenuButton_Click(object sender, EventArgs e)
    {
      // Rebuilt on every click from the holder. Only top-level entries titled "-" become
      // separators, and each entry must be a ToolStripMenuItem or the cast throws. An entry with
      // children gets copies of them and, as in the holder, no click handler of its own.
      _contextMenuStrip.Items.Clear();
      foreach (var item in _selectedToolStripMenuItem.DropDownItems)
      {
        ToolStripMenuItem menuItem = (ToolStripMenuItem)item;
        if (menuItem.Text == "-")
        {
          ToolStripSeparator separatorItem = new ToolStripSeparator();
          _contextMenuStrip.Items.Add(separatorItem);
        }
        else
        {
          ToolStripMenuItem itemCopy = new ToolStripMenuItem();
          itemCopy.Text = menuItem.Text;
          itemCopy.Image = menuItem.Image;
          itemCopy.Name = menuItem.Name;
          itemCopy.Enabled = menuItem.Enabled;
          if (!menuItem.HasDropDownItems) itemCopy.Click += new EventHandler(MenuItem_Clicked);
          foreach (ToolStripMenuItem child in menuItem.DropDownItems)
          {
            AddMenuItemAndSetEventHandler(itemCopy, child);
          }
          _contextMenuStrip.Items.Add(itemCopy);
        }
      }
      // Opens the menu 65 pixels from the button's left edge and one pixel above its bottom edge,
      // so it sits just under the button.
      _contextMenuStrip.Show(uxMenuButton, new Point(65, uxMenuButton.Height - 1));
    }

    #endregion Events and Handlers 

    #region Methods (4) 

    // Protected Methods (1) 

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    // Private Methods (3) 

    private void AddMenuItemAndSetEventHandler(ToolStripMenuItem toolStripMenuItem, ToolStripMenuItem dropDownItem)
    {
      // Copies one entry under the given parent, recursing into its children. An entry with
      // children becomes a new item with only its text and image and no click handler. A leaf also
      // keeps its Name and Enabled state and is wired to MenuItem_Clicked.
      if (dropDownItem.HasDropDownItems)
      {
        // ToolStripMenuItem
        ToolStripMenuItem toolItem = new ToolStripMenuItem(dropDownItem.Text, dropDownItem.Image);
        toolStripMenuItem.DropDownItems.Add(toolItem);
        foreach (ToolStripMenuItem dropItem in dropDownItem.DropDownItems)
        {
          AddMenuItemAndSetEventHandler(toolItem, dropItem);
        }
      }
      else
      {
        ToolStripMenuItem toolItem = new ToolStripMenuItem(dropDownItem.Text, dropDownItem.Image, new EventHandler(MenuItem_Clicked));
        toolItem.Name = dropDownItem.Name;
        toolItem.Enabled = dropDownItem.Enabled;
        toolStripMenuItem.DropDownItems.Add(toolItem);
      }
    }

    private void MenuItem_Clicked(object sender, EventArgs e)
    {
      // The sender is the copy that was clicked, not the caller's item, so a handler can tell
      // choices apart only by the copied values such as Name or Text.
      if (OnSelectedMenuItem != null)
      {
        OnSelectedMenuItem.Invoke(sender, e);
      }
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(MenuButton));
      this.uxMenuButton = new Button();
      this.SuspendLayout();
      // 
      // uxMenuButton
      // 
      resources.ApplyResources(this.uxMenuButton, "uxMenuButton");
      this.uxMenuButton.FlatAppearance.BorderSize = 0;
      this.uxMenuButton.Image = Privaro.WinForms.Properties.Resources.DownMenuButton;
      this.uxMenuButton.Name = "uxMenuButton";
      this.uxMenuButton.UseVisualStyleBackColor = true;
      this.uxMenuButton.Click += new EventHandler(this.uxMenuButton_Click);
      // 
      // MenuButton
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.uxMenuButton);
      this.Name = "MenuButton";
      this.ResumeLayout(false);
    }

    #endregion Methods 
  }
}
