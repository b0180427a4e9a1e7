// Example: a small window using 010's controls as a calling program would: a split container with
// a grid (context menu with copy and CSV/XML/HTML export) and a list with quick search (Ctrl+F),
// and a browse button choosing a drive.
using System;
using System.Drawing;
using System.Windows.Forms;
using Privaro.WinForms;

static class Program
{
    [STAThread]
    static void Main()
    {
        Application.EnableVisualStyles();
        var form = new Form { Text = "Privaro.WinForms example", ClientSize = new Size(820, 480) };

        var split = new SplitContainerEx { Dock = DockStyle.Fill };
        var grid = new DataGridviewEx { Dock = DockStyle.Fill, HideExportItemsContextMenu = false, AllowUserToAddRows = false };
        // The menu is built when a strip is assigned, with the Hide* flags as they are then.
        grid.ContextMenuStrip = new ContextMenuStrip();
        grid.Columns.Add("product", "Product");
        grid.Columns.Add("stock", "Stock");
        grid.Rows.Add("Paper", "120");
        grid.Rows.Add("Ink", "8");
        grid.Rows.Add("Toner", "3");
        split.Panel1.Controls.Add(grid);

        var list = new ListviewEx { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HideSelection = false };
        list.Columns.Add("name", "Name", 140);
        list.Columns.Add("city", "City", 140);
        foreach (var row in new[] { "Anna|Paris", "Bob|Lyon", "Carla|Paris", "Dan|Nice" })
            list.Items.Add(new ListViewItem(row.Split('|')));
        split.Panel2.Controls.Add(list);

        var bar = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
        var drive = new Label { AutoSize = true, Text = "Drive: (none)", Padding = new Padding(0, 6, 0, 0) };
        var browse = new BrowseButton { BrowserType = BrowseButton.BrowserTypeEnum.Disk, BrowserTitle = "Choose a drive" };
        // The button raises Click; opening the picker is the caller's part.
        browse.Click += (sender, e) =>
        {
            if (browse.ShowDialog() == DialogResult.OK) drive.Text = "Drive: " + browse.DiskName;
        };
        bar.Controls.Add(browse);
        bar.Controls.Add(drive);

        form.Controls.Add(split);
        form.Controls.Add(bar);
        Application.Run(form);
    }
}
