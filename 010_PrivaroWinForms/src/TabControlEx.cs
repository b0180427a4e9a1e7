using System.Windows.Forms;

namespace Privaro.WinForms
{
    /// <summary>
    /// A tab control whose pages can be flagged with an error, shown as the page's tooltip.
    /// </summary>
    public class TabControlEx : TabControl
    {
        public TabControlEx()
        {
            ShowToolTips = true;
        }

        /// <summary>
        /// Flags the named page with errorText; an empty text clears the flag. An unknown page name
        /// changes nothing.
        /// </summary>
        public void SetError(string tabPageName, string errorText)
        {
            TabPage page = TabPages[tabPageName];
            if (page != null)
            {
                page.ToolTipText = errorText ?? "";
            }
        }
    }
}
