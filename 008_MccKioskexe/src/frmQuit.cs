/*
 * A password prompt whose OK, Cancel and Info buttons return OK, Cancel and Yes. It opens the
 * given keyboard and cancels itself after a timeout.
 */
using System;
using System.Windows.Forms;

namespace MccKiosk.exe
{
	public class frmQuit : Form
	{
		private Label lblPassword;
		private TextBox txtPassword;
		private Button btnOk;
		private Button btnCancel;
		private Button btnInfo;

		private Timer tTimeOut;
		private System.ComponentModel.IContainer components = null;

		public frmQuit(int timeout, KioskKeyboard keyboard)
		{
			this.InitializeComponent();
			try
			{
				// A keyboard that fails to open does not stop the dialog.
				keyboard.Open();
			}
			catch { }

			// Zero means the 30 second default. For example, 10 gives 10000 ms.
			if (timeout == 0) timeout = 30;
			this.tTimeOut.Interval = timeout * 1000;
			this.tTimeOut.Start();
		}

		public string Password { get { return this.txtPassword.Text; } }

		private void tTimeOut_Tick(object sender, EventArgs e)
		{
			this.tTimeOut.Stop();
			this.tTimeOut.Dispose();
			// On a modal dialog, setting DialogResult closes it, so an unattended prompt ends as
			// Cancel.
			this.DialogResult = DialogResult.Cancel;
		}

		protected override void Dispose(bool disposing)
		{
			if (disposing && (this.components != null))
			{
				this.components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Code généré par le Concepteur Windows Form

		private void InitializeComponent()
		{
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(frmQuit));
            this.lblPassword = new System.Windows.Forms.Label();
            this.txtPassword = new System.Windows.Forms.TextBox();
            this.btnOk = new System.Windows.Forms.Button();
            this.btnCancel = new System.Windows.Forms.Button();
            this.btnInfo = new System.Windows.Forms.Button();
            this.tTimeOut = new System.Windows.Forms.Timer(this.components);
            this.SuspendLayout();
            // 
            // lblPassword
            // 
            resources.ApplyResources(this.lblPassword, "lblPassword");
            this.lblPassword.Name = "lblPassword";
            // 
            // txtPassword
            // 
            resources.ApplyResources(this.txtPassword, "txtPassword");
            this.txtPassword.Name = "txtPassword";
            this.txtPassword.UseSystemPasswordChar = true;
            // 
            // btnOk
            // 
            this.btnOk.DialogResult = System.Windows.Forms.DialogResult.OK;
            resources.ApplyResources(this.btnOk, "btnOk");
            this.btnOk.Name = "btnOk";
            this.btnOk.UseVisualStyleBackColor = true;
            // 
            // btnCancel
            // 
            this.btnCancel.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.btnCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            resources.ApplyResources(this.btnCancel, "btnCancel");
            this.btnCancel.Name = "btnCancel";
            this.btnCancel.UseVisualStyleBackColor = true;
            // 
            // btnInfo
            // 
            this.btnInfo.DialogResult = System.Windows.Forms.DialogResult.Yes;
            resources.ApplyResources(this.btnInfo, "btnInfo");
            this.btnInfo.Name = "btnInfo";
            this.btnInfo.UseVisualStyleBackColor = true;
            // 
            // tTimeOut
            // 
            this.tTimeOut.Tick += new System.EventHandler(this.tTimeOut_Tick);
            // 
            // frmQuit
            // 
            this.AcceptButton = this.btnOk;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.btnCancel;
            this.Controls.Add(this.btnInfo);
            this.Controls.Add(this.btnCancel);
            this.Controls.Add(this.btnOk);
            this.Controls.Add(this.txtPassword);
            this.Controls.Add(this.lblPassword);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "frmQuit";
            this.SizeGripStyle = System.Windows.Forms.SizeGripStyle.Hide;
            this.ResumeLayout(false);
            this.PerformLayout();

		}

		#endregion
	}
}
