/*
 * A popup-style form that exposes its list box, hides rather than closes when it loses activation,
 * and selects whichever item the mouse is over.
 */
using System;
using System.Windows.Forms;


namespace Privaro.WinForms
{
    public partial class ListBoxForm : Form
    {
        public ListBox ListBox
        {
            get
            {
                return this.uxListBox;
            }
        }

        public ListBoxForm()
        {
            InitializeComponent();
        }

        private void ListBoxForm_Deactivate(object sender, EventArgs e)
        {
            this.Hide();
        }

        private void uxListBox_MouseMove(object sender, MouseEventArgs e)
        {
            // IndexFromPoint returns -1 away from any item, which clears the selection.
            uxListBox.SelectedIndex = uxListBox.IndexFromPoint(new System.Drawing.Point(e.X, e.Y));
        }

    }
}
