/*
 * Integration tests that start MCConfigureWisemoHost.exe under mono in its own process and then
 * inspect its log file and host.xml. The constructor creates a per-instance temporary install
 * folder with an empty log, and writes that folder to the registry key the tool reads. Dispose
 * removes the temporary folder, and removes the WiseMo tree only if the constructor found it
 * absent. Each test calls Run, which blocks until the tool exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using Microsoft.Win32;
using Xunit;

namespace Privaro.Mono.Tests
{
    /// <summary>
    /// Runs MCConfigureWisemoHost.exe under Mono as a user would, with PATH_INSTALL in the private
    /// registry store (MONO_REGISTRY_PATH) and host.xml under CommonApplicationData (/usr/share).
    /// </summary>
    public class WisemoHostTests : IDisposable
    {
        /// <summary>
        /// The GUID formatted with "N" gives each test instance its own folder, so no two tests
        /// share a log file.
        /// </summary>
        readonly string install = Path.Combine(Path.GetTempPath(), "wisemo-" + Guid.NewGuid().ToString("N"));
        readonly string log;
        readonly string hostDir = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "WiseMo", "WiseMo RSM", "Remote Desktop Host");
        readonly bool createdWiseMo;
        /// <summary>
        /// This is two levels above hostDir, the WiseMo folder itself.
        /// </summary>
        string WiseMo => Path.GetDirectoryName(Path.GetDirectoryName(hostDir));
        const string HostXml = "<wisemohost><configuration><local_configuration><host_computer><hostname><naming naming_mode=\"naming_mode_computer_name\" hostname=\"old\" /></hostname></host_computer></local_configuration></configuration></wisemohost>";

        public WisemoHostTests()
        {
            Directory.CreateDirectory(Path.Combine(install, "Tmp"));
            log = Path.Combine(install, "Tmp", "MCConfigureWisemoHostLog.txt");
            // The log starts empty, so a run that logs nothing still leaves a readable file equal
            // to "".
            File.WriteAllText(log, "");
            // Mono keeps registry writes in memory until flushed; the tool runs in another process.
            using (var key = Registry.LocalMachine.CreateSubKey(@"SOFTWARE\WOW6432Node\PRIVARO\MediaContact Client\Current Version"))
            {
                key.SetValue("PATH_INSTALL", install);
                key.Flush();
            }
            // This is checked before any test creates hostDir, so Dispose deletes only a tree that
            // this instance may have made.
            createdWiseMo = !Directory.Exists(WiseMo);
        }

        public void Dispose()
        {
            if (createdWiseMo && Directory.Exists(WiseMo)) Directory.Delete(WiseMo, true);
            Directory.Delete(install, true);
        }

        static void Run(params string[] args)
        {
            var exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MCConfigureWisemoHost.exe");
            // The exe path is quoted so that spaces in the base directory survive.
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", args)) { UseShellExecute = false };
            using (var process = Process.Start(start))
            {
                // WaitForExit returns false after the 60000 ms timeout, which fails the test
                // instead of leaving it to read a partial log.
                Assert.True(process.WaitForExit(60000));
            }
        }

        [Fact]
        public void No_argument_logs_the_missing_hostname()
        {
            Run();
            Assert.Contains("Missing hostname parameter.", File.ReadAllText(log));
        }

        [Fact]
        public void A_host_file_is_left_unchanged_when_its_access_rules_cannot_be_copied()
        {
            Directory.CreateDirectory(hostDir);
            var hostFile = Path.Combine(hostDir, "host.xml");
            File.WriteAllText(hostFile, HostXml);

            Run("new-host");

            var line = File.ReadAllText(log);
            Assert.Contains("Error SetWisemoHostName : ", line);
            Assert.Contains("(hostFileName:", line);
            Assert.Contains("host.xml)", line);
            // The content must match byte for byte, so any rewrite, even of the "old" hostname,
            // fails the test.
            Assert.Equal(HostXml, File.ReadAllText(hostFile));
            Assert.False(File.Exists(hostFile + ".tmp.xml"));
        }

        [Fact]
        public void No_host_file_changes_nothing_and_logs_nothing()
        {
            Run("new-host");
            Assert.Equal("", File.ReadAllText(log));
            // This passes when hostDir is missing or holds no files.
            Assert.False(Directory.Exists(hostDir) && Directory.GetFiles(hostDir).Length > 0);
        }
    }
}
