/*
 * Lets the user build a filter of up to two conditions on one list column, each a comparator
 * chosen in a combo box plus a typed value, joined by And or Or. The constructor fills both combo
 * boxes to suit the column type. SetData loads a saved filter string into the controls, and
 * GetData writes the controls back into that string. The string's fields are first comparator,
 * first value, joiner, second comparator and second value.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using Privaro.WinForms.Properties;

namespace Privaro.WinForms
{
  public class ListViewExFilterForm : Form
  {
    /// <summary>
    /// SetData splits on this character and GetData writes it between fields, so a typed value that
    /// contains it is read back as extra fields.
    /// </summary>
    public const char FileSeparator = (char)28;

    private IContainer components;
    private Button uxCancelButton;
    private Button uxOKButton;
    private GroupBox groupBox1;
    private ComboBox uxComparer1ComboBox;
    private RadioButton uxOrRadioButton;
    private RadioButton uxAndRadioButton;
    private TextBox uxValue1TextBox;
    private Label uxIflabel;
    private TextBox uxValue2TextBox;
    private ComboBox uxComparer2ComboBox;

    /// <summary>
    /// These strings are each combo entry's ValueMember, so they are what GetData writes and
    /// SetData selects. "LIKE %" and "NOT LIKE %" differ from "LIKE" and "NOT LIKE" only by the
    /// suffix that tells contains from begins-with.
    /// </summary>
    public struct Comparator
    {
      public const string Equal = "=";
      public const string Different = "!=";
      public const string Superior = ">";
      public const string Inferior = "<";
      public const string SuperiorEqual = ">=";
      public const string InferiorEqual = "<=";
      public const string BeginWith = "LIKE";
      public const string NotBeginWith = "NOT LIKE";
      public const string Containt = "LIKE %";
      public const string NotContaint = "NOT LIKE %";
    }

    public ListViewExFilterForm(ListviewEx.ColumnType type)
    {
      InitializeComponent();
      StringItem[] items;
      // String columns get equality and LIKE-style comparators, and every other column type gets
      // equality and ordering ones. In both lists entry 0 is blank and means no condition.
      if (type == ListviewEx.ColumnType.String)
      {
        items = new StringItem[] { 
          new StringItem(string.Empty, string.Empty), 
          new StringItem(Resources.Equal, Comparator.Equal), 
          new StringItem(Resources.Different, Comparator.Different), 
          new StringItem(Resources.BeginWith, Comparator.BeginWith), 
          new StringItem(Resources.NotBeginWith, Comparator.NotBeginWith), 
          new StringItem(Resources.Containt, Comparator.Containt), 
          new StringItem(Resources.NotContaint, Comparator.NotContaint)};
      }
      else
      {
        items = new StringItem[] { 
          new StringItem(string.Empty, string.Empty), 
          new StringItem(Resources.Equal, Comparator.Equal), 
          new StringItem(Resources.Different, Comparator.Different), 
          new StringItem(Resources.Superior, Comparator.Superior), 
          new StringItem(Resources.Inferior, Comparator.Inferior), 
          new StringItem(Resources.SuperiorEqual, Comparator.SuperiorEqual), 
          new StringItem(Resources.InferiorEqual, Comparator.InferiorEqual)};
      }

      uxComparer1ComboBox.DisplayMember = "Name";
      uxComparer1ComboBox.ValueMember = "ItemData";
      uxComparer1ComboBox.DataSource = items;
      uxComparer1ComboBox.SelectedIndex = 0;

      // The two boxes use separate arrays so they are not bound to the same list object, which
      // within one BindingContext would share one current position and make both boxes select
      // together. The clone is shallow, so both arrays hold the same StringItem objects.
      StringItem[] items2 = (StringItem[])items.Clone();
      uxComparer2ComboBox.DisplayMember = "Name";
      uxComparer2ComboBox.ValueMember = "ItemData";
      uxComparer2ComboBox.DataSource = items2;
      uxComparer2ComboBox.SelectedIndex = 0;
    }

    public void SetData(string filter)
    {
      // Fields are read by position: two fields fill the first condition, a third sets the joiner,
      // and all five are needed for the second condition. An empty string splits into one field
      // and leaves the controls unchanged.
      string[] filters = filter.Split(FileSeparator);
      if (filters.Length >= 2)
      {
        uxComparer1ComboBox.SelectedValue = filters[0];
        uxValue1TextBox.Text = filters[1];
      }
      if (filters.Length >= 3)
      {
        // Any joiner other than "&" selects Or.
        uxAndRadioButton.Checked = (filters[2] == "&");
        uxOrRadioButton.Checked = !uxAndRadioButton.Checked;
      }
      if (filters.Length >= 5)
      {
        uxComparer2ComboBox.SelectedValue = filters[3];
        uxValue2TextBox.Text = filters[4];
      }
    }

    /// <summary>
    /// Returns an empty string when neither condition is chosen. With the second chosen the output
    /// has five fields, e.g. "&gt;␜5␜|␜&lt;␜2", or "␜␜|␜&lt;␜2" with a blank first condition,
    /// which SetData reads back.
    /// </summary>
    public string GetData()
    {
      string filter = "";
      // Index 0 is the blank entry and -1 means nothing is selected, so either one leaves the
      // first condition out. For example, "=" with the value abc gives "=␜abc".
      if (uxComparer1ComboBox.SelectedIndex > 0)
      {
        filter = string.Format("{0}{1}{2}", 
          uxComparer1ComboBox.SelectedValue,
          FileSeparator,
          uxValue1TextBox.Text);
      }
      if (uxComparer2ComboBox.SelectedIndex > 0)
      {
        // The joiner follows whichever radio button is checked, even when the first condition is
        // blank; that condition then stands as two empty fields.
        filter = string.Format("{0}{1}{2}{3}{4}{5}{6}",
          filter.Length > 0 ? filter : FileSeparator.ToString(), 
          FileSeparator,
          uxAndRadioButton.Checked ? '&' : '|',
          FileSeparator,
          uxComparer2ComboBox.SelectedValue,
          FileSeparator, 
          uxValue2TextBox.Text);
      }
      return filter;
    }

    private void uxOKButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.OK;
    }

    private void uxCancelButton_Click(object sender, EventArgs e)
    {
      this.DialogResult = DialogResult.Cancel;
    }

    protected override void Dispose(bool disposing)
    {
      if (disposing && (components != null))
      {
        components.Dispose();
      }
      base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
      this.components = new Container();
      ComponentResourceManager resources = new ComponentResourceManager(typeof(ListViewExFilterForm));
      this.uxCancelButton = new Button();
      this.uxOKButton = new Button();
      this.groupBox1 = new GroupBox();
      this.uxIflabel = new Label();
      this.uxOrRadioButton = new RadioButton();
      this.uxAndRadioButton = new RadioButton();
      this.uxValue2TextBox = new TextBox();
      this.uxValue1TextBox = new TextBox();
      this.uxComparer2ComboBox = new ComboBox();
      this.uxComparer1ComboBox = new ComboBox();
      this.groupBox1.SuspendLayout();
      this.SuspendLayout();
      // 
      // uxCancelButton
      // 
      this.uxCancelButton.DialogResult = DialogResult.Cancel;
      resources.ApplyResources(this.uxCancelButton, "uxCancelButton");
      this.uxCancelButton.Name = "uxCancelButton";
      this.uxCancelButton.UseVisualStyleBackColor = true;
      this.uxCancelButton.Click += new EventHandler(this.uxCancelButton_Click);
      // 
      // uxOKButton
      // 
      this.uxOKButton.DialogResult = DialogResult.OK;
      resources.ApplyResources(this.uxOKButton, "uxOKButton");
      this.uxOKButton.Name = "uxOKButton";
      this.uxOKButton.UseVisualStyleBackColor = true;
      this.uxOKButton.Click += new EventHandler(this.uxOKButton_Click);
      // 
      // groupBox1
      // 
      this.groupBox1.Controls.Add(this.uxIflabel);
      this.groupBox1.Controls.Add(this.uxOrRadioButton);
      this.groupBox1.Controls.Add(this.uxAndRadioButton);
      this.groupBox1.Controls.Add(this.uxValue2TextBox);
      this.groupBox1.Controls.Add(this.uxValue1TextBox);
      this.groupBox1.Controls.Add(this.uxComparer2ComboBox);
      this.groupBox1.Controls.Add(this.uxComparer1ComboBox);
      resources.ApplyResources(this.groupBox1, "groupBox1");
      this.groupBox1.Name = "groupBox1";
      this.groupBox1.TabStop = false;
      // 
      // uxIflabel
      // 
      resources.ApplyResources(this.uxIflabel, "uxIflabel");
      this.uxIflabel.Name = "uxIflabel";
      // 
      // uxOrRadioButton
      // 
      resources.ApplyResources(this.uxOrRadioButton, "uxOrRadioButton");
      this.uxOrRadioButton.Name = "uxOrRadioButton";
      this.uxOrRadioButton.UseVisualStyleBackColor = true;
      // 
      // uxAndRadioButton
      // 
      resources.ApplyResources(this.uxAndRadioButton, "uxAndRadioButton");
      this.uxAndRadioButton.Checked = true;
      this.uxAndRadioButton.Name = "uxAndRadioButton";
      this.uxAndRadioButton.TabStop = true;
      this.uxAndRadioButton.UseVisualStyleBackColor = true;
      // 
      // uxValue2TextBox
      // 
      resources.ApplyResources(this.uxValue2TextBox, "uxValue2TextBox");
      this.uxValue2TextBox.Name = "uxValue2TextBox";
      // 
      // uxValue1TextBox
      // 
      resources.ApplyResources(this.uxValue1TextBox, "uxValue1TextBox");
      this.uxValue1TextBox.Name = "uxValue1TextBox";
      // 
      // uxComparer2ComboBox
      // 
      this.uxComparer2ComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.uxComparer2ComboBox, "uxComparer2ComboBox");
      this.uxComparer2ComboBox.Name = "uxComparer2ComboBox";
      // 
      // uxComparer1ComboBox
      // 
      this.uxComparer1ComboBox.FormattingEnabled = true;
      resources.ApplyResources(this.uxComparer1ComboBox, "uxComparer1ComboBox");
      this.uxComparer1ComboBox.Name = "uxComparer1ComboBox";
      // 
      // ListViewExFilterForm
      // 
      resources.ApplyResources(this, "$this");
      this.AutoScaleMode = AutoScaleMode.Font;
      this.Controls.Add(this.groupBox1);
      this.Controls.Add(this.uxCancelButton);
      this.Controls.Add(this.uxOKButton);
      this.FormBorderStyle = FormBorderStyle.SizableToolWindow;
      this.Name = "ListViewExFilterForm";
      this.ShowIcon = false;
      this.ShowInTaskbar = false;
      this.TopMost = true;
      this.groupBox1.ResumeLayout(false);
      this.groupBox1.PerformLayout();
      this.ResumeLayout(false);
    }
  }
}
