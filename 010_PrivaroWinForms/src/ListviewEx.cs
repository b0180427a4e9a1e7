using System;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    /// <summary>
    /// A list view whose columns have a type, which chooses the comparators of ListViewExFilterForm,
    /// and that hosts the quick-search bar: Ctrl+F shows it on the visible columns.
    /// </summary>
    public class ListviewEx : ListView
    {
        public enum ColumnType
        {
            String,
            Numeric
        }

        private PanelQuickSearch quickSearch;

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (e.Control && e.KeyCode == Keys.F)
            {
                if (quickSearch == null)
                {
                    quickSearch = new PanelQuickSearch(this);
                    quickSearch.SearchChanged += QuickSearch_SearchChanged;
                }
                // Added anew once visible, so that it lies over the list's own item window: Mono
                // stacks a list's child that is shown again under that window, and only
                // Controls.Add lifts it above.
                quickSearch.Visible = true;
                Controls.Remove(quickSearch);
                Controls.Add(quickSearch);
                quickSearch.LoadVisibleColumnsComboBox();
                quickSearch.Show();
                e.Handled = true;
            }
        }

        /// <summary>
        /// Selects and reveals the first item whose text in the column contains the search, ignoring
        /// case: after the current item for Next, before it for Previous, from it for None.
        /// </summary>
        private void QuickSearch_SearchChanged(string search, string columnName, PanelQuickSearch.SearchDirection searchDirection)
        {
            int column = Columns.IndexOfKey(columnName);
            if (column < 0)
            {
                return;
            }
            int current = FocusedItem != null ? FocusedItem.Index : (SelectedIndices.Count > 0 ? SelectedIndices[0] : -1);
            int step = searchDirection == PanelQuickSearch.SearchDirection.Previous ? -1 : 1;
            int start = searchDirection == PanelQuickSearch.SearchDirection.None ? Math.Max(current, 0) : current + step;
            for (int i = start; i >= 0 && i < Items.Count; i += step)
            {
                ListViewItem item = Items[i];
                if (column < item.SubItems.Count && item.SubItems[column].Text.IndexOf(search, StringComparison.OrdinalIgnoreCase) >= 0)
                {
                    SelectedItems.Clear();
                    item.Selected = true;
                    item.Focused = true;
                    EnsureVisible(i);
                    return;
                }
            }
        }
    }
}
