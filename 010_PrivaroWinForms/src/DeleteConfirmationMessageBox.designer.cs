namespace Privaro.WinForms {
    partial class DeleteConfirmationMessageBox {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.TableLayoutPanel uxButtonTableLayoutPanel;
        private System.Windows.Forms.Label uxTextLabel;
        private System.Windows.Forms.ListBox uxListBox;
        private System.Windows.Forms.Button uxYesButton;
        private System.Windows.Forms.Button uxNoButton;
        private System.Windows.Forms.FlowLayoutPanel uxFlowLayoutPanel;

        protected override void Dispose(bool disposing) {
            if(disposing && (components != null)) {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Composant Designer généré

        /// <summary> 
        /// Méthode requise pour la prise en charge du concepteur - ne modifiez pas 
        /// le contenu de cette méthode avec l'éditeur de code.
        /// </summary>
        private void InitializeComponent() {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DeleteConfirmationMessageBox));
            this.uxTextLabel = new System.Windows.Forms.Label();
            this.uxListBox = new System.Windows.Forms.ListBox();
            this.uxYesButton = new System.Windows.Forms.Button();
            this.uxNoButton = new System.Windows.Forms.Button();
            this.uxButtonTableLayoutPanel = new System.Windows.Forms.TableLayoutPanel();
            this.uxFlowLayoutPanel = new System.Windows.Forms.FlowLayoutPanel();
            this.uxButtonTableLayoutPanel.SuspendLayout();
            this.uxFlowLayoutPanel.SuspendLayout();
            this.SuspendLayout();
            // 
            // uxTextLabel
            // 
            resources.ApplyResources(this.uxTextLabel, "uxTextLabel");
            this.uxTextLabel.Name = "uxTextLabel";
            // 
            // uxListBox
            // 
            this.uxListBox.FormattingEnabled = true;
            resources.ApplyResources(this.uxListBox, "uxListBox");
            this.uxListBox.MaximumSize = new System.Drawing.Size(4, 134);
            this.uxListBox.Name = "uxListBox";
            this.uxListBox.SelectionMode = System.Windows.Forms.SelectionMode.None;
            // 
            // uxYesButton
            // 
            resources.ApplyResources(this.uxYesButton, "uxYesButton");
            this.uxYesButton.DialogResult = System.Windows.Forms.DialogResult.Yes;
            this.uxYesButton.Name = "uxYesButton";
            this.uxYesButton.UseVisualStyleBackColor = true;
            // 
            // uxNoButton
            // 
            this.uxNoButton.DialogResult = System.Windows.Forms.DialogResult.No;
            resources.ApplyResources(this.uxNoButton, "uxNoButton");
            this.uxNoButton.Name = "uxNoButton";
            this.uxNoButton.UseVisualStyleBackColor = true;
            // 
            // uxButtonTableLayoutPanel
            // 
            resources.ApplyResources(this.uxButtonTableLayoutPanel, "uxButtonTableLayoutPanel");
            this.uxButtonTableLayoutPanel.Controls.Add(this.uxNoButton, 1, 0);
            this.uxButtonTableLayoutPanel.Controls.Add(this.uxYesButton, 0, 0);
            this.uxButtonTableLayoutPanel.MinimumSize = new System.Drawing.Size(161, 29);
            this.uxButtonTableLayoutPanel.Name = "uxButtonTableLayoutPanel";
            // 
            // uxFlowLayoutPanel
            // 
            resources.ApplyResources(this.uxFlowLayoutPanel, "uxFlowLayoutPanel");
            this.uxFlowLayoutPanel.Controls.Add(this.uxTextLabel);
            this.uxFlowLayoutPanel.Controls.Add(this.uxListBox);
            this.uxFlowLayoutPanel.Controls.Add(this.uxButtonTableLayoutPanel);
            this.uxFlowLayoutPanel.Name = "uxFlowLayoutPanel";
            // 
            // DeleteConfirmationMessageBox
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxFlowLayoutPanel);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "DeleteConfirmationMessageBox";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.uxButtonTableLayoutPanel.ResumeLayout(false);
            this.uxFlowLayoutPanel.ResumeLayout(false);
            this.uxFlowLayoutPanel.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        #endregion
    }
}
