/*
 * Shows a modal choice between replacing a file and adding to it, with an option to apply the same
 * choice to all files. The OK and Cancel buttons close the dialog through their DialogResult
 * values. The two properties read and write the controls directly, so the caller sets them before
 * showing the form and reads them after it closes.
 */
#region Using Namespaces

using System.Windows.Forms;

#endregion

namespace Privaro.WinForms
{
    /// <summary>
    ///  Form that represents a change or add a new segment to a file.
    /// </summary>
    public class AddReplaceFileForm : Form
    {
        /// <summary>
        ///  Constructor
        /// </summary>
        public AddReplaceFileForm()
        {
            // Builds the controls; the replace button starts checked, so ReplaceFile reads true
            // until changed.
            InitializeComponent();
        }


        /// <summary>
        ///  Parameter that indicate if the operation that has been done but be applied at all files (is true)
        /// </summary>
        public bool ApplyForAllFiles
        {
            get { return uxApplyToAllFilesCheckBox.Checked; }
            // The check box is the only store for this value, and it starts unchecked.
            set { uxApplyToAllFilesCheckBox.Checked = value; }
        }


        /// <summary>
        ///  Parameter that represents if has been selected to replace or add a new segment.
        /// </summary>
        public bool ReplaceFile
        {
            get { return uxReplaceFileRadioButton.Checked; }
            // Setting false unchecks the replace button without checking the add button, yet the
            // getter still reads false.
            set { uxReplaceFileRadioButton.Checked = value; }
        }

        #region Designer Stuff

        /// <summary>
        ///  Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;

        #endregion

        #region Windows Forms Designer generated code

        private GroupBox uxOptionsGroupBox;
        private Label uxAlertLabel;
        private RadioButton uxReplaceFileRadioButton;
        private RadioButton uxAddOnFileRadioButton;
        private CheckBox uxApplyToAllFilesCheckBox;
        private Button uxOKButton;
        private Button uxCancelButton;

        /// <summary>
        ///  Clean up any resources being used
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        ///  The windows Form Designer is unable to modify this method.
        /// </summary>
        private void InitializeComponent()
        {
            components = new System.ComponentModel.Container();
            var resources = new System.ComponentModel.ComponentResourceManager(typeof (AddReplaceFileForm));
            uxOptionsGroupBox = new System.Windows.Forms.GroupBox();
            uxAddOnFileRadioButton = new System.Windows.Forms.RadioButton();
            uxReplaceFileRadioButton = new System.Windows.Forms.RadioButton();
            uxAlertLabel = new System.Windows.Forms.Label();
            uxApplyToAllFilesCheckBox = new System.Windows.Forms.CheckBox();
            uxOKButton = new System.Windows.Forms.Button();
            uxCancelButton = new System.Windows.Forms.Button();
            uxOptionsGroupBox.SuspendLayout();
            SuspendLayout();
            // 
            // uxOptionsGroupBox
            // 
            uxOptionsGroupBox.Controls.Add(uxAddOnFileRadioButton);
            uxOptionsGroupBox.Controls.Add(uxReplaceFileRadioButton);
            uxOptionsGroupBox.Controls.Add(uxAlertLabel);
            resources.ApplyResources(uxOptionsGroupBox, "uxOptionsGroupBox");
            uxOptionsGroupBox.Name = "uxOptionsGroupBox";
            uxOptionsGroupBox.TabStop = false;
            // 
            // uxAddOnFileRadioButton
            // 
            resources.ApplyResources(uxAddOnFileRadioButton, "uxAddOnFileRadioButton");
            uxAddOnFileRadioButton.Name = "uxAddOnFileRadioButton";
            uxAddOnFileRadioButton.TabStop = true;
            uxAddOnFileRadioButton.UseVisualStyleBackColor = true;
            // 
            // uxReplaceFileRadioButton
            // 
            resources.ApplyResources(uxReplaceFileRadioButton, "uxReplaceFileRadioButton");
            uxReplaceFileRadioButton.Checked = true;
            uxReplaceFileRadioButton.Name = "uxReplaceFileRadioButton";
            uxReplaceFileRadioButton.TabStop = true;
            uxReplaceFileRadioButton.UseVisualStyleBackColor = true;
            // 
            // uxAlertLabel
            // 
            resources.ApplyResources(uxAlertLabel, "uxAlertLabel");
            uxAlertLabel.Name = "uxAlertLabel";
            // 
            // uxApplyToAllFilesCheckBox
            // 
            resources.ApplyResources(uxApplyToAllFilesCheckBox, "uxApplyToAllFilesCheckBox");
            uxApplyToAllFilesCheckBox.Name = "uxApplyToAllFilesCheckBox";
            uxApplyToAllFilesCheckBox.UseVisualStyleBackColor = true;
            // 
            // uxOKButton
            // 
            uxOKButton.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(uxOKButton, "uxOKButton");
            uxOKButton.Name = "uxOKButton";
            uxOKButton.UseVisualStyleBackColor = true;
            // 
            // uxCancelButton
            // 
            uxCancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(uxCancelButton, "uxCancelButton");
            uxCancelButton.Name = "uxCancelButton";
            uxCancelButton.UseVisualStyleBackColor = true;
            // 
            // AddReplaceFileForm
            // 
            resources.ApplyResources(this, "$this");
            AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            Controls.Add(uxCancelButton);
            Controls.Add(uxOKButton);
            Controls.Add(uxApplyToAllFilesCheckBox);
            Controls.Add(uxOptionsGroupBox);
            FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedToolWindow;
            Name = "AddReplaceFileForm";
            ShowIcon = false;
            ShowInTaskbar = false;
            uxOptionsGroupBox.ResumeLayout(false);
            uxOptionsGroupBox.PerformLayout();
            ResumeLayout(false);
            PerformLayout();
        }

        #endregion
    }
}
