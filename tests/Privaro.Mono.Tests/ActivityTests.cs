/*
 * Drives 004's ActivityForm under Mono, calling its private RefreshActivity and reading its list
 * view, label and status strip back as text. The first test feeds one fixed sequence of events
 * into the form's own log. It then feeds the same events into an ActivityLog published over .NET
 * remoting on TCP port 8737, and checks that both show the same rows and status. The second test
 * starts MCActivity.exe under mono as separate processes. It checks that ShowPrevInstanceIfExists
 * finds a running instance by window title and that a second start exits.
 */
using System;
using System.Collections;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Remoting;
using System.Runtime.Remoting.Channels;
using System.Runtime.Remoting.Channels.Tcp;
using System.Threading;
using System.Windows.Forms;
using MCActivity;
using Xunit;

namespace Privaro.Mono.Tests
{
    /// <summary>
    /// 004's activity window under Mono and Xvfb (DISPLAY from tools/test.sh).
    /// </summary>
    public class ActivityTests
    {
        const string Title = "MediaContact Client - Activity";

        /// <summary>
        /// RefreshActivity is private; calling it directly makes each assertion see the log exactly
        /// as it stands at that moment.
        /// </summary>
        static void Refresh(ActivityForm form) =>
            typeof(ActivityForm).GetMethod("RefreshActivity", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, null);

        /// <summary>
        /// Each row becomes the texts of its sub-items, so rows[i][4] is the End column of Task,
        /// Process, Step, Begin and End.
        /// </summary>
        static string[][] Rows(ActivityForm form) =>
            form.Controls.OfType<ListView>().Single().Items.Cast<ListViewItem>().Select(i => i.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray()).ToArray();

        static string TaskListTitle(ActivityForm form) => form.Controls.OfType<Label>().Single().Text;

        static string[] Status(ActivityForm form) => form.Controls.OfType<StatusStrip>().Single().Items.Cast<ToolStripItem>().Select(i => i.Text).ToArray();

        /// <summary>
        /// Two tasks begin and only Upload ends, so Upload gets an end time and Sync does not.
        /// Ending "unknown", a task that never began, must change nothing, as AssertShowsTheFedLog
        /// checks.
        /// </summary>
        static void Feed(ActivityLog log)
        {
            log.State = ActivityState.Connected;
            log.Rate = "12 KB/s";
            log.Command = "Upload report.pdf";
            log.BeginTask("Upload", "ftp", "sending");
            log.BeginTask("Sync", "sync", "listing");
            log.EndTask("Upload");
            log.EndTask("unknown");
        }

        static void AssertShowsTheFedLog(ActivityForm form)
        {
            Refresh(form);
            Assert.Equal("Task list - connected", TaskListTitle(form));
            var rows = Rows(form);
            Assert.Equal(new[] { "Upload", "ftp", "sending" }, rows[0].Take(3));
            // Column 4 is End: it is filled for the ended Upload and empty for the running Sync.
            Assert.NotEqual("", rows[0][4]);
            Assert.Equal(new[] { "Sync", "sync", "listing" }, rows[1].Take(3));
            Assert.Equal("", rows[1][4]);
            var status = Status(form);
            Assert.Equal("Connected", status[0]);
            // Only the prefix is checked because the elapsed time varies; "00:00:0" bounds it to
            // under ten seconds since Connected was set.
            Assert.StartsWith("Connected for 00:00:0", status[1]);
            Assert.Equal(new[] { "Rate: 12 KB/s", "Command: Upload report.pdf" }, status.Skip(2));
        }

        [Fact]
        public void The_window_shows_a_local_log_then_the_clients_log_through_remoting()
        {
            using (var form = new ActivityForm(new string[0]))
            {
                Assert.Equal(Title, form.Text);
                Assert.Equal("Task list - without log", TaskListTitle(form));
                Assert.Equal("Disconnected", Status(form)[0]);
                Assert.Equal(new[] { "Task", "Process", "Step", "Begin", "End" }, form.Controls.OfType<ListView>().Single().Columns.Cast<ColumnHeader>().Select(c => c.Text));
                // The private field log holds the form's local log, used when no -L: argument is
                // given, so the display is checked here without remoting.
                Feed((ActivityLog)typeof(ActivityForm).GetField("log", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form));
                AssertShowsTheFedLog(form);
            }

            // The client's side: a log published on loopback at the URL MCActivity.exe.config names;
            // the window then loads that configuration as Program does for -L:.
            var published = new ActivityLog();
            // The channel is registered before Configure, so this one domain serves the log that
            // the form then reaches as a client; the finally block unregisters it again.
            var channel = new TcpChannel(new Hashtable { ["port"] = 8737, ["name"] = "client" }, null, null);
            ChannelServices.RegisterChannel(channel, false);
            try
            {
                RemotingServices.Marshal(published, "ActivityLog");
                // Loads the deployed configuration file with ensureSecurity set to false.
                RemotingConfiguration.Configure(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MCActivity.exe.config"), false);
                using (var form = new ActivityForm(new[] { "-L:client" }))
                {
                    // Before any state is set, the published log shows as "without log", just as
                    // the local log does before it is fed.
                    Assert.Equal("Task list - without log", TaskListTitle(form));
                    published.State = ActivityState.Connecting;
                    Refresh(form);
                    Assert.Equal("Connecting...", Status(form)[0]);
                    Feed(published);
                    AssertShowsTheFedLog(form);
                    published.State = ActivityState.Disconnecting;
                    Refresh(form);
                    // In Disconnecting the second status field is empty and the title goes back to
                    // "without log".
                    Assert.Equal(new[] { "Disconnecting...", "" }, Status(form).Take(2));
                    Assert.Equal("Task list - without log", TaskListTitle(form));
                }
            }
            finally
            {
                // Disconnects, then unregisters, so that a later run in the same process can bind
                // port 8737 again.
                RemotingServices.Disconnect(published);
                ChannelServices.UnregisterChannel(channel);
            }
        }

        /// <summary>
        /// Polls up to 150 times at 100 ms intervals, about 15 seconds in all, then checks once
        /// more so that the result reflects the last state.
        /// </summary>
        static bool Eventually(Func<bool> condition)
        {
            for (int i = 0; i < 150 && !condition(); i++) Thread.Sleep(100);
            return condition();
        }

        [Fact]
        public void ShowPrevInstanceIfExists_finds_another_running_instance()
        {
            // No process is started yet, so no window with this title may be found.
            Assert.False(ActivityForm.ShowPrevInstanceIfExists(Title, false));
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MCActivity.exe");
            // UseShellExecute false runs mono directly, and the quotes keep a path containing
            // spaces as a single argument.
            using (var other = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
            {
                try
                {
                    Assert.True(Eventually(() => ActivityForm.ShowPrevInstanceIfExists(Title, true)));
                    Assert.False(ActivityForm.ShowPrevInstanceIfExists("Another title", false));

                    // A second plain start exits at once while the first one runs.
                    using (var second = Process.Start(new ProcessStartInfo("mono", "\"" + exe + "\"") { UseShellExecute = false }))
                    {
                        // The second process must exit on its own within 30 seconds; a hang fails
                        // the test instead of blocking it.
                        Assert.True(second.WaitForExit(30000));
                    }
                }
                finally
                {
                    // Kill and wait in finally, so the first instance never outlives a failed
                    // assertion.
                    other.Kill();
                    other.WaitForExit();
                }
            }
            // The killed instance's window disappears asynchronously, so the test polls until it
            // is no longer found.
            Assert.True(Eventually(() => !ActivityForm.ShowPrevInstanceIfExists(Title, false)));
        }
    }
}
