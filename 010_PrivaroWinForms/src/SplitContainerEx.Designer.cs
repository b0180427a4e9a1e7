using System;
using System.Collections.Generic;

using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using Privaro.WinForms.Properties;

namespace Privaro.WinForms
{
    partial class SplitContainerEx
    {
        private IContainer _components = null;
        private SplitContainer _splitContainer;
        private ToolStrip _panel1ToolStrip;
        private ToolStrip _panel2ToolStrip;
        private ToolStripButton _panel1MinimizeToolStripButton;
        private ToolStripButton _panel2MinimizeToolStripButton;
        private ToolStripLabel _panel1ToolStripLabel;
        private ToolStripLabel _panel2ToolStripLabel;

        public Panel SubPanel1;
        public Panel SubPanel2;
    #region Image
        private ImageList _imageList;
        private System.ComponentModel.IContainer components;
        private ToolStripButton _icon1ToolStripButton;
        private ToolStripButton _icon2ToolStripButton;
        private ToolStripLabel _rightPanel1ToolStripLabel;
        private ToolStripLabel _rightPanel2ToolStripLabel;
        private ImageList _smallImageList;
    #endregion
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
            this.components = new System.ComponentModel.Container();
            ComponentResourceManager resources = new ComponentResourceManager(typeof(SplitContainerEx));
            this._splitContainer = new System.Windows.Forms.SplitContainer();
            this.SubPanel1 = new System.Windows.Forms.Panel();
            this._panel1ToolStrip = new System.Windows.Forms.ToolStrip();
            this._panel1MinimizeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._icon1ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._panel1ToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this._rightPanel1ToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this.SubPanel2 = new System.Windows.Forms.Panel();
            this._panel2ToolStrip = new System.Windows.Forms.ToolStrip();
            this._panel2MinimizeToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._icon2ToolStripButton = new System.Windows.Forms.ToolStripButton();
            this._panel2ToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this._rightPanel2ToolStripLabel = new System.Windows.Forms.ToolStripLabel();
            this._imageList = new System.Windows.Forms.ImageList(this.components);
            this._smallImageList = new System.Windows.Forms.ImageList(this.components);
            this._splitContainer.Panel1.SuspendLayout();
            this._splitContainer.Panel2.SuspendLayout();
            this._splitContainer.SuspendLayout();
            this._panel1ToolStrip.SuspendLayout();
            this._panel2ToolStrip.SuspendLayout();
            this.SuspendLayout();
            // 
            // _splitContainer
            // 
            resources.ApplyResources(this._splitContainer, "_splitContainer");
            this._splitContainer.Name = "_splitContainer";
            // 
            // _splitContainer.Panel1
            // 
            this._splitContainer.Panel1.Controls.Add(this.SubPanel1);
            this._splitContainer.Panel1.Controls.Add(this._panel1ToolStrip);
            // 
            // _splitContainer.Panel2
            // 
            this._splitContainer.Panel2.Controls.Add(this.SubPanel2);
            this._splitContainer.Panel2.Controls.Add(this._panel2ToolStrip);
            this._splitContainer.SplitterMoved += new System.Windows.Forms.SplitterEventHandler(this._splitContainer_SplitterMoved);
            // 
            // SubPanel1
            // 
            resources.ApplyResources(this.SubPanel1, "SubPanel1");
            this.SubPanel1.Name = "SubPanel1";
            // 
            // _panel1ToolStrip
            // 
            resources.ApplyResources(this._panel1ToolStrip, "_panel1ToolStrip");
            this._panel1ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._panel1ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._panel1MinimizeToolStripButton,
            this._icon1ToolStripButton,
            this._panel1ToolStripLabel,
            this._rightPanel1ToolStripLabel});
            this._panel1ToolStrip.Name = "_panel1ToolStrip";
            this._panel1ToolStrip.Resize += new System.EventHandler(this._panel1ToolStrip_Resize);
            // 
            // _panel1MinimizeToolStripButton
            // 
            resources.ApplyResources(this._panel1MinimizeToolStripButton, "_panel1MinimizeToolStripButton");
            this._panel1MinimizeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._panel1MinimizeToolStripButton.Image = global::Privaro.WinForms.Properties.Resources.MaximizedToolStrip16;
            this._panel1MinimizeToolStripButton.Name = "_panel1MinimizeToolStripButton";
            this._panel1MinimizeToolStripButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this._panel1MinimizeToolStripButton.Click += new System.EventHandler(this.Panel1MinimizeToolStripButton_Click);
            // 
            // _icon1ToolStripButton
            // 
            resources.ApplyResources(this._icon1ToolStripButton, "_icon1ToolStripButton");
            this._icon1ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._icon1ToolStripButton.Name = "_icon1ToolStripButton";
            this._icon1ToolStripButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // _panel1ToolStripLabel
            // 
            resources.ApplyResources(this._panel1ToolStripLabel, "_panel1ToolStripLabel");
            this._panel1ToolStripLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._panel1ToolStripLabel.Name = "_panel1ToolStripLabel";
            this._panel1ToolStripLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // _rightPanel1ToolStripLabel
            // 
            this._rightPanel1ToolStripLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._rightPanel1ToolStripLabel.Name = "_rightPanel1ToolStripLabel";
            this._rightPanel1ToolStripLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            resources.ApplyResources(this._rightPanel1ToolStripLabel, "_rightPanel1ToolStripLabel");
            // 
            // SubPanel2
            // 
            resources.ApplyResources(this.SubPanel2, "SubPanel2");
            this.SubPanel2.Name = "SubPanel2";
            // 
            // _panel2ToolStrip
            // 
            resources.ApplyResources(this._panel2ToolStrip, "_panel2ToolStrip");
            this._panel2ToolStrip.GripStyle = System.Windows.Forms.ToolStripGripStyle.Hidden;
            this._panel2ToolStrip.Items.AddRange(new System.Windows.Forms.ToolStripItem[] {
            this._panel2MinimizeToolStripButton,
            this._icon2ToolStripButton,
            this._panel2ToolStripLabel,
            this._rightPanel2ToolStripLabel});
            this._panel2ToolStrip.Name = "_panel2ToolStrip";
            this._panel2ToolStrip.Resize += new System.EventHandler(this._panel2ToolStrip_Resize);
            // 
            // _panel2MinimizeToolStripButton
            // 
            resources.ApplyResources(this._panel2MinimizeToolStripButton, "_panel2MinimizeToolStripButton");
            this._panel2MinimizeToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._panel2MinimizeToolStripButton.Image = global::Privaro.WinForms.Properties.Resources.MaximizedToolStrip16;
            this._panel2MinimizeToolStripButton.Name = "_panel2MinimizeToolStripButton";
            this._panel2MinimizeToolStripButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            this._panel2MinimizeToolStripButton.Click += new System.EventHandler(this.Panel2MinimizeToolStripButton_Click);
            // 
            // _icon2ToolStripButton
            // 
            resources.ApplyResources(this._icon2ToolStripButton, "_icon2ToolStripButton");
            this._icon2ToolStripButton.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Image;
            this._icon2ToolStripButton.Name = "_icon2ToolStripButton";
            this._icon2ToolStripButton.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // _panel2ToolStripLabel
            // 
            resources.ApplyResources(this._panel2ToolStripLabel, "_panel2ToolStripLabel");
            this._panel2ToolStripLabel.DisplayStyle = System.Windows.Forms.ToolStripItemDisplayStyle.Text;
            this._panel2ToolStripLabel.Name = "_panel2ToolStripLabel";
            this._panel2ToolStripLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            // 
            // _rightPanel2ToolStripLabel
            // 
            this._rightPanel2ToolStripLabel.Alignment = System.Windows.Forms.ToolStripItemAlignment.Right;
            this._rightPanel2ToolStripLabel.Name = "_rightPanel2ToolStripLabel";
            this._rightPanel2ToolStripLabel.Overflow = System.Windows.Forms.ToolStripItemOverflow.Never;
            resources.ApplyResources(this._rightPanel2ToolStripLabel, "_rightPanel2ToolStripLabel");
            // 
            // _imageList
            // 
            this._imageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_imageList.ImageStream")));
            this._imageList.TransparentColor = System.Drawing.Color.Transparent;
            this._imageList.Images.SetKeyName(0, "MaximizedToolStrip16.png");
            this._imageList.Images.SetKeyName(1, "MinimizedToolStrip16.png");
            // 
            // _smallImageList
            // 
            this._smallImageList.ImageStream = ((System.Windows.Forms.ImageListStreamer)(resources.GetObject("_smallImageList.ImageStream")));
            this._smallImageList.TransparentColor = System.Drawing.Color.Transparent;
            this._smallImageList.Images.SetKeyName(0, "MaximizedToolStrip10.png");
            this._smallImageList.Images.SetKeyName(1, "MinimizedToolStrip10.png");
            // 
            // SplitContainerEx
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this._splitContainer);
            this.Name = "SplitContainerEx";
            this._splitContainer.Panel1.ResumeLayout(false);
            this._splitContainer.Panel2.ResumeLayout(false);
            this._splitContainer.ResumeLayout(false);
            this._panel1ToolStrip.ResumeLayout(false);
            this._panel1ToolStrip.PerformLayout();
            this._panel2ToolStrip.ResumeLayout(false);
            this._panel2ToolStrip.PerformLayout();
            this.ResumeLayout(false);

        }

    }
}
