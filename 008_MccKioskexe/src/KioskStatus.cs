using System;
using System.IO;

namespace MccKiosk.exe
{
	/// <summary>
	/// Records the kiosk's state for the client: a dated line with the action, appended to
	/// &lt;RootSystemFolder&gt;\MCC\MediaContact\Tmp\MccKioskStatus.txt.
	/// </summary>
	public static class KioskStatus
	{
		public enum Action
		{
			START,
			STOP,
			SCHEDULED_START,
			SCHEDULED_STOP
		}

		/// <summary>
		/// Never throws: a status that cannot be written is lost.
		/// </summary>
		public static void Send(Action action)
		{
			try
			{
				string root = Microsoft.Win32.Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\Privaro\MediaContact Client\Current Version", "RootSystemFolder", @"C:\MediaContact").ToString();
				string folder = Path.Combine(root, @"MCC\MediaContact\Tmp");
				Directory.CreateDirectory(folder);
				File.AppendAllText(Path.Combine(folder, "MccKioskStatus.txt"), string.Format("{0:yyyy-MM-dd HH:mm:ss} {1}\r\n", DateTime.Now, action));
			}
			catch { }
		}
	}
}
