using System.Diagnostics;

namespace MccKiosk.exe
{
	/// <summary>
	/// The system's on-screen keyboard, opened for typing the quit password on a touch screen.
	/// </summary>
	public class KioskKeyboard
	{
		public void Open()
		{
			Process.Start("osk.exe");
		}
	}
}
