/*
 * Points NLog's "logfile" file target at a folder derived from the registry's RootSystemFolder
 * value. When that value is absent or reading it fails, a fixed C:\temp location is used instead.
 * Configure does nothing when the current configuration has no FileTarget by that name.
 */
using System;
using System.IO;
using Microsoft.Win32;
using NLog;
using NLog.Layouts;
using NLog.Targets;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    public class NLogHelper : INLogHelper
    {
        public void Configure()
        {
            var logFolder = this.GetLogFolder();

            if (LogManager.Configuration?.FindTargetByName("logfile") is FileTarget fileTarget)
            {
                fileTarget.FileName = Path.Combine(logFolder, "MCClientMessaging.log");
                // ${shortdate} is an NLog layout renderer, so archived files get one name per day
                // under an Archives subfolder.
                fileTarget.ArchiveFileName = Path.Combine(logFolder, "Archives", "MCClientMessaging_${shortdate}.log");
            }
        }

        private string GetLogFolder()
        {
            string logFolder = "";

            try
            {
                var rootSystemFolder = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version", "RootSystemFolder", "");

                // A missing key reads as null and a missing value as ""; both use the temp fallback.
                if (!string.IsNullOrEmpty(rootSystemFolder?.ToString()))
                {
                    logFolder = string.Format(@"{0}\MCC\MediaContact", rootSystemFolder.ToString());
                }
            }
            catch
            {
            }

            if (logFolder.Length == 0)
            {
                logFolder = @$"C:\temp\MCClientMessaging";
            }

            // Example: root D:\Root gives D:\Root\MCC\MediaContact\Tmp\Logs\MCClientMessaging.
            return Path.Combine(logFolder, "Tmp", "Logs", "MCClientMessaging");
        }
    }
}
