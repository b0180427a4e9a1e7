namespace Privaro.WinForms.Properties
{
    /// <summary>
    /// Typed access to the Privaro.WinForms.Properties.Resources resources.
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
                    resourceMan = new global::System.Resources.ResourceManager("Privaro.WinForms.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string Equal => ResourceManager.GetString("Equal", Culture);

        internal static string Different => ResourceManager.GetString("Different", Culture);

        internal static string BeginWith => ResourceManager.GetString("BeginWith", Culture);

        internal static string NotBeginWith => ResourceManager.GetString("NotBeginWith", Culture);

        internal static string Containt => ResourceManager.GetString("Containt", Culture);

        internal static string NotContaint => ResourceManager.GetString("NotContaint", Culture);

        internal static string Superior => ResourceManager.GetString("Superior", Culture);

        internal static string Inferior => ResourceManager.GetString("Inferior", Culture);

        internal static string SuperiorEqual => ResourceManager.GetString("SuperiorEqual", Culture);

        internal static string InferiorEqual => ResourceManager.GetString("InferiorEqual", Culture);

        internal static string NewMenu => ResourceManager.GetString("NewMenu", Culture);

        internal static string CutMenu => ResourceManager.GetString("CutMenu", Culture);

        internal static string CopyMenu => ResourceManager.GetString("CopyMenu", Culture);

        internal static string PasteMenu => ResourceManager.GetString("PasteMenu", Culture);

        internal static string DeleteMenu => ResourceManager.GetString("DeleteMenu", Culture);

        internal static string SelectAllMenu => ResourceManager.GetString("SelectAllMenu", Culture);

        internal static string DeleteShortcutMenu => ResourceManager.GetString("DeleteShortcutMenu", Culture);

        internal static global::System.Drawing.Bitmap refresh => (global::System.Drawing.Bitmap)ResourceManager.GetObject("refresh", Culture);

        internal static global::System.Drawing.Bitmap Copy => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Copy", Culture);

        internal static global::System.Drawing.Bitmap ExportToCSV => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ExportToCSV", Culture);

        internal static global::System.Drawing.Bitmap ExportToXML => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ExportToXML", Culture);

        internal static global::System.Drawing.Bitmap ExportToHTML => (global::System.Drawing.Bitmap)ResourceManager.GetObject("ExportToHTML", Culture);

        internal static global::System.Drawing.Bitmap New => (global::System.Drawing.Bitmap)ResourceManager.GetObject("New", Culture);

        internal static global::System.Drawing.Bitmap Cut => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Cut", Culture);

        internal static global::System.Drawing.Bitmap Paste => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Paste", Culture);

        internal static global::System.Drawing.Bitmap Delete => (global::System.Drawing.Bitmap)ResourceManager.GetObject("Delete", Culture);

        internal static global::System.Drawing.Bitmap DownMenuButton => (global::System.Drawing.Bitmap)ResourceManager.GetObject("DownMenuButton", Culture);

        internal static global::System.Drawing.Bitmap CloseForm => (global::System.Drawing.Bitmap)ResourceManager.GetObject("CloseForm", Culture);

        internal static global::System.Drawing.Bitmap MaximizedToolStrip16 => (global::System.Drawing.Bitmap)ResourceManager.GetObject("MaximizedToolStrip16", Culture);
    }
}
