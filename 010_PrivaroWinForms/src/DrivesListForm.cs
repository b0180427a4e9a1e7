/*
 * A fixed modal dialog lists the names of the machine's drives, preselects one, and hands back the
 * chosen name through GetSelectedDrive once the caller's ShowDialog returns. OK, Enter and a
 * double click on a row close it with OK; Cancel and Escape close it with Cancel.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace Privaro.WinForms
{
    /// <summary>
    /// Lists this machine's drives, with diskName preselected, and returns the one chosen with OK.
    /// </summary>
    public class DrivesListForm : Form
    {
        private readonly ListBox uxDrivesListBox = new ListBox { Dock = DockStyle.Fill, IntegralHeight = false };
        /// <summary>
        /// A DialogResult on a button closes the modal dialog with that result on click, without
        /// any handler.
        /// </summary>
        private readonly Button uxOKButton = new Button { Text = "OK", DialogResult = DialogResult.OK };
        private readonly Button uxCancelButton = new Button { Text = "Cancel", DialogResult = DialogResult.Cancel };

        public DrivesListForm(string title, string diskName)
        {
            Text = title;
            ClientSize = new Size(260, 220);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            StartPosition = FormStartPosition.CenterParent;
            MinimizeBox = false;
            MaximizeBox = false;
            ShowInTaskbar = false;
            AcceptButton = uxOKButton;
            CancelButton = uxCancelButton;

            var buttons = new FlowLayoutPanel { Dock = DockStyle.Bottom, FlowDirection = FlowDirection.RightToLeft, Height = 34, Padding = new Padding(4) };
            // With right-to-left flow, Cancel, added first, sits at the right edge and OK sits to
            // its left.
            buttons.Controls.Add(uxCancelButton);
            buttons.Controls.Add(uxOKButton);
            Controls.Add(uxDrivesListBox);
            Controls.Add(buttons);

            foreach (DriveInfo drive in DriveInfo.GetDrives())
            {
                uxDrivesListBox.Items.Add(drive.Name);
            }
            // FindStringExact ignores case, and a null diskName is searched as an empty string.
            int selected = uxDrivesListBox.FindStringExact(diskName ?? "");
            // With no match the first drive is selected; with no drives, Math.Min(0, -1) gives -1,
            // which leaves nothing selected.
            uxDrivesListBox.SelectedIndex = selected >= 0 ? selected : Math.Min(0, uxDrivesListBox.Items.Count - 1);
            uxDrivesListBox.DoubleClick += (sender, e) => { DialogResult = DialogResult.OK; };
        }

        public string GetSelectedDrive()
        {
            // Empty when nothing is selected.
            return uxDrivesListBox.SelectedItem as string ?? "";
        }
    }
}
