namespace Privaro.WinForms
{
    /// <summary>
    /// Typed access to the Privaro.WinForms.Strings resources.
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
                    resourceMan = new global::System.Resources.ResourceManager("Privaro.WinForms.Strings", typeof(Strings).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ErrorMandatoryField => ResourceManager.GetString("ErrorMandatoryField", Culture);

        internal static string strRefresh => ResourceManager.GetString("strRefresh", Culture);

        internal static string strClipboardCopy => ResourceManager.GetString("strClipboardCopy", Culture);

        internal static string strExport => ResourceManager.GetString("strExport", Culture);

        internal static string strExportCSV => ResourceManager.GetString("strExportCSV", Culture);

        internal static string strExportXML => ResourceManager.GetString("strExportXML", Culture);

        internal static string strExportHTML => ResourceManager.GetString("strExportHTML", Culture);

        internal static string strCloseSearchToolbar => ResourceManager.GetString("strCloseSearchToolbar", Culture);
    }
}
