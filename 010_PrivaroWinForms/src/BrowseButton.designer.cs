namespace Privaro.WinForms {
    partial class BrowseButton {
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Button uxBrowseButton;
        private System.Windows.Forms.OpenFileDialog uxOpenFileDialog;
        private System.Windows.Forms.FolderBrowserDialog uxFolderBrowserDialog;
        private NetworkBrowser uxNetworkCompExplorer;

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
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(BrowseButton));
            this.uxBrowseButton = new System.Windows.Forms.Button();
            this.uxOpenFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.uxFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog();
            this.uxNetworkCompExplorer = new Privaro.WinForms.NetworkBrowser();
            this.SuspendLayout();
            // 
            // uxBrowseButton
            // 
            resources.ApplyResources(this.uxBrowseButton, "uxBrowseButton");
            this.uxBrowseButton.Name = "uxBrowseButton";
            this.uxBrowseButton.UseVisualStyleBackColor = true;
            this.uxBrowseButton.Click += new System.EventHandler(this.uxBrowseButton_Click);
            // 
            // uxOpenFileDialog
            // 
            this.uxOpenFileDialog.CheckFileExists = false;
            this.uxOpenFileDialog.CheckPathExists = false;
            this.uxOpenFileDialog.FileName = "openFileDialog1";
            resources.ApplyResources(this.uxOpenFileDialog, "uxOpenFileDialog");
            // 
            // uxFolderBrowserDialog
            // 
            this.uxFolderBrowserDialog.ShowNewFolderButton = false;
            // 
            // uxNetworkCompExplorer
            // 
            this.uxNetworkCompExplorer.OnlyFilesystem = false;
            this.uxNetworkCompExplorer.StartLocation = Privaro.WinForms.NetworkBrowser.FolderID.NetworkNeighborhood;
            // 
            // BrowseButton
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.uxBrowseButton);
            this.Name = "BrowseButton";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
