/*
 * Shows a yes/no confirmation form with a message, a caption and a bulleted list of the items to
 * delete. The constructor first trims the window's system menu through Win32 calls, then fills the
 * label and the list. OnShown sizes the list box to its items once the form is laid out.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;


namespace Privaro.WinForms
{
    public partial class DeleteConfirmationMessageBox : Form
    {
        /// <summary>
        /// Makes DeleteMenu treat its position argument as a zero-based index rather than a command
        /// identifier.
        /// </summary>
        private const int MF_BYPOSITION = 0x400;

        [DllImport("user32.dll")]
        private static extern int GetSystemMenu(int hWnd, int revert);

        [DllImport("user32.dll")]
        private static extern int GetMenuItemCount(int menu);

        [DllImport("user32.dll")]
        private static extern int DeleteMenu(int menu, int position, int flags);

        [DllImport("user32.dll")]
        private static extern int DrawMenuBar(int hwnd);

        public DeleteConfirmationMessageBox(string message, string caption, List<String> itemsToDelete)
        {
            this.InitializeComponent();

            int systemMenu = GetSystemMenu(this.Handle.ToInt32(), 0);
            int menuItemCount = GetMenuItemCount(systemMenu);

            // Deletes from the last index down, so removing an entry never shifts the positions
            // still to be visited. Only the entry at position 1 survives, and DrawMenuBar then
            // repaints the frame.
            for (int i = menuItemCount - 1; i >= 0; i--)
            {
                if (i != 1)
                {
                    DeleteMenu(systemMenu, i, MF_BYPOSITION);
                }
            }

            DrawMenuBar(this.Handle.ToInt32());


            // A null or empty caption leaves the title bar blank.
            if (caption != null && caption.Length > 0)
            {
                this.Text = caption;
            }
            else
            {
                this.Text = string.Empty;
            }

            if (message != null && message.Length > 0)
            {
                this.uxTextLabel.Text = message;
            }
            else
            {
                this.uxTextLabel.Text = string.Empty;
            }

            uxListBox.BeginUpdate();
            // itemsToDelete must not be null. Each item is prefixed, so "a.txt" shows as "-
            // a.txt"; an empty list gives an empty box.
            foreach (string item in itemsToDelete)
            {
                uxListBox.Items.Add(string.Format("- {0}", item));
            }
            uxListBox.EndUpdate();
        }

        protected override void OnShown(EventArgs e)
        {
            base.OnShown(e);

            this.uxListBox.BeginUpdate();
            // A width of 0 in MaximumSize lifts the width limit while keeping the designer's
            // maximum height, which still caps the height set below.
            this.uxListBox.MaximumSize = new Size(0, this.uxListBox.MaximumSize.Height);
            int controlItemHeight = this.uxListBox.Size.Height;
            if (this.uxListBox.Items.Count > 1)
            {
                // Adds one item height per extra item: a current height of 17 with ItemHeight 13
                // and 3 items gives 17 + 2 * 13 = 43.
                controlItemHeight += ((this.uxListBox.Items.Count - 1) * this.uxListBox.ItemHeight);
            }

            int preferredWidth = this.uxListBox.GetPreferredSize(Size.Empty).Width;
            // When the list's preferred width is narrower than the label, the list spans the form
            // width minus 6 instead.
            if ((preferredWidth < (uxTextLabel.Width - 3)))
            {
                preferredWidth = this.Width - 6;               
            }
            this.uxListBox.Size = new Size(preferredWidth, controlItemHeight);
            this.uxListBox.EndUpdate();
        }
    }
}
