namespace Privaro.WinForms {
    partial class ListBoxForm {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.ListBox uxListBox;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ListBoxForm));
            this.uxListBox = new System.Windows.Forms.ListBox();
            this.SuspendLayout();
            // 
            // uxListBox
            // 
            resources.ApplyResources(this.uxListBox, "uxListBox");
            this.uxListBox.FormattingEnabled = true;
            this.uxListBox.Name = "uxListBox";
            this.uxListBox.MouseMove += new System.Windows.Forms.MouseEventHandler(this.uxListBox_MouseMove);
            // 
            // ListBoxForm
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ControlBox = false;
            this.Controls.Add(this.uxListBox);
            this.Name = "ListBoxForm";
            this.ShowInTaskbar = false;
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Show;
            this.Deactivate += new System.EventHandler(this.ListBoxForm_Deactivate);
            this.ResumeLayout(false);
        }

        #endregion
    }
}
