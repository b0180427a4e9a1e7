using System;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Threading;
using System.IO;

namespace MccKiosk.exe
{
	/// <summary>
	/// Entry point. No arguments runs the kiosk. -stop, -lock and -unlock act and then go on to the
	/// next argument. -scheduledstart and -trace also run the kiosk.
	/// </summary>
	static class Program
	{
		[DllImport("MccKiosk.dll")]
		public static extern void Hook(Boolean trace);
		[DllImport("MccKiosk.dll")]
		public static extern void UnHook();
		[DllImport("MccKiosk.dll")]
		public static extern void FreeParameters();

		[DllImport("kernel32")]
		private static extern int GetPrivateProfileString(string Section, string Key, string Default, System.Text.StringBuilder RetVal, int Size, string FilePath);

		// The main entry point for the application.
		[STAThread]
		static void Main(string[] args)
		{
			string culture = System.Configuration.ConfigurationManager.AppSettings["culture"];
			// A missing "culture" setting falls back to en-US. An unknown culture name throws
			// before anything else runs.
			System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(culture ?? "en-US");

			bool run = false;
			bool scheduled = false;
			bool trace = false;

			if (args.Length == 0)
			{
				run = true;
			}
			else
			{
				for (int i = 0; i < args.Length; i++)
				{
					string arg = args[i].Trim().ToLower();

					if (arg == "-stop")
					{
						try
						{
							EventWaitHandle stopEvent;
							// Signals the running kiosk through its named stop event. If the event
							// cannot be opened, no kiosk is listening, so the scheduled stop is
							// reported here instead.
							if ((stopEvent = EventWaitHandle.OpenExisting(@"Global\MCKioskStopEvent")) != null)
								stopEvent.Set();
						}
						catch (Exception)  // mcc crash or self stop
						{
							KioskStatus.Send(KioskStatus.Action.SCHEDULED_STOP);
						}
						continue;
					}
					if (arg == "-lock" || arg == "-unlock")
					{
						// Each row is hive, subkey and value name. -lock writes DWORD 1 to every
						// value and -unlock writes 0. Each write fails on its own without stopping
						// the rest.
						string[,] regvals = new string[,]
						{
							//Disables the "Switch User" start menu entry
							{"HKEY_LOCAL_MACHINE", @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "HideFastUserSwitching"},
							//Disables the "Log Off" start menu entry.Allows the shut down dialog to be displayed, but the user can’t log off.
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoLogoff"},
							//Do not allow the user to shut down or restart the computer
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "NoClose"},
							//Disables action centre amongst other things (logout?)
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\Explorer", "HideSCAHealth"},
							//Disables Windows key+L in Windows 8 and later
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableLockWorkstation"},
							//Disables the change password button from Windows logon/unlock screen  (n.b. can still be launched manually/programmatically, just not from the unlock screen!)
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableChangePassword"},
							//Disables Ctrl+Alt+Del security options screen
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\Policies\System", "DisableTaskMgr"},
							//Disables the right side charm menu
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\EdgeUI", "DisableCharmsHint"},
							//Disables the top right and top left touch screen gestures in Windows (8, 8.1)
							{"HKEY_CURRENT_USER", @"Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\EdgeUI", "DisableTRcorner"},
							//DEPRECIATED from Windows 8 onwards but added for compatibility.
							{"HKEY_LOCAL_MACHINE", @"SOFTWARE\Policies\Microsoft\Windows\System", "DontDisplayNetworkSelectionUI"},
							//Removing the "Restart" button from "Windows Security" dialog (by Ctrl+Alt+Del) on Windows 7
							{"HKEY_LOCAL_MACHINE", @"SOFTWARE\Microsoft\Windows\CurrentVersion\policies\Explorer", "NoClose"}
						};
						Int32 lock_ = (arg == "-lock") ? 1 : 0;

						for (int v = 0; v < regvals.GetLength(0); v++)
						{
							try
							{
								string regpath = String.Format("{0}\\{1}", regvals[v, 0], regvals[v, 1]);
								Microsoft.Win32.Registry.SetValue(regpath, regvals[v, 2], lock_, Microsoft.Win32.RegistryValueKind.DWord);
							}
							catch { }
						}

						if (arg == "-lock")
						{
							//Force display of .pps .ppsm .ppsx: PPSVIEW => /f
							String progId = null;
							String showCommand = null;
							String[] extensions = { ".pps", ".ppsm", ".ppsx" };
							foreach (String extension in extensions)
							{
								try {
									// Follows extension to ProgID to the Show command and inserts
									// /s /f only while the plain quoted form is present. Running
									// -lock again therefore does not add the flags twice.
									if ((progId = (String)Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\" + extension, null, null)) != null &&
										(showCommand = (String)Microsoft.Win32.Registry.GetValue(@"HKEY_CLASSES_ROOT\" + progId + @"\shell\Show\command", null, null)) != null &&
										showCommand.Contains(@"pptview.exe """))
									{
										showCommand = showCommand.Replace(@"pptview.exe """, @"pptview.exe /s /f """);
										Microsoft.Win32.Registry.SetValue(@"HKEY_CLASSES_ROOT\" + progId + @"\shell\Show\command", null, showCommand);
									}
								}
								catch { }
							}
							//Fix browser version to release = 11
							try
							{
								using (Microsoft.Win32.RegistryKey regKey = Microsoft.Win32.Registry.LocalMachine.OpenSubKey(@"SOFTWARE\Microsoft\Internet Explorer\Main\FeatureControl\FEATURE_BROWSER_EMULATION", true))
								{
									// 11000 selects IE11 emulation for this exe's browser control.
									// An existing value is left unchanged.
									if (regKey.GetValue("MccKiosk.exe") == null) regKey.SetValue("MccKiosk.exe", 11000, Microsoft.Win32.RegistryValueKind.DWord);
								}
							}
							catch { }
						}
						continue;
					}
					if (arg == "-scheduledstart")
					{
						scheduled = true;
						run = true;
					}
					if (arg == "-trace")
					{
						trace = true;
						run = true;
					}
				}
			}

			if (run)
			{
				Boolean force_update = false;

				// Is an already running instance listening?
				try
				{
					EventWaitHandle updateEvent;
					// If a running instance owns the update event, this launch only asks it to
					// update and then exits without locking or starting anything.
					if ((updateEvent = EventWaitHandle.OpenExisting(@"Global\MCKioskUpdateEvent")) != null)
					{
						updateEvent.Set();
						force_update = true;
					}
				}
				catch { }

				if (!force_update)
				{
					try
					{
						String client_root = null;
						{
							StringBuilder sb_association_id = new StringBuilder(50);
							client_root = (Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privaro\MediaContact Client\Current Version", "RootSystemFolder", @"C:\MediaContact") ?? @"C:\MediaContact").ToString();
							// The kiosk refuses to start when the client profile has no
							// AssociationId. The root folder defaults to C:\MediaContact when the
							// registry key or value is missing. Exceptions here are swallowed, and
							// the start goes on.
							GetPrivateProfileString("ClientInfos", "AssociationId", "", sb_association_id, 50, Path.Combine(client_root, @"MCC\MediaContact\Config\mcclientprofile.ini"));
							if (sb_association_id.Length == 0)
							{
								MessageBox.Show(global::MccKiosk.exe.Resources.Strings.ErrorNoAssociation, "MediaContact");
								return;
							}
						}
					} catch { }

					Boolean modified = false;
					String regkey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\Switcher";
					try
					{
						// Values are rewritten only when they differ from 0, so Explorer is
						// restarted only after a real change. 0.Equals(null) is false, so a
						// missing value also counts as a change.
						if (!0.Equals(Microsoft.Win32.Registry.GetValue(regkey, "MouseCloseThresholdPercent", null))
							||
							!0.Equals(Microsoft.Win32.Registry.GetValue(regkey, "TouchCloseThresholdPercent", null)))
						{
							Microsoft.Win32.Registry.SetValue(regkey, "MouseCloseThresholdPercent", 0, Microsoft.Win32.RegistryValueKind.DWord);
							Microsoft.Win32.Registry.SetValue(regkey, "TouchCloseThresholdPercent", 0, Microsoft.Win32.RegistryValueKind.DWord);
							Microsoft.Win32.Registry.SetValue(regkey, "CloseDwellTimeout", 300, Microsoft.Win32.RegistryValueKind.DWord);
							modified = true;
						}
					}
					catch { }

					//HOW TO DISABLE TWO NEW FEATURES ADDED IN WIN10 [OFFICIAL BY MICROSOFT]
					//https://blogs.technet.microsoft.com/server-core_support/2014/09/04/how-to-disable-open-at-logon-and-path-suggestion/
					//eg. that lead to open a new msft window after a couple of minutes from finish startup
					//https://blogs.technet.microsoft.com/server-core_support/2015/01/21/how-to-disable-the-search-box-and-cortana-in-windows-10/
					regkey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\StartPage";
					try
					{
						// Written every time but does not set modified, so on its own it never
						// triggers an Explorer restart.
						Microsoft.Win32.Registry.SetValue(regkey, "OpenAtLogon", 0);
					}
					catch { }

					regkey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Search";
					try
					{
						if (!0.Equals(Microsoft.Win32.Registry.GetValue(regkey, "SearchboxTaskbarMode", null)))
						{
							Microsoft.Win32.Registry.SetValue(regkey, "SearchboxTaskbarMode", 0);
							modified = true;
						}
					}
					catch { }

					regkey = @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Explorer\Advanced";
					try
					{
						if (!0.Equals(Microsoft.Win32.Registry.GetValue(regkey, "ShowTaskViewButton", null)))
						{
							Microsoft.Win32.Registry.SetValue(regkey, "ShowTaskViewButton", 0);
							modified = true;
						}
					}
					catch { }

					try
					{
						if (modified)
						{
							//REGISTRY MODIFIED, RELOAD COMPLETE
							RestartExplorer();
							// Gives the restarted shell time to come up before the kiosk window
							// and hook start.
							System.Threading.Thread.Sleep(5000);
						}
					}
					catch { }
				}
				
				// Kiosk.xml
				string xmlFile = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "kiosk.xml");

				if (!force_update && File.Exists(xmlFile))
				{
					// Started before mainForm exists, which is why the handlers check it for null.
					System.Threading.Thread eventThread = new System.Threading.Thread(new ThreadStart(EventThreadFunction));
					eventThread.Start();

					// Is an already running instance listening?
					try
					{
						EventWaitHandle lockEvent;
						if ((lockEvent = EventWaitHandle.OpenExisting(@"Global\MCKioskLockEvent")) != null)
							lockEvent.Set();
					}
					catch { }

					// Hook is installed before the form runs, and UnHook is called only after
					// Application.Run returns.
					Hook(trace);
					
					Application.EnableVisualStyles();
					Application.SetCompatibleTextRenderingDefault(false);
					mainForm = new frmKiosk(xmlFile);
					mainForm.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
					mainForm.MaximizeBox = mainForm.MinimizeBox = false;
					// The working area of the primary screen excludes the taskbar.
					mainForm.Bounds = System.Windows.Forms.Screen.PrimaryScreen.WorkingArea;
					mainForm.TopMost = true;

					
					KioskStatus.Send(scheduled ? KioskStatus.Action.SCHEDULED_START : KioskStatus.Action.START);//did start
					Application.Run(mainForm); //WAIT FINISH

					// Ends the event thread, which would otherwise stay blocked in WaitAny.
					eventThread.Abort();

					KioskStatus.Send(mainForm.ScheduledStop ? KioskStatus.Action.SCHEDULED_STOP : KioskStatus.Action.STOP);//did stop
					UnHook();

					// Is an already running instance listening?
					try
					{
						EventWaitHandle unlockEvent;
						if ((unlockEvent = EventWaitHandle.OpenExisting(@"Global\MCKioskUnlockEvent")) != null)
							unlockEvent.Set();
					}
					catch { }
					// Killing Explorer makes Windows start the shell again, which then reads the
					// current policy values.
					RestartExplorer();//USER RESTORE TASK MANAGER ETC.
				}
			}
		}

		private static frmKiosk mainForm = null;

		public static void EventThreadFunction()
		{
			try
			{
				// AutoReset: each Set wakes one wait and then resets. The index returned by
				// WaitAny follows array order, so 0 is stop and 1 is update.
				var hEvents = new EventWaitHandle[] {
				new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\MCKioskStopEvent"),
				new EventWaitHandle(false, EventResetMode.AutoReset, @"Global\MCKioskUpdateEvent")
			};
				Boolean done = false;
				while (!done)
				{
					switch (WaitHandle.WaitAny(hEvents))
					{
						case 0:
							//STOP EVENT
							if(mainForm != null) mainForm.Invoke(new System.Windows.Forms.MethodInvoker(() => { mainForm.ForceClose(); }));
							done = true;
							break;
						case 1:
							//UPDATE EVENT
							if(mainForm != null) mainForm.Invoke(new System.Windows.Forms.MethodInvoker(() => { mainForm.RequestUpdate(); }));
							break;
					}
				}
			} catch { }
		}

		/// <summary>
		/// Used both after registry changes at start and on exit.
		/// </summary>
		public static void RestartExplorer()
		{
			System.Diagnostics.Process[] p = System.Diagnostics.Process.GetProcessesByName("explorer");
			foreach (System.Diagnostics.Process proc in p)
			{
				proc.Kill();  //Kill the running explorer process, essentially forcing it to restart (well it will start up on its own - since its the shell).
			}
		}
	}
}
