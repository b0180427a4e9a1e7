/*
 * Runs the kiosk program (008) inside the test process. Each Main call invokes the assembly's
 * entry point on a new STA thread, and the running form is found through Program's private static
 * mainForm field. The constructor points RootSystemFolder at a fresh temp folder, so the profile
 * ini, the Tmp status file and the start marker all live there; Dispose removes them together with
 * kiosk.xml. Each test writes kiosk.xml and the profile, starts the kiosk, drives its buttons and
 * quit dialog on the form's thread through Invoke, and checks the status lines or registry values
 * the kiosk writes.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using MccKiosk.exe;
using Microsoft.Win32;
using Xunit;

namespace Privaro.Mono.Tests
{
    /// <summary>
    /// 008 through Program.Main and frmKiosk in this process (named events work within one Mono
    /// process), with the registry in the private stores and kiosk.xml beside the running program.
    /// </summary>
    public class KioskTests : IDisposable
    {
        /// <summary>
        /// The constructor writes RootSystemFolder under this key in LocalMachine, and every other
        /// path in the tests hangs off that folder.
        /// </summary>
        const string ClientKey = @"SOFTWARE\Privaro\MediaContact Client\Current Version";
        readonly string root = Path.Combine(Path.GetTempPath(), "kiosk-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// The path sits beside Application.ExecutablePath, which in this process names the test
        /// host, so kiosk.xml lands beside the running program.
        /// </summary>
        readonly string xml = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "kiosk.xml");
        readonly Assembly kiosk = typeof(frmKiosk).Assembly;

        public KioskTests()
        {
            // Only Config is created here, not Tmp, so a start that is refused leaves no status
            // file behind, as the AssociationId test checks.
            Directory.CreateDirectory(Path.Combine(root, "MCC", "MediaContact", "Config"));
            using (var key = Registry.LocalMachine.CreateSubKey(ClientKey))
            {
                key.SetValue("RootSystemFolder", root);
            }
        }

        public void Dispose()
        {
            // kiosk.xml is one shared path for all the tests, so each test removes it; File.Delete
            // does nothing when the file is already gone.
            File.Delete(xml);
            Directory.Delete(root, true);
            // The event thread's named events go with their handles.
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        /// <summary>
        /// Writes the ini file holding the AssociationId; an empty id gives the refusal tested
        /// below.
        /// </summary>
        void Profile(string associationId) =>
            File.WriteAllText(Path.Combine(root, "MCC", "MediaContact", "Config", "mcclientprofile.ini"), "[ClientInfos]\r\nAssociationId=" + associationId + "\r\n");

        /// <summary>
        /// Drops the first 20 characters of each status line, leaving the event name, for example
        /// START or SCHEDULED_STOP.
        /// </summary>
        string[] Status() => File.ReadAllLines(Path.Combine(root, "MCC", "MediaContact", "Tmp", "MccKioskStatus.txt")).Select(l => l.Substring(20)).ToArray();

        Thread Main(params string[] args)
        {
            // WinForms needs an STA thread. The thread ends when the kiosk's Main returns, so Join
            // is how the tests wait for a launch to finish.
            var thread = new Thread(() => kiosk.EntryPoint.Invoke(null, new object[] { args }));
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            return thread;
        }

        /// <summary>
        /// Reads Program's private static mainForm, which is null until Main has created the form;
        /// it may also still hold a form from an earlier test.
        /// </summary>
        frmKiosk MainForm() => (frmKiosk)kiosk.GetType("MccKiosk.exe.Program").GetField("mainForm", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null);

        /// <summary>
        /// Makes up to 300 tries 50 ms apart, about 15 seconds, then throws, so a window that never
        /// appears fails the test instead of hanging it.
        /// </summary>
        static T Eventually<T>(Func<T> value) where T : class
        {
            for (int i = 0; i < 300; i++)
            {
                var found = value();
                if (found != null) return found;
                Thread.Sleep(50);
            }
            throw new TimeoutException();
        }

        /// <summary>
        /// OpenForms is read on the kiosk's UI thread through Invoke, because the kiosk runs on a
        /// different thread from the test.
        /// </summary>
        static Form[] Open<T>(frmKiosk form) where T : Form => (Form[])form.Invoke(new Func<Form[]>(() => Application.OpenForms.OfType<T>().Cast<Form>().ToArray()));

        static string NotifyText(Form notify) => notify.Controls.Find("lblNotify", true).Single().Text;

        /// <summary>
        /// Opens the quit dialog from the kiosk's Quit button and answers it.
        /// </summary>
        static void Quit(frmKiosk form, Action<Form> answer)
        {
            // BeginInvoke does not wait for the click handler to return, so the test thread is
            // free to poll for frmQuit while the dialog is open.
            form.BeginInvoke(new MethodInvoker(() => form.Controls.OfType<Button>().Single(b => b.Text == "Quit").PerformClick()));
            var quit = Eventually(() => Open<frmQuit>(form).FirstOrDefault());
            form.Invoke(new MethodInvoker(() => answer(quit)));
        }

        /// <summary>
        /// The application buttons are the children of the form's only FlowLayoutPanel.
        /// </summary>
        string[] Buttons(frmKiosk form) =>
            (string[])form.Invoke(new Func<string[]>(() => form.Controls.OfType<FlowLayoutPanel>().Single().Controls.Cast<Control>().Select(c => c.Text).ToArray()));

        void Click(frmKiosk form, string text) =>
            form.Invoke(new MethodInvoker(() => form.Controls.OfType<FlowLayoutPanel>().Single().Controls.OfType<Button>().Single(b => b.Text == text).PerformClick()));

        [Fact]
        public void The_kiosk_offers_its_applications_refuses_a_wrong_password_updates_and_stops_on_events()
        {
            Profile("42");
            var marker = Path.Combine(root, "started.txt");
            // Recorder runs /bin/sh, which writes $0, the shell's name, into the marker file.
            // Broken names a program that does not exist. The package entry adds no button here,
            // as the next assertion expects.
            File.WriteAllText(xml, $"<kiosk password=\"1234\" timeout=\"30\"><application name=\"Recorder\" path=\"/bin/sh\" arguments=\"-c 'echo $0 > {marker}'\" /><application name=\"Broken\" path=\"/no/such/program\" /><application package=\"Some.Store.App_abc\" /></kiosk>");
            var main = Main();
            // Waits until the form exists, has a handle and is visible, because Invoke needs a
            // handle.
            var form = Eventually(() => MainForm() is frmKiosk f && f.IsHandleCreated && f.Visible ? f : null);

            Assert.Equal(new[] { "Recorder", "Broken" }, Buttons(form));
            Click(form, "Recorder");
            // The marker file appears only after the shell has run, so its content is polled for.
            Assert.Contains("sh", Eventually(() => File.Exists(marker) ? File.ReadAllText(marker) : null));
            Click(form, "Broken");
            // A program that fails to start leaves the kiosk running and opens an frmNotify, which
            // is found by its type name.
            Assert.Contains("Broken could not be started", NotifyText(Eventually(() => Open<Form>(form).FirstOrDefault(f => f.GetType().Name == "frmNotify"))));

            // "0000" does not match the password 1234 in kiosk.xml, so the kiosk shows "Wrong
            // password." and stays open.
            Quit(form, quit => { quit.Controls.Find("txtPassword", true).Single().Text = "0000"; ((Button)quit.Controls.Find("btnOk", true).Single()).PerformClick(); });
            Eventually(() => Open<Form>(form).FirstOrDefault(f => f.GetType().Name == "frmNotify" && NotifyText(f) == "Wrong password."));
            // The Info button shows a notify that holds the machine name, again without closing
            // the kiosk, as the IsDisposed check confirms.
            Quit(form, quit => ((Button)quit.Controls.Find("btnInfo", true).Single()).PerformClick());
            Eventually(() => Open<Form>(form).FirstOrDefault(f => f.GetType().Name == "frmNotify" && NotifyText(f).Contains(Environment.MachineName)));
            Assert.False(form.IsDisposed);

            // A second launch asks the running kiosk to update: it reads kiosk.xml again.
            File.WriteAllText(xml, "<kiosk password=\"1234\"><application name=\"Other\" path=\"/bin/true\" /></kiosk>");
            // The second launch's thread must end within 30 seconds while the first kiosk keeps
            // running.
            Assert.True(Main().Join(30000));
            // Polled, because the running kiosk rebuilds its buttons from the new kiosk.xml
            // asynchronously.
            Eventually(() => Buttons(form).SequenceEqual(new[] { "Other" }) ? "updated" : null);

            // -stop signals the running kiosk, which closes as a scheduled stop.
            Assert.True(Main("-stop").Join(30000));
            // main is the first kiosk's thread, and its Main returns only after the stop has
            // closed the form.
            Assert.True(main.Join(30000));
            Assert.True(form.ScheduledStop);
            // START comes from the plain launch and SCHEDULED_STOP from -stop; the update launch
            // adds no line.
            Assert.Equal(new[] { "START", "SCHEDULED_STOP" }, Status());
        }

        [Fact]
        public void The_right_password_ends_the_kiosk_and_no_running_kiosk_reports_a_scheduled_stop()
        {
            Profile("42");
            File.WriteAllText(xml, "<kiosk password=\"1234\" timeout=\"30\"><application name=\"True\" path=\"/bin/true\" /></kiosk>");
            // With -scheduledstart the kiosk logs SCHEDULED_START instead of START, as the final
            // check shows.
            var main = Main("-scheduledstart");
            // Because mainForm is static and may still hold an earlier test's form, IsDisposed and
            // the single button make sure this is the new form after it has read kiosk.xml.
            var form = Eventually(() => MainForm() is frmKiosk f && f.IsHandleCreated && f.Visible && !f.IsDisposed && Buttons(f).Length == 1 ? f : null);
            Quit(form, quit => { quit.Controls.Find("txtPassword", true).Single().Text = "1234"; ((Button)quit.Controls.Find("btnOk", true).Single()).PerformClick(); });
            Assert.True(main.Join(30000));
            // Quitting with the right password is not counted as a scheduled stop.
            Assert.False(form.ScheduledStop);

            // The ended kiosk's named events go with their handles; then no kiosk listens.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            // With no kiosk running, -stop still returns and still logs SCHEDULED_STOP.
            Assert.True(Main("-stop").Join(30000));
            // One line per launch: SCHEDULED_START from the start, STOP from the password quit,
            // and SCHEDULED_STOP from -stop with no kiosk listening.
            Assert.Equal(new[] { "SCHEDULED_START", "STOP", "SCHEDULED_STOP" }, Status());
        }

        [Fact]
        public void Without_an_AssociationId_the_kiosk_refuses_to_start()
        {
            Profile("");
            File.WriteAllText(xml, "<kiosk password=\"1234\"><application name=\"True\" path=\"/bin/true\" /></kiosk>");
            string message = null;
            // The refusal shows a message box and blocks Main. A WinForms timer on the same thread
            // finds Mono's MessageBoxForm, reads its private msgbox_text field and closes it,
            // which lets Main return.
            var thread = new Thread(() =>
            {
                // A WinForms timer ticks on the thread that created it, so it keeps firing inside
                // the message box's modal loop.
                var timer = new System.Windows.Forms.Timer { Interval = 200 };
                timer.Tick += (sender, e) =>
                {
                    var box = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f.GetType().Name == "MessageBoxForm");
                    if (box == null) return;
                    timer.Stop();
                    message = (string)box.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(box);
                    box.Close();
                };
                timer.Start();
                kiosk.EntryPoint.Invoke(null, new object[] { new string[0] });
                timer.Dispose();
            });
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();
            Assert.True(thread.Join(60000));
            Assert.Contains("no AssociationId", message);
            // Proves that the refused start wrote no status line.
            Assert.False(File.Exists(Path.Combine(root, "MCC", "MediaContact", "Tmp", "MccKioskStatus.txt")));
        }

        [Fact]
        public void Lock_and_unlock_write_the_policy_values()
        {
            // Each entry is "key|value name"; after Split, v[0] is the full key path and v[1] the
            // value name that Registry.GetValue reads.
            var values = new[]
            {
                @"HKEY_LOCAL_MACHINE\Software\Microsoft\Windows\CurrentVersion\Policies\System|HideFastUserSwitching",
                @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\Explorer|NoLogoff",
                @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\Policies\System|DisableTaskMgr",
                @"HKEY_CURRENT_USER\Software\Microsoft\Windows\CurrentVersion\ImmersiveShell\EdgeUI|DisableTRcorner",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Policies\Microsoft\Windows\System|DontDisplayNetworkSelectionUI",
                @"HKEY_LOCAL_MACHINE\SOFTWARE\Microsoft\Windows\CurrentVersion\policies\Explorer|NoClose",
            }.Select(v => v.Split('|')).ToArray();
            // -lock must set every listed value to 1, and -unlock must set each one back to 0.
            Assert.True(Main("-lock").Join(30000));
            Assert.All(values, v => Assert.Equal(1, Registry.GetValue(v[0], v[1], null)));
            Assert.True(Main("-unlock").Join(30000));
            Assert.All(values, v => Assert.Equal(0, Registry.GetValue(v[0], v[1], null)));
        }
    }
}
