/*
 * Exercises 010's WinForms controls and dialogs under Mono on an X display, the way a calling
 * program would, and uses reflection for private handlers and fields where no public path exists.
 * WithDialog drives modal dialogs: a timer answers the open dialog from inside its modal loop.
 * Call invokes private methods, such as event handlers, by name. One test moves the real mouse
 * pointer to check which image a multi-image cell reports. Another sends real key presses through
 * the X server with XTest and reads screen pixels to check that the quick search box is drawn on
 * top.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Privaro.WinForms;
using Xunit;

namespace Privaro.Mono.Tests
{
    /// <summary>
    /// 010's controls and dialogs under Mono and Xvfb, used as a calling program uses them.
    /// </summary>
    public class WinFormsTests
    {
        /// <summary>
        /// Searches the whole subtree by Name and requires exactly one match; Single throws on none
        /// or on several.
        /// </summary>
        static T Find<T>(Control parent, string name) where T : Control => (T)parent.Controls.Find(name, true).Single();

        /// <summary>
        /// Looks up an instance method by name, public or not; GetMethod throws
        /// AmbiguousMatchException when several overloads share that name.
        /// </summary>
        static object Call(object target, string method, params object[] args) =>
            target.GetType().GetMethod(method, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(target, args);

        /// <summary>
        /// Answers the modal dialog opened by open() while it is shown, each answer in a tick of its own
        /// (one after a click that closes the dialog never runs), and returns what open gave.
        /// </summary>
        static T WithDialog<T>(Func<T> open, params Action<Form>[] answers)
        {
            // next is the index of the answer for the coming tick. The timer stops before the last
            // answer runs, so a click that closes the dialog leaves no tick to act on some later
            // form.
            int next = 0;
            var timer = new Timer { Interval = 200 };
            timer.Tick += (sender, e) =>
            {
                // Takes the last open form that is modal, so a dialog opened on top of another is
                // answered first.
                var dialog = Application.OpenForms.Cast<Form>().LastOrDefault(f => f.Modal);
                // With no dialog shown yet, this tick does nothing and the same answer waits for
                // the next one.
                if (dialog == null) return;
                if (next == answers.Length - 1) timer.Stop();
                answers[next++](dialog);
            };
            timer.Start();
            // open() blocks in the dialog's modal loop, and the timer, on the same thread, ticks
            // inside it. Disposing in finally stops the timer even when open throws or some
            // answers never ran.
            try { return open(); } finally { timer.Dispose(); }
        }

        [Fact]
        public void Every_public_form_and_control_constructs_and_lays_out()
        {
            // One instance of each form, built with minimal arguments; the checks below need them
            // constructed but not shown.
            var forms = new Form[]
            {
                new NameForm(), new RegDataEditor("t", RegDataEditor.BINARY_TYPE, "v", "e"), new AddReplaceFileForm(),
                new ListViewExFilterForm(ListviewEx.ColumnType.Numeric), new ListBoxForm(), new DrivesListForm("Drives", ""),
                new DeleteConfirmationMessageBox("m", "c", new List<string>()),
            };
            var controls = new Control[] { new BrowseButton(), new MenuButton(), new SplitContainerEx(), new DataGridviewEx(), new ImageCombo(), new TabControlEx(), new ListviewEx() };
            Assert.Equal("Name:", Find<Label>(forms[0], "uxNameLabel").Text);
            // NameForm is the only form checked in detail: its OK button must sit below the name
            // box.
            Assert.True(Find<Button>(forms[0], "uxOKButton").Top > Find<TextBox>(forms[0], "uxNameTextBox").Bottom);
            foreach (var form in forms)
            {
                // Each form must be wider than 100 pixels, and each direct child must have a
                // positive size; the message names the form and the child that fail.
                Assert.True(form.ClientSize.Width > 100, form.GetType().Name);
                foreach (Control child in form.Controls)
                {
                    Assert.True(child.Width > 0 && child.Height > 0, form.GetType().Name + "." + child.Name);
                }
                form.Dispose();
            }
            foreach (var control in controls)
            {
                Assert.True(control.Width > 0, control.GetType().Name);
                control.Dispose();
            }
            // These three are only constructed and disposed.
            new ErrorProviderEx().Dispose();
            new NetworkBrowser().Dispose();
            new ToolStripNumberControl().Dispose();
        }

        [Fact]
        public void NameForm_refuses_an_empty_name_then_accepts_one()
        {
            using (var form = new NameForm())
            {
                var ok = Find<Button>(form, "uxOKButton");
                bool keptOpen = false;
                // The first answer tries a blank name. The second answer runs only if the dialog
                // is still open on a later tick, so keptOpen proves the blank name was refused.
                var result = WithDialog(form.ShowDialog,
                    dialog => { form.SelectedName = "  "; ok.PerformClick(); },
                    dialog => { keptOpen = true; form.SelectedName = "report"; ok.PerformClick(); });
                Assert.True(keptOpen);
                Assert.Equal(DialogResult.OK, result);
            }
        }

        /// <summary>
        /// Feeds one character to the private KeyPress handler and returns the KeyChar the handler
        /// left; '\0' means the key was rejected.
        /// </summary>
        static char Type(RegDataEditor editor, char key)
        {
            var e = new KeyPressEventArgs(key);
            Call(editor, "uxRegDataTextBox_KeyPress", Find<TextBox>(editor, "uxRegDataTextBox"), e);
            return e.KeyChar;
        }

        [Fact]
        public void RegDataEditor_filters_and_checks_binary_data()
        {
            using (var binary = new RegDataEditor("Binary", RegDataEditor.BINARY_TYPE, "Value", "Wrong data"))
            {
                Assert.Equal("Value", Find<TextBox>(binary, "uxRegValueNameTextBox").Text);
                // In binary mode 'g' is rejected, the hex letter 'a' becomes 'A', and a space
                // passes through.
                Assert.Equal('\0', Type(binary, 'g'));
                Assert.Equal('A', Type(binary, 'a'));
                Assert.Equal(' ', Type(binary, ' '));
                // Setting RegData normalizes the text: commas, semicolons and line breaks become
                // single spaces and hex is upper-cased, so "0a,1f;\r\n2b" reads back as "0A 1F
                // 2B".
                binary.RegData = "0a,1f;\r\n2b";
                Assert.Equal("0A 1F 2B", binary.RegData);

                var ok = Find<Button>(binary, "uxOKButton");
                bool keptOpen = false;
                // "1" is a single digit, not a byte, so the first OK is refused with the dialog
                // kept open; the second answer supplies whole bytes.
                var result = WithDialog(binary.ShowDialog,
                    dialog => { binary.RegData = "0A 1 2B"; ok.PerformClick(); },
                    dialog => { keptOpen = true; binary.RegData = "0A 1F"; ok.PerformClick(); });
                Assert.True(keptOpen);
                Assert.Equal(DialogResult.OK, result);
                // After OK each byte is followed by a space, so "0A 1F" reads back as "0A 1F ".
                Assert.Equal("0A 1F ", binary.RegData);
            }
        }

        [Fact]
        public void RegDataEditor_makes_one_CRLF_line_per_entry_from_typed_LF_lines()
        {
            using (var multi = new RegDataEditor("Multi", RegDataEditor.MULTI_SZ_TYPE, "Value", "Wrong data"))
            {
                // In multi-string mode letters pass through unfiltered, unlike in binary mode.
                Assert.Equal('g', Type(multi, 'g'));
                var result = WithDialog(multi.ShowDialog, dialog =>
                {
                    // A typed Enter gives a bare LF under Mono.
                    Find<TextBox>(dialog, "uxRegDataTextBox").Text = "alpha\n\nbeta\r\n\r\ngamma";
                    Find<Button>(dialog, "uxOKButton").PerformClick();
                });
                Assert.Equal(DialogResult.OK, result);
                // Empty lines are dropped and each entry ends in CRLF, whether it was typed with
                // \n or with \r\n.
                Assert.Equal("alpha\r\nbeta\r\ngamma\r\n", multi.RegData);
            }
        }

        [Fact]
        public void AddReplaceFileForm_options_are_one_choice_and_a_flag()
        {
            using (var form = new AddReplaceFileForm())
            {
                form.Show();
                // Replace is the option selected when the form is first shown.
                Assert.True(form.ReplaceFile);
                // Choosing add-on clears ReplaceFile; the apply-to-all box is independent and
                // changes only ApplyForAllFiles.
                Find<RadioButton>(form, "uxAddOnFileRadioButton").PerformClick();
                Assert.False(form.ReplaceFile);
                Assert.False(form.ApplyForAllFiles);
                Find<CheckBox>(form, "uxApplyToAllFilesCheckBox").Checked = true;
                Assert.True(form.ApplyForAllFiles);
            }
        }

        [Fact]
        public void DeleteConfirmationMessageBox_lists_the_items_and_answers_yes()
        {
            using (var box = new DeleteConfirmationMessageBox("Delete these?", "Delete", new List<string> { "alpha", "beta" }))
            {
                Assert.Equal("Delete", box.Text);
                Assert.Equal("Delete these?", Find<Label>(box, "uxTextLabel").Text);
                // Each list entry is shown with a "- " prefix.
                Assert.Equal(new[] { "- alpha", "- beta" }, Find<ListBox>(box, "uxListBox").Items.Cast<string>());
                var answer = WithDialog(() => box.ShowDialog(), dialog => Find<Button>(dialog, "uxYesButton").PerformClick());
                Assert.Equal(DialogResult.Yes, answer);
            }
        }

        [Fact]
        public void ListViewExFilterForm_round_trips_its_filter()
        {
            // The separator joins five fields: first comparer, first value, link ("|" or "&"),
            // second comparer, second value.
            string sep = ListViewExFilterForm.FileSeparator.ToString();
            using (var text = new ListViewExFilterForm(ListviewEx.ColumnType.String))
            {
                // A new form returns an empty string, not five empty fields.
                Assert.Equal("", text.GetData());
                var filter = string.Join(sep, "LIKE", "ab", "|", "NOT LIKE %", "z");
                text.SetData(filter);
                Assert.Equal(filter, text.GetData());
            }
            using (var number = new ListViewExFilterForm(ListviewEx.ColumnType.Numeric))
            {
                var filter = string.Join(sep, ">=", "5", "&", "<", "9");
                number.SetData(filter);
                Assert.Equal(filter, number.GetData());
            }
            using (var number = new ListViewExFilterForm(ListviewEx.ColumnType.Numeric))
            using (var again = new ListViewExFilterForm(ListviewEx.ColumnType.Numeric))
            {
                // Only the second condition chosen.
                Find<ComboBox>(number, "uxComparer2ComboBox").SelectedValue = "<";
                Find<TextBox>(number, "uxValue2TextBox").Text = "9";
                again.SetData(number.GetData());
                // With only the second condition set, the first comparer and value come back empty
                // and the link comes back as "&".
                Assert.Equal(string.Join(sep, "", "", "&", "<", "9"), again.GetData());
            }
            using (var number = new ListViewExFilterForm(ListviewEx.ColumnType.Numeric))
            {
                // A text comparator is not offered for numbers.
                number.SetData(string.Join(sep, "LIKE", "x"));
                // The result is empty: the whole filter is dropped, not just the unsupported
                // field.
                Assert.Equal("", number.GetData());
            }
        }

        [Fact]
        public void ListBoxForm_selection_follows_the_mouse()
        {
            using (var form = new ListBoxForm())
            {
                form.ListBox.Items.AddRange(new object[] { "one", "two", "three" });
                form.Show();
                var second = form.ListBox.GetItemRectangle(1);
                // Calls the private MouseMove handler at a point 2 pixels inside item 1's
                // rectangle, which selects "two".
                Call(form, "uxListBox_MouseMove", form.ListBox, new MouseEventArgs(MouseButtons.None, 0, second.X + 2, second.Y + 2, 0));
                Assert.Equal("two", form.ListBox.SelectedItem);
                // A point near the bottom of the client area, below the three items, selects
                // nothing, so SelectedIndex becomes -1.
                Call(form, "uxListBox_MouseMove", form.ListBox, new MouseEventArgs(MouseButtons.None, 0, 2, form.ListBox.ClientSize.Height - 2, 0));
                Assert.Equal(-1, form.ListBox.SelectedIndex);
            }
        }

        [Fact]
        public void BrowseButton_picks_a_drive_and_checks_users_and_groups_on_this_machine()
        {
            // DiskName "/" preselects that drive in the dialog, which the answer checks before
            // accepting.
            using (var browse = new BrowseButton { BrowserType = BrowseButton.BrowserTypeEnum.Disk, DiskName = "/" })
            {
                var answer = WithDialog(() => browse.ShowDialog(), dialog =>
                {
                    Assert.IsType<DrivesListForm>(dialog);
                    Assert.Equal("/", ((DrivesListForm)dialog).GetSelectedDrive());
                    // The accept button closes the dialog with OK, and DiskName stays "/".
                    dialog.AcceptButton.PerformClick();
                });
                Assert.Equal(DialogResult.OK, answer);
                Assert.Equal("/", browse.DiskName);

                browse.BrowserType = BrowseButton.BrowserTypeEnum.NTUser;
                browse.NTUser = "root";
                // Called without WithDialog, so for the user, group and account types ShowDialog
                // must return without waiting on a modal form: OK for a name that exists on this
                // machine, Cancel for one that does not.
                Assert.Equal(DialogResult.OK, browse.ShowDialog());
                browse.NTUser = "no-such-user-here";
                Assert.Equal(DialogResult.Cancel, browse.ShowDialog());

                browse.BrowserType = BrowseButton.BrowserTypeEnum.NTGroup;
                browse.NTGroup = "root";
                Assert.Equal(DialogResult.OK, browse.ShowDialog());
                browse.NTGroup = "no-such-group-here";
                Assert.Equal(DialogResult.Cancel, browse.ShowDialog());

                browse.BrowserType = BrowseButton.BrowserTypeEnum.NTAccount;
                browse.NTAccount = "root";
                Assert.Equal(DialogResult.OK, browse.ShowDialog());

                browse.BrowserType = BrowseButton.BrowserTypeEnum.Network;
                // Network mode also returns at once and sets NetworkComputer to this machine's
                // name.
                Assert.Equal(DialogResult.OK, browse.ShowDialog());
                Assert.Equal(Environment.MachineName, browse.NetworkComputer);
            }
        }

        [Fact]
        public void SplitContainerEx_minimizes_and_restores_with_its_events_and_their_cancel()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            using (var split = new SplitContainerEx { Dock = DockStyle.Fill })
            {
                form.Controls.Add(split);
                form.Show();
                var events = new List<string>();
                bool cancel = false;
                // The handler copies the shared flag into e.Cancel, so only the third click is
                // cancelled.
                split.Panel1StateCollapse += (sender, e) => { events.Add("collapse"); e.Cancel = cancel; };
                split.Panel1StateExpand += (sender, e) => events.Add("expand");
                // The minimize button is a private field, and clicking it is what a user would do.
                var button = (ToolStripButton)typeof(SplitContainerEx).GetField("_panel1MinimizeToolStripButton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(split);

                button.PerformClick();
                Assert.True(split.Panel1Minimized);
                button.PerformClick();
                Assert.False(split.Panel1Minimized);
                cancel = true;
                button.PerformClick();
                Assert.False(split.Panel1Minimized);
                // The cancelled collapse is still raised, but Panel1 stays restored and no expand
                // follows.
                Assert.Equal(new[] { "collapse", "expand", "collapse" }, events);

                split.Panel1ToolStripText = "R & D";
                // Writing back the text just read must not change it: "R & D" stays "R & D" after
                // the round trip.
                split.Panel1ToolStripText = split.Panel1ToolStripText;
                split.Panel2ToolStripText = "Q & A";
                split.Panel2ToolStripText = split.Panel2ToolStripText;
                Assert.Equal("R & D", split.Panel1ToolStripText);
                Assert.Equal("Q & A", split.Panel2ToolStripText);
            }
        }

        [Fact]
        public void MenuButton_raises_OnSelectedMenuItem_for_the_chosen_entry()
        {
            using (var form = new Form())
            using (var menu = new MenuButton { Text = "Actions" })
            {
                form.Controls.Add(menu);
                form.Show();
                var more = new ToolStripMenuItem("More") { Name = "more" };
                more.DropDownItems.Add(new ToolStripMenuItem("Sub") { Name = "sub" });
                // The "-" entry is expected to become a separator, so the indexes are 0 Open, 1
                // separator, 2 Close and 3 More.
                menu.DisplayMenuItems = new List<ToolStripMenuItem> { new ToolStripMenuItem("Open") { Name = "open" }, new ToolStripMenuItem("-"), new ToolStripMenuItem("Close") { Name = "close" }, more };
                var chosen = new List<object>();
                menu.OnSelectedMenuItem += (sender, e) => chosen.Add(sender);
                // Clicking the inner button opens the private context menu built from
                // DisplayMenuItems.
                Find<Button>(menu, "uxMenuButton").PerformClick();
                var strip = (ContextMenuStrip)typeof(MenuButton).GetField("_contextMenuStrip", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(menu);
                Assert.IsType<ToolStripSeparator>(strip.Items[1]);
                strip.Items[2].PerformClick();
                Assert.Single(chosen);
                // A single click on Close raises OnSelectedMenuItem once, with the menu item
                // itself as the sender.
                Assert.Equal("close", ((ToolStripMenuItem)chosen[0]).Name);

                Find<Button>(menu, "uxMenuButton").PerformClick();
                var parent = (ToolStripMenuItem)strip.Items[3];
                parent.PerformClick();
                // Clicking a parent that has a submenu raises nothing; only its Sub entry raises
                // the event.
                Assert.Single(chosen);
                parent.DropDownItems[0].PerformClick();
                Assert.Equal("sub", ((ToolStripMenuItem)chosen[1]).Name);
                strip.Close();
            }
        }
    
        [Fact]
        public void DataGridviewEx_copies_and_exports_its_rows()
        {
            var dir = Path.Combine(Path.GetTempPath(), "grid-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            using (var form = new Form())
            using (var grid = new DataGridviewEx { Dock = DockStyle.Fill })
            {
                form.Controls.Add(grid);
                form.Show();
                grid.Columns.Add("name", "Name");
                grid.Columns.Add("value", "Value");
                // The check box column appears in none of the copied or exported text below, so
                // only the two text columns are written.
                grid.Columns.Add(new DataGridViewCheckBoxColumn { Name = "flag", HeaderText = "Flag" });
                grid.Rows.Add("alpha", "1", true);
                grid.Rows.Add("beta", null, false);
                // beta's Value is null, and its tooltip "tip" is written in its place in the copy
                // and in every export.
                grid.Rows[1].Cells[1].ToolTipText = "tip";
                grid.Rows.Add("hidden", "3", false);
                // The row tagged false is skipped when the last flag of the call is true, as in
                // the copy and the XML, and kept when it is false, as in the CSV and the HTML.
                grid.Rows[2].Tag = false;
                grid.AllowUserToAddRows = false;

                grid.CopyToClipboard(false, true, true);
                // The copy uses tab-separated cells, CRLF line ends and a CRLF after the last row.
                Assert.Equal("Name\tValue\r\nalpha\t1\r\nbeta\ttip\r\n", Clipboard.GetText());

                var csv = Path.Combine(dir, "rows.csv");
                grid.ExportToCSV(csv, false, true, false);
                Assert.Equal("Name;Value\r\nalpha;1\r\nbeta;tip\r\nhidden;3\r\n", File.ReadAllText(csv));
                grid.Rows[0].Cells[0].Value = "crème brûlée";
                grid.ExportToCSV(csv, false, true, false);
                // The file is read as Windows-1252, so the accented text must have been written in
                // that code page to match.
                Assert.StartsWith("Name;Value\r\ncrème brûlée;1\r\n", File.ReadAllText(csv, System.Text.Encoding.GetEncoding(1252)));
                grid.Rows[0].Cells[0].Value = "alpha";

                var xml = Path.Combine(dir, "rows.xml");
                // The XML holds a Title, a Header with one item per column, and one Row of items
                // per kept row.
                grid.ExportToXML(xml, "Stock", false, true, true);
                var doc = System.Xml.Linq.XDocument.Load(xml);
                Assert.Equal("Stock", doc.Root.Element("Title").Value);
                Assert.Equal(new[] { "Name", "Value" }, doc.Root.Element("Header").Elements("item").Select(e => e.Value));
                Assert.Equal(new[] { "alpha|1", "beta|tip" }, doc.Root.Elements("Row").Select(r => string.Join("|", r.Elements("item").Select(e => e.Value))));

                // The stylesheet is deployed beside the running program, here the test host.
                var xsl = Path.Combine(Application.StartupPath, "MCGridview.xsl");
                // deployed is true only when the stylesheet was copied in here, so the finally
                // block removes only what this test added.
                bool deployed = !File.Exists(xsl);
                if (deployed) File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MCGridview.xsl"), xsl);
                var html = Path.Combine(dir, "rows.html");
                try { grid.ExportToHTML(html, "Stock", false, true, false); }
                finally { if (deployed) File.Delete(xsl); }
                var page = File.ReadAllText(html);
                Assert.Contains("<h1>Stock</h1>", page);
                Assert.Contains("<th>Name</th>", page);
                Assert.Contains("<td>hidden</td>", page);
                // The HTML export leaves no intermediate .xml file beside its output.
                Assert.False(File.Exists(html + ".xml"));
            }
            Directory.Delete(dir, true);
        }

        [Fact]
        public void DataGridviewEx_cut_then_paste_brings_the_row_back_with_its_values()
        {
            using (var form = new Form())
            using (var grid = new DataGridviewEx { Dock = DockStyle.Fill, AllowUserToAddRows = false })
            {
                // Cut and Paste exist only because a strip is assigned, and they are looked up
                // below by item name.
                grid.ContextMenuStrip = new ContextMenuStrip();
                grid.Columns.Add("name", "Name");
                grid.Columns.Add("value", "Value");
                grid.Rows.Add("alpha", "1");
                grid.Rows.Add("beta", "2");
                form.Controls.Add(grid);
                form.Show();
                grid.Focus();
                grid.ClearSelection();
                // Only row 0 is selected, so Cut takes alpha alone.
                grid.Rows[0].Selected = true;

                grid.ContextMenuStrip.Items["Cut"].PerformClick();
                grid.ContextMenuStrip.Items["Paste"].PerformClick();
                // After the paste, alpha with its value 1 sits below beta.
                Assert.Equal(new[] { "beta|2", "alpha|1" }, grid.Rows.Cast<DataGridViewRow>().Select(r => r.Cells[0].Value + "|" + r.Cells[1].Value));
            }
        }

        [Fact]
        public void DataGridviewEx_gives_the_form_its_default_buttons_back_after_a_cell_edit()
        {
            using (var form = new Form())
            {
                // The grid handles the default buttons when it sits in a UserControl.
                var host = new UserControl { Dock = DockStyle.Top };
                var grid = new DataGridviewEx { Dock = DockStyle.Fill };
                host.Controls.Add(grid);
                var box = new TextBox { Dock = DockStyle.Bottom };
                Button ok = new Button(), cancel = new Button();
                form.Controls.AddRange(new Control[] { host, box, ok, cancel });
                form.AcceptButton = ok;
                form.CancelButton = cancel;
                grid.Columns.Add("name", "Name");
                grid.Rows.Add("alpha");
                form.Show();

                grid.Focus();
                // While the grid has the focus, the form has no AcceptButton.
                Assert.Null(form.AcceptButton);
                grid.CurrentCell = grid.Rows[0].Cells[0];
                grid.BeginEdit(true);
                grid.EditingControl.Text = "beta";
                // Moving the focus away commits the edit and gives the form back both of its
                // buttons.
                box.Focus();
                Assert.Equal("beta", grid.Rows[0].Cells[0].Value);
                Assert.Same(ok, form.AcceptButton);
                Assert.Same(cancel, form.CancelButton);
            }
        }

        [Fact]
        public void DataGridViewMultiImagesCell_tracks_the_image_under_the_pointer()
        {
            var images = Enumerable.Range(0, 3).Select(i => (Image)new Bitmap(16, 16)).ToList();
            using (var form = new Form { ClientSize = new Size(300, 200), StartPosition = FormStartPosition.Manual, Location = new Point(0, 0) })
            using (var grid = new DataGridView { Dock = DockStyle.Fill, RowHeadersVisible = false, ColumnHeadersVisible = false, AllowUserToAddRows = false })
            {
                form.Controls.Add(grid);
                grid.Columns.Add(new DataGridViewImageColumn { Width = 100 });
                grid.Rows.Add();
                var cell = new DataGridViewMultiImagesCell(images);
                grid.Rows[0].Cells[0] = cell;
                // Three 16-pixel images make one 60×16 strip, so each image gets 20 pixels.
                Assert.Equal(new Size(60, 16), ((Image)cell.Value).Size);
                form.Show();
                // Lets the form paint before the cell's display rectangle is read.
                Application.DoEvents();

                var bounds = grid.GetCellDisplayRectangle(0, 0, false);
                int Pointed(int x)
                {
                    // Moves the real pointer to x inside the cell at mid-height, then forces a
                    // repaint before SelectedImageIndex is read.
                    Cursor.Position = grid.PointToScreen(new Point(bounds.X + x, bounds.Y + bounds.Height / 2));
                    grid.InvalidateCell(cell);
                    grid.Update();
                    Application.DoEvents();
                    return cell.SelectedImageIndex;
                }
                // The strip, 60 of 100 pixels, is centred in the cell: pixels 20 to 80.
                Assert.Equal(-1, Pointed(5));
                // With the strip spanning 20 to 80, offset 25 falls in slot 0 (20–40), offset 45
                // in slot 1 (40–60) and offset 75 in slot 2 (60–80); offsets 5 and 90 lie outside
                // the strip and give -1.
                Assert.Equal(0, Pointed(25));
                Assert.Equal(1, Pointed(45));
                Assert.Equal(2, Pointed(75));
                Assert.Equal(-1, Pointed(90));
            }
        }

        [Fact]
        public void Item_helpers_select_combo_entries_by_their_data()
        {
            using (var combo = new ComboBox())
            {
                combo.Items.AddRange(new object[] { new StringItem("One", "1"), new StringItem("Two", "2") });
                Assert.True(StringItem.SelectComboByItemData(combo, "2"));
                Assert.Equal(1, combo.SelectedIndex);
                // Matching on ItemData is exact: "TWO" finds nothing, and the selection stays at
                // 1.
                Assert.False(StringItem.SelectComboByItemData(combo, "TWO"));
                Assert.Equal(1, combo.SelectedIndex);

                combo.Items.Clear();
                combo.Items.AddRange(new object[] { new IntItem("Ten", 10), new IntItem("Twenty", 20) });
                Assert.True(IntItem.SelectComboByIntItemData(combo, 20));
                Assert.Equal(1, combo.SelectedIndex);

                combo.Items.Clear();
                // The outer text is never matched: lookups use the inner IntItem's number or text,
                // so "A" fails while "inner-a" selects index 0.
                combo.Items.AddRange(new object[] { new StringIntItem("A", new IntItem("inner-a", 1)), new StringIntItem("B", new IntItem("inner-b", 2)) });
                Assert.True(StringIntItem.SelectComboByIntItemData(combo, 2));
                Assert.Equal(1, combo.SelectedIndex);
                Assert.True(StringIntItem.SelectComboByItemData(combo, "inner-a"));
                Assert.Equal(0, combo.SelectedIndex);
                Assert.False(StringIntItem.SelectComboByItemData(combo, "A"));
            }
            var cell = new DataGridViewComboBoxCell();
            cell.Items.AddRange(new StringItem("One", "1"), new StringItem("Two", "2"));
            // The same helper works on a grid combo cell, where selecting sets Value to the item
            // itself.
            Assert.True(StringItem.SelectComboByItemData(cell, "2"));
            Assert.Equal("Two", ((StringItem)cell.Value).Name);
            Assert.False(StringItem.ContaintItemData(cell, "3"));
        }

        [Fact]
        public void ImageCombo_is_owner_drawn_and_draws_its_item_image()
        {
            using (var combo = new ImageCombo { Width = 120 })
            using (var image = new Bitmap(16, 16))
            {
                using (var g = Graphics.FromImage(image)) g.Clear(Color.Red);
                var item = new ImageComboItem { Item = "red", Image = image };
                bool disposed = false;
                item.Disposed += (sender, e) => disposed = true;
                combo.Items.Add(item);
                // The cast reads ComboBox.DrawMode itself, past any member of that name on
                // ImageCombo.
                Assert.Equal(DrawMode.OwnerDrawFixed, ((ComboBox)combo).DrawMode);

                using (var canvas = new Bitmap(120, 16))
                using (var g = Graphics.FromImage(canvas))
                {
                    // Draws item 0 into a 120×16 bitmap through the protected OnDrawItem. The
                    // image lands at the left, so pixel (8,8) is red, while pixel (100,8) is not.
                    Call(combo, "OnDrawItem", new DrawItemEventArgs(g, combo.Font, new Rectangle(0, 0, 120, 16), 0, DrawItemState.None));
                    Assert.Equal(Color.Red.ToArgb(), canvas.GetPixel(8, 8).ToArgb());
                    Assert.NotEqual(Color.Red.ToArgb(), canvas.GetPixel(100, 8).ToArgb());
                    // Drawing must not dispose the item.
                    Assert.False(disposed);
                }
            }
        }

        [Fact]
        public void ToolStripNumberControl_raises_ValueChanged_as_itself()
        {
            using (var number = new ToolStripNumberControl())
            {
                object sender = null;
                number.ValueChanged += (s, e) => sender = s;
                ((NumericUpDown)number.NumericUpDownControl).Value = 5;
                Assert.Same(number, sender);
            }
        }

        [Fact]
        public void ErrorProviderEx_counts_errors_and_flags_the_tab_page()
        {
            using (var form = new Form())
            using (var provider = new ErrorProviderEx())
            {
                var tabs = new TabControlEx();
                var page = new TabPage("General") { Name = "general" };
                var box = new TextBox();
                page.Controls.Add(box);
                tabs.TabPages.Add(page);
                form.Controls.Add(tabs);

                provider.SetError(box, "Required");
                Assert.Equal(1, provider.ErrorsCount);
                // The error text is copied to the tooltip of the tab page that holds the box.
                Assert.Equal("Required", page.ToolTipText);
                Assert.Equal("Required", provider.GetError(box));
                provider.SetError(box, "");
                // Clearing the error with an empty message still raises the count to 2, while the
                // page's tooltip is cleared.
                Assert.Equal(2, provider.ErrorsCount);
                Assert.Equal("", page.ToolTipText);
                provider.Clear();
                // Clear resets the count to 0.
                Assert.Equal(0, provider.ErrorsCount);
            }
        }

        [Fact]
        public void TreeNodeEx_finds_nodes_by_tag_and_name_and_expands_one()
        {
            using (var tree = new TreeView())
            {
                var root = new TreeNodeEx("Root", "r", "", "") { Name = "root" };
                var child = new TreeNodeEx("Child", "c", "", "") { Name = "child" };
                var leaf = new TreeNodeEx("Leaf", "l", "", "") { Name = "leaf" };
                child.Nodes.Add(leaf);
                root.Nodes.Add(child);
                tree.Nodes.Add(root);

                // FindNode matches the second constructor argument, finding "l" two levels down;
                // an unknown value gives null.
                Assert.Same(leaf, TreeNodeEx.FindNode(tree.Nodes, "l"));
                Assert.Null(TreeNodeEx.FindNode(tree.Nodes, "x"));
                Assert.Same(child, TreeNodeEx.FindNodeByName(tree.Nodes, "child"));
                // A null collection gives null instead of throwing.
                Assert.Null(TreeNodeEx.FindNodeByName(null, "child"));
                TreeNodeEx.ExpandNodeByName(tree, "child");
                Assert.True(child.IsExpanded);
                // Only the named node is expanded; its parent stays collapsed.
                Assert.False(root.IsExpanded);
            }
        }

        [Fact]
        public void ListviewEx_quick_search_selects_matching_rows_forward_and_back()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            using (var list = new ListviewEx { Dock = DockStyle.Fill, View = View.Details })
            {
                form.Controls.Add(list);
                list.Columns.Add("name", "Name", 150);
                list.Columns.Add("city", "City", 150);
                // A zero-width column is left out of the search's column list.
                list.Columns.Add("hidden", "Hidden", 0);
                foreach (var row in new[] { "Anna|Paris", "Bob|Lyon", "Carla|paris", "Dan|Nice", "Eve|Parisot" })
                    list.Items.Add(new ListViewItem(row.Split('|')));
                form.Show();

                // Ctrl+F through the protected OnKeyDown shows the search bar, a private child
                // control found by its type name.
                Call(list, "OnKeyDown", new KeyEventArgs(Keys.Control | Keys.F));
                var bar = list.Controls.Cast<Control>().Single(c => c.GetType().Name == "PanelQuickSearch");
                Assert.True(bar.Visible);
                var columns = Find<ComboBox>(bar, "uxColumnsComboBox");
                // The entries are StringItems whose ItemData is the column header text.
                Assert.Equal(new[] { "Name", "City" }, columns.Items.Cast<StringItem>().Select(i => i.ItemData));

                string Search(string text, string direction)
                {
                    var directions = bar.GetType().GetNestedType("SearchDirection");
                    // Calls the bar's private OnSearchChanged with the text, the column name
                    // "city" and a SearchDirection value parsed by name, since the test cannot
                    // name that type.
                    Call(bar, "OnSearchChanged", text, "city", Enum.Parse(directions, direction));
                    // Returns the text of the single selected item, or null when none or several
                    // are selected.
                    return list.SelectedItems.Count == 1 ? list.SelectedItems[0].Text : null;
                }
                Assert.Equal("Anna", Search("PARIS", "None"));
                Assert.Equal("Anna", Search("paris", "None"));
                // Matching ignores case, and "Parisot" matches too: from Anna, Next gives Carla,
                // then Eve, and Previous goes back to Carla.
                Assert.Equal("Carla", Search("paris", "Next"));
                Assert.Equal("Eve", Search("paris", "Next"));
                Assert.Equal("Carla", Search("paris", "Previous"));
                Assert.Equal("Dan", Search("nice", "Next"));
                // Next does not wrap around: Bob, the Lyon row, lies before Dan, so the selection
                // stays on Dan.
                Assert.Equal("Dan", Search("lyon", "Next"));
            }
        }

        [DllImport("libX11")] static extern IntPtr XOpenDisplay(IntPtr name);
        [DllImport("libX11")] static extern int XCloseDisplay(IntPtr display);
        [DllImport("libX11")] static extern int XSetInputFocus(IntPtr display, IntPtr window, int revertTo, IntPtr time);
        [DllImport("libX11")] static extern int XKeysymToKeycode(IntPtr display, IntPtr keysym);
        /// <summary>
        /// XTest injects key events at the X server, so the focused window receives them as real
        /// keyboard input.
        /// </summary>
        [DllImport("libXtst.so.6")] static extern int XTestFakeKeyEvent(IntPtr display, int keycode, bool press, IntPtr delay);

        /// <summary>
        /// Gives the form the X keyboard focus, as a window manager would, then presses the keys (X keysyms)
        /// together through the X server, as xdotool does.
        /// </summary>
        static void PressKeys(Form form, params int[] keysyms)
        {
            var display = XOpenDisplay(IntPtr.Zero);
            XSetInputFocus(display, form.Handle, 1, IntPtr.Zero);
            // All the keys go down in order and come up in reverse order, so Control is held while
            // f is pressed.
            foreach (var key in keysyms) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)key), true, IntPtr.Zero);
            foreach (var key in Enumerable.Reverse(keysyms)) XTestFakeKeyEvent(display, XKeysymToKeycode(display, (IntPtr)key), false, IntPtr.Zero);
            XCloseDisplay(display);
            // Pumps events for about 200 ms, so the form has handled the keys before the caller
            // checks anything.
            for (int i = 0; i < 10; i++) { System.Threading.Thread.Sleep(20); Application.DoEvents(); }
        }

        /// <summary>
        /// Whether the screen shows more than white where the control lies, i.e. the control itself and
        /// not a white window over it.
        /// </summary>
        static bool ShownOnScreen(Control control)
        {
            // Repaints the control now, so the screen shows its current state before the capture.
            control.Refresh();
            using (var bitmap = new Bitmap(control.Width, control.Height))
            {
                // Captures the control's screen area. Any pixel that is not pure white means the
                // control itself is showing, not a white window covering it.
                using (var g = Graphics.FromImage(bitmap)) g.CopyFromScreen(control.PointToScreen(Point.Empty), Point.Empty, control.Size);
                for (int x = 0; x < bitmap.Width; x++)
                    for (int y = 0; y < bitmap.Height; y++)
                        if (bitmap.GetPixel(x, y).ToArgb() != Color.White.ToArgb()) return true;
            }
            return false;
        }

        [Fact]
        public void ListviewEx_quick_search_opens_on_top_with_the_focus_on_every_Ctrl_F()
        {
            using (var form = new Form { ClientSize = new Size(400, 300) })
            using (var list = new ListviewEx { Dock = DockStyle.Fill, View = View.Details })
            {
                form.Controls.Add(list);
                list.Columns.Add("name", "Name", 150);
                list.Items.Add("Anna");
                form.Show();
                list.Focus();
                const int ControlKey = 0xffe3, EscapeKey = 0xff1b;
                // Two rounds are run, so a Ctrl+F after Escape must again open the bar on top with
                // the focus in its box.
                foreach (var typed in new[] { "an", "b" })
                {
                    PressKeys(form, ControlKey, 'f');
                    var bar = list.Controls.Cast<Control>().Single(c => c.GetType().Name == "PanelQuickSearch");
                    var box = Find<TextBox>(bar, "uxToFindTextBox");
                    foreach (char key in typed) PressKeys(form, key);
                    // The typed keys reaching the box show that it had the keyboard focus.
                    Assert.Equal(typed, box.Text);
                    // The search box, not the list's white item window, is on the screen.
                    Assert.True(ShownOnScreen(box));
                    PressKeys(form, EscapeKey);
                    // Escape hides the bar again, ready for the next round.
                    Assert.False(bar.Visible);
                }
            }
        }
    }
}
