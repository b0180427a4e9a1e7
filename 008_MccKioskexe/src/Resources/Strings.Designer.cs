namespace MccKiosk.exe.Resources
{
	/// <summary>
	/// Typed access to the MccKiosk.exe.Resources.Strings resources.
	/// </summary>
	internal class Strings
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new global::System.Resources.ResourceManager("MccKiosk.exe.Resources.Strings", typeof(Strings).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture { get; set; }

		internal static string ErrorNoAssociation => ResourceManager.GetString("ErrorNoAssociation", Culture);

		internal static string QuitButton => ResourceManager.GetString("QuitButton", Culture);

		internal static string WrongPassword => ResourceManager.GetString("WrongPassword", Culture);

		internal static string LaunchError => ResourceManager.GetString("LaunchError", Culture);

		internal static string InfoMessage => ResourceManager.GetString("InfoMessage", Culture);

		internal static string KioskUpdated => ResourceManager.GetString("KioskUpdated", Culture);
	}
}
