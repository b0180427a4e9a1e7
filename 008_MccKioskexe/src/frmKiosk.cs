using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml;
using MccKiosk.exe.Resources;

namespace MccKiosk.exe
{
	/// <summary>
	/// The kiosk window: one button per application of kiosk.xml and a quit button that asks for
	/// the quit password.
	/// </summary>
	public class frmKiosk : Form
	{
		private readonly string xmlFile;
		private readonly FlowLayoutPanel panelApplications = new FlowLayoutPanel { Dock = DockStyle.Fill, Padding = new Padding(20), AutoScroll = true };
		private readonly Button btnQuit = new Button { Dock = DockStyle.Bottom, Height = 48 };
		private readonly KioskKeyboard keyboard = new KioskKeyboard();
		private string password = "";
		private int quitTimeout;

		public bool ScheduledStop { get; private set; }

		public frmKiosk(string xmlFile)
		{
			this.xmlFile = xmlFile;
			Text = "MediaContact";
			// Program places the window on the screen's working area.
			StartPosition = FormStartPosition.Manual;
			BackColor = Color.FromArgb(45, 45, 48);
			btnQuit.Text = Strings.QuitButton;
			btnQuit.BackColor = SystemColors.Control;
			btnQuit.Click += btnQuit_Click;
			Controls.Add(panelApplications);
			Controls.Add(btnQuit);
			LoadApplications();
		}

		/// <summary>
		/// Closes without asking for the password (the stop event of a scheduled stop).
		/// </summary>
		public void ForceClose()
		{
			ScheduledStop = true;
			Close();
		}

		/// <summary>
		/// Reads kiosk.xml again (the update event of a second launch).
		/// </summary>
		public void RequestUpdate()
		{
			LoadApplications();
			new frmNotify(this, Strings.KioskUpdated, false);
		}

		/// <summary>
		/// kiosk.xml: &lt;kiosk password="" timeout="seconds"&gt; with &lt;application name="" path=""
		/// arguments=""/&gt; or &lt;application package="family name"/&gt; entries. A package that
		/// cannot be resolved is left out.
		/// </summary>
		private void LoadApplications()
		{
			var document = new XmlDocument();
			document.Load(xmlFile);
			XmlElement kiosk = document.DocumentElement;
			password = kiosk.GetAttribute("password");
			int.TryParse(kiosk.GetAttribute("timeout"), out quitTimeout);

			panelApplications.Controls.Clear();
			foreach (XmlElement entry in kiosk.SelectNodes("application"))
			{
				var button = new Button { Size = new Size(220, 120), BackColor = SystemColors.Control, TextImageRelation = TextImageRelation.ImageAboveText };
				string package = entry.GetAttribute("package");
				if (package.Length > 0)
				{
					ModernUIApp app;
					try
					{
						app = new ModernUIApp(package);
					}
					catch
					{
						continue;
					}
					button.Text = app.DisplayName;
					if (File.Exists(app.DisplayIcon)) button.Image = Image.FromFile(app.DisplayIcon);
					button.Click += (sender, e) => Launch(app.DisplayName, () =>
					{
						uint processId;
						((NativeMethods.IApplicationActivationManager)new NativeMethods.ApplicationActivationManager()).ActivateApplication(app.AppUserModelId, null, NativeMethods.ActivateOptions.None, out processId);
					});
				}
				else
				{
					string name = entry.GetAttribute("name");
					string path = entry.GetAttribute("path");
					string arguments = entry.GetAttribute("arguments");
					button.Text = name;
					button.Click += (sender, e) => Launch(name, () => Process.Start(path, arguments));
				}
				panelApplications.Controls.Add(button);
			}
		}

		private void Launch(string name, Action start)
		{
			try
			{
				start();
			}
			catch (Exception ex)
			{
				new frmNotify(this, string.Format(Strings.LaunchError, name, ex.Message), false);
			}
		}

		private void btnQuit_Click(object sender, EventArgs e)
		{
			using (var quit = new frmQuit(quitTimeout, keyboard))
			{
				DialogResult result = quit.ShowDialog(this);
				if (result == DialogResult.OK)
				{
					if (quit.Password == password)
					{
						Close();
					}
					else
					{
						new frmNotify(this, Strings.WrongPassword, true);
					}
				}
				else if (result == DialogResult.Yes)
				{
					new frmNotify(this, string.Format(Strings.InfoMessage, Environment.MachineName, Application.ProductVersion), true);
				}
			}
		}
	}
}
