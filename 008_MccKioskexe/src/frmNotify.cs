/*
 * Shows a borderless, topmost notice owned by another form. When centered, it closes after one
 * 3000 ms timer tick. Otherwise it slides up from the bottom of the virtual screen, holds, and
 * slides back down, driven by a 20 ms timer. All timing is measured from the tick count taken at
 * construction.
 */
using System;
using System.Windows.Forms;
using System.Drawing;

namespace MccKiosk.exe
{
	public class frmNotify : Form
	{
		private System.Windows.Forms.Timer timerAnimation;
		private System.Windows.Forms.Timer timerNoAnimation;
		private System.Windows.Forms.Label lblNotifyIcon;
		private System.Windows.Forms.Panel panel1;
		private System.Windows.Forms.Label lblNotify;
		private int vPos = 0;
		private int startTickCount = 0;

		private System.ComponentModel.IContainer components = null;

		public frmNotify(Form owner, string notification, bool isCentered)
		{
			InitializeComponent();

			this.lblNotify.Text = notification;
			this.TopMost = true;

			// This is the baseline for the phases computed in timerAnimation_Tick.
			this.startTickCount = System.Environment.TickCount;

			if (isCentered)
			{
				// center position
				this.Location = new Point(owner.Left + (owner.Width - this.Width) / 2, owner.Top + (owner.Height - this.Height) / 2);

				// show form centered without animation
				this.timerNoAnimation.Start();
			}
			else
			{
				// bottom right position
				this.Location = new Point(SystemInformation.VirtualScreen.Width - this.Width, SystemInformation.VirtualScreen.Height);

				// show form animation
				this.timerAnimation.Start();
			}

			this.Show(owner);
		}

		/// <summary>
		/// Elapsed time picks the phase: below 500 ms slide in, below 4000 ms hold, below 4500 ms
		/// slide out, then close. The hold therefore ends 4000 ms after construction, not after the
		/// slide-in.
		/// </summary>
		private void timerAnimation_Tick(object sender, EventArgs e)
		{
			// ms to run animation 
			int animationMs = 500;
			// ms to wait between animation parts (ie appear, wait, disappear)
			int waitMs = 4000;

			int ticks = System.Environment.TickCount - this.startTickCount;
			// With Height 50 and ticks 250, integer math gives vPos = 2 * (2500 / 10)... i.e. 2 *
			// 25 = 50. Near 499 ms it reaches 98.
			if (ticks < animationMs)
			{
				// appearance animation
				this.vPos = 2 * ((this.Height * ticks) / animationMs);
				this.Location = new Point(
					SystemInformation.VirtualScreen.Width - this.Width,
					SystemInformation.VirtualScreen.Height - this.vPos
					);
			}
			else if (ticks < waitMs)
			{
				// During the hold the location is left where the slide-in ended.
				return;
			}
			else if (ticks < waitMs + animationMs)
			{
				// disappearance animation
				this.vPos = 2 * (this.Height - ((this.Height * (ticks - waitMs)) / animationMs));
				this.Location = new Point(
					SystemInformation.VirtualScreen.Width - this.Width,
					SystemInformation.VirtualScreen.Height - this.vPos
					);
			}
			else
			{
				// The timer is stopped first so no further tick runs on a closing form.
				this.timerAnimation.Stop();
				this.Close();
			}
		}

		/// <summary>
		/// This runs once, after the single 3000 ms interval.
		/// </summary>
		private void timerNoAnimation_Tick(object sender, EventArgs e)
		{
			this.timerNoAnimation.Stop();
			this.Close();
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
			this.components = new System.ComponentModel.Container();
			this.timerAnimation = new System.Windows.Forms.Timer(this.components);
			this.timerNoAnimation = new System.Windows.Forms.Timer(this.components);
			this.lblNotifyIcon = new System.Windows.Forms.Label();
			this.panel1 = new System.Windows.Forms.Panel();
			this.lblNotify = new System.Windows.Forms.Label();
			this.panel1.SuspendLayout();
			this.SuspendLayout();
			// 
			// timerAnimation
			// 
			this.timerAnimation.Interval = 20;
			this.timerAnimation.Tick += new System.EventHandler(this.timerAnimation_Tick);
			// 
			// timerNoAnimation
			// 
			this.timerNoAnimation.Interval = 3000;
			this.timerNoAnimation.Tick += new System.EventHandler(this.timerNoAnimation_Tick);
			// 
			// lblNotifyIcon
			// 
			this.lblNotifyIcon.AutoEllipsis = true;
			this.lblNotifyIcon.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
			this.lblNotifyIcon.Dock = System.Windows.Forms.DockStyle.Left;
			this.lblNotifyIcon.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lblNotifyIcon.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNotifyIcon.ForeColor = System.Drawing.Color.White;
			this.lblNotifyIcon.Image = global::MccKiosk.exe.Properties.Resources.ic_dialog_alert;
			this.lblNotifyIcon.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblNotifyIcon.Location = new System.Drawing.Point(0, 0);
			this.lblNotifyIcon.Name = "lblNotifyIcon";
			this.lblNotifyIcon.Padding = new System.Windows.Forms.Padding(5, 0, 0, 0);
			this.lblNotifyIcon.Size = new System.Drawing.Size(39, 50);
			this.lblNotifyIcon.TabIndex = 1;
			this.lblNotifyIcon.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// panel1
			// 
			this.panel1.Controls.Add(this.lblNotify);
			this.panel1.Dock = System.Windows.Forms.DockStyle.Fill;
			this.panel1.Location = new System.Drawing.Point(39, 0);
			this.panel1.Name = "panel1";
			this.panel1.Size = new System.Drawing.Size(363, 50);
			this.panel1.TabIndex = 2;
			// 
			// lblNotify
			// 
			this.lblNotify.AutoEllipsis = true;
			this.lblNotify.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(65)))), ((int)(((byte)(65)))), ((int)(((byte)(65)))));
			this.lblNotify.Dock = System.Windows.Forms.DockStyle.Fill;
			this.lblNotify.FlatStyle = System.Windows.Forms.FlatStyle.Popup;
			this.lblNotify.Font = new System.Drawing.Font("Verdana", 8.25F, System.Drawing.FontStyle.Italic, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
			this.lblNotify.ForeColor = System.Drawing.Color.White;
			this.lblNotify.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
			this.lblNotify.Location = new System.Drawing.Point(0, 0);
			this.lblNotify.Name = "lblNotify";
			this.lblNotify.Padding = new System.Windows.Forms.Padding(0, 0, 5, 0);
			this.lblNotify.Size = new System.Drawing.Size(363, 50);
			this.lblNotify.TabIndex = 1;
			this.lblNotify.Text = "label1";
			this.lblNotify.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
			// 
			// frmNotify
			// 
			this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.ClientSize = new System.Drawing.Size(402, 50);
			this.Controls.Add(this.panel1);
			this.Controls.Add(this.lblNotifyIcon);
			this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
			this.Name = "frmNotify";
			this.StartPosition = System.Windows.Forms.FormStartPosition.Manual;
			this.Text = "frmNotify";
			this.panel1.ResumeLayout(false);
			this.ResumeLayout(false);

		}
	}
}
