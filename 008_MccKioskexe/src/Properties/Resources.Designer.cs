namespace MccKiosk.exe.Properties
{
	/// <summary>
	/// Typed access to the MccKiosk.exe.Properties.Resources resources.
	/// </summary>
	internal class Resources
	{
		private static global::System.Resources.ResourceManager resourceMan;

		internal static global::System.Resources.ResourceManager ResourceManager
		{
			get
			{
				if (resourceMan == null)
				{
					resourceMan = new global::System.Resources.ResourceManager("MccKiosk.exe.Properties.Resources", typeof(Resources).Assembly);
				}
				return resourceMan;
			}
		}

		internal static global::System.Globalization.CultureInfo Culture { get; set; }

		internal static global::System.Drawing.Bitmap ic_dialog_alert => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ic_dialog_alert", Culture);
	}
}
