/*
 * Shows the client's activity in a window that polls an ActivityLog once a second and redraws the
 * status line and task list from it. The constructor builds the controls, takes the log, draws
 * once and starts the timer, and each tick calls RefreshActivity. RefreshActivity reads every
 * value from the log inside one try, so a read that throws leaves the defaults and the window
 * shows as disconnected. The static ShowPrevInstanceIfExists looks for an open window by exact
 * title, through user32 on Windows and through a walk of the X11 window tree on Unix, and can
 * bring that window forward.
 */
using System;
using System.Drawing;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using MCActivity.Resources;

namespace MCActivity
{
    /// <summary>
    /// The client's activity window: the task list under its title, and a status line with the
    /// connection state, its duration, the rate and the running command, refreshed every second
    /// from an ActivityLog.
    /// </summary>
    public class ActivityForm : Form
    {
        /// <summary>
        /// Only read by this form, on each refresh: state, tasks, command, rate and connection
        /// start.
        /// </summary>
        private readonly ActivityLog log;
        private readonly Label lblTaskListTitle = new Label { Dock = DockStyle.Top, Height = 24, TextAlign = ContentAlignment.MiddleLeft };
        private readonly ListView lvTasks = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true };
        private readonly StatusStrip statusStrip = new StatusStrip();
        private readonly ToolStripStatusLabel lblState = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel lblDuration = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel lblRate = new ToolStripStatusLabel();
        private readonly ToolStripStatusLabel lblCommand = new ToolStripStatusLabel { Spring = true, TextAlign = ContentAlignment.MiddleLeft };
        /// <summary>
        /// A Windows Forms timer, so its Tick runs on the UI thread and RefreshActivity can set the
        /// controls directly.
        /// </summary>
        private readonly Timer timer = new Timer { Interval = 1000 };

        public ActivityForm(string[] args)
        {
            Text = Strings.ApplicationClientTitle;
            ClientSize = new Size(720, 360);
            lvTasks.Columns.Add(Strings.colTask, 180);
            lvTasks.Columns.Add(Strings.colProcess, 140);
            lvTasks.Columns.Add(Strings.colStep, 160);
            lvTasks.Columns.Add(Strings.colBegin, 100);
            lvTasks.Columns.Add(Strings.colEnd, 100);
            statusStrip.Items.AddRange(new ToolStripItem[] { lblState, lblDuration, lblRate, lblCommand });
            // Docking is applied in reverse order of addition: the status strip and the title,
            // added last, take the bottom and top edges first, and the list view, added first,
            // fills the space left between them.
            Controls.Add(lvTasks);
            Controls.Add(lblTaskListTitle);
            Controls.Add(statusStrip);

            // With -L: the remoting configuration that Program loaded makes this the client's log.
            log = new ActivityLog();
            // Draws once before the first tick, so the window does not stay empty for its first
            // second.
            RefreshActivity();
            timer.Tick += (sender, e) => RefreshActivity();
            timer.Start();
        }

        private void RefreshActivity()
        {
            // Defaults kept when the log throws: no tasks, empty texts, and a start of now, which
            // gives a zero duration.
            ActivityState state = ActivityState.Disconnected;
            ActivityTask[] tasks = new ActivityTask[0];
            string command = "", rate = "";
            DateTime connectedSince = DateTime.Now;
            try
            {
                state = log.State;
                tasks = log.GetTasks();
                command = log.Command;
                rate = log.Rate;
                connectedSince = log.ConnectedSince;
            }
            catch (Exception)
            {
                // The client's log cannot be reached: shown as disconnected.
                state = ActivityState.Disconnected;
            }

            bool connected = state == ActivityState.Connected;
            lblTaskListTitle.Text = Strings.TaskListTitle + " - " + (connected ? Strings.TaskListTitleconnectedState : Strings.TaskListTitleDisconnectedState);
            // Any state other than the three named ones falls through to the disconnected text.
            lblState.Text = state == ActivityState.Connecting ? Strings.connectingState
                : connected ? Strings.connectedState
                : state == ActivityState.Disconnecting ? Strings.disconnectingState
                : Strings.disconnectedState;
            // The TimeSpan is rebuilt from whole days, hours, minutes and seconds to drop the
            // fraction before formatting, e.g. 01:02:03.789 becomes 01:02:03.
            TimeSpan duration = DateTime.Now - connectedSince;
            lblDuration.Text = connected ? string.Format(Strings.durationState, new TimeSpan(duration.Days, duration.Hours, duration.Minutes, duration.Seconds)) : "";
            // An empty rate or command leaves its label blank instead of showing the format with
            // nothing in it.
            lblRate.Text = string.IsNullOrEmpty(rate) ? "" : string.Format(Strings.rateState, rate);
            lblCommand.Text = string.IsNullOrEmpty(command) ? "" : string.Format(Strings.commandDuring, command);

            // The list is rebuilt from scratch every second, so any selection the user made is
            // dropped; BeginUpdate holds painting until EndUpdate, so the clear and refill show as
            // one change.
            lvTasks.BeginUpdate();
            lvTasks.Items.Clear();
            foreach (ActivityTask task in tasks)
            {
                // Times use the culture's long time pattern "T"; a task with no End yet leaves the
                // last column empty.
                lvTasks.Items.Add(new ListViewItem(new[] { task.Task, task.Process, task.Step, task.Begin.ToString("T"), task.End.HasValue ? task.End.Value.ToString("T") : "" }));
            }
            lvTasks.EndUpdate();
        }

        /// <summary>
        /// The timer is not one of the form's controls, so it is disposed here; this also stops
        /// further ticks.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                timer.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// True when a window with this title is already open (another instance runs); with show,
        /// that window is brought forward.
        /// </summary>
        public static bool ShowPrevInstanceIfExists(string title, bool show)
        {
            // The user32 calls below are Windows-only, so on Unix the search goes through libX11.
            if (Environment.OSVersion.Platform == PlatformID.Unix)
            {
                return X11.ShowWindowIfExists(title, show);
            }
            // With no class name, FindWindow matches a top-level window whose title equals title;
            // zero means none.
            IntPtr window = FindWindow(null, title);
            if (window == IntPtr.Zero)
            {
                return false;
            }
            if (show)
            {
                // Restores a minimised window before it is made the foreground window.
                ShowWindow(window, SW_RESTORE);
                SetForegroundWindow(window);
            }
            return true;
        }

        private const int SW_RESTORE = 9;

        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        private static extern IntPtr FindWindow(string className, string windowName);

        [DllImport("user32.dll")]
        private static extern bool ShowWindow(IntPtr window, int command);

        [DllImport("user32.dll")]
        private static extern bool SetForegroundWindow(IntPtr window);

        /// <summary>
        /// Under Mono the windows are X11 windows: they are found by their name.
        /// </summary>
        private static class X11
        {
            [DllImport("libX11")]
            private static extern IntPtr XOpenDisplay(IntPtr name);

            [DllImport("libX11")]
            private static extern int XCloseDisplay(IntPtr display);

            [DllImport("libX11")]
            private static extern IntPtr XDefaultRootWindow(IntPtr display);

            [DllImport("libX11")]
            private static extern int XQueryTree(IntPtr display, IntPtr window, out IntPtr root, out IntPtr parent, out IntPtr children, out int count);

            [DllImport("libX11")]
            private static extern int XFetchName(IntPtr display, IntPtr window, out IntPtr name);

            [DllImport("libX11")]
            private static extern int XRaiseWindow(IntPtr display, IntPtr window);

            [DllImport("libX11")]
            private static extern int XFree(IntPtr data);

            /// <summary>
            /// Opens its own connection to the default display and closes it in finally on every
            /// way out, including an exception from Find; no display means no window is reported.
            /// </summary>
            public static bool ShowWindowIfExists(string title, bool show)
            {
                IntPtr display = XOpenDisplay(IntPtr.Zero);
                if (display == IntPtr.Zero)
                {
                    return false;
                }
                try
                {
                    IntPtr window = Find(display, XDefaultRootWindow(display), title);
                    if (window != IntPtr.Zero && show)
                    {
                        // XRaiseWindow only restacks the window; unlike the Windows path, it
                        // neither restores an iconified window nor gives it focus.
                        XRaiseWindow(display, window);
                    }
                    return window != IntPtr.Zero;
                }
                finally
                {
                    XCloseDisplay(display);
                }
            }

            /// <summary>
            /// Depth-first, pre-order walk: a window's own name is tested before its children, and
            /// the first match in child order wins; zero means nothing in this subtree matches.
            /// </summary>
            private static IntPtr Find(IntPtr display, IntPtr window, string title)
            {
                if (XFetchName(display, window, out IntPtr name) != 0 && name != IntPtr.Zero)
                {
                    // Copied into a managed string before XFree releases the buffer that Xlib
                    // allocated.
                    string windowName = Marshal.PtrToStringAnsi(name);
                    XFree(name);
                    if (windowName == title)
                    {
                        return window;
                    }
                }
                // XQueryTree returns zero on failure, and then no child array was allocated, so
                // there is nothing to free.
                if (XQueryTree(display, window, out _, out _, out IntPtr children, out int count) == 0)
                {
                    return IntPtr.Zero;
                }
                try
                {
                    for (int i = 0; i < count; i++)
                    {
                        // Child i sits i pointer widths into the array, e.g. the third child at 2
                        // * 8 = 16 bytes in a 64-bit process.
                        IntPtr found = Find(display, Marshal.ReadIntPtr(children, i * IntPtr.Size), title);
                        if (found != IntPtr.Zero)
                        {
                            return found;
                        }
                    }
                    return IntPtr.Zero;
                }
                finally
                {
                    // Freed in finally, so an early return on a match still releases the array; a
                    // window without children can give a null array.
                    if (children != IntPtr.Zero)
                    {
                        XFree(children);
                    }
                }
            }
        }
    }
}
