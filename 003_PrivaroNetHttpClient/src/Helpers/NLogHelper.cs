/*
 * Points the NLog file target named "logfile" at a folder built from the root system folder that
 * PathHelper reads from the registry, and uses a fixed temp folder when that value is empty.
 * Configure edits the configuration NLog has already loaded, so it changes something only when
 * that configuration holds a FileTarget with that name.
 */
using NLog;
using NLog.Targets;
using System.Runtime.Versioning;

namespace Privaro.Net.HttpClient.Helpers
{
    public static class NLogHelper
    {
        static readonly string MCC_MEDIACONTACT = @"\MCC\MediaContact";
        static readonly string TEMP_FOLDER = @"C:\temp\PrivaroNetHttpClient";

        [SupportedOSPlatform("windows")]
        public static void Configure()
        {
            var logFolder = GetLogFolder();

            var fileTarget = LogManager.Configuration.FindTargetByName("logfile") as FileTarget;
            if (fileTarget != null)
            {
                fileTarget.FileName = Path.Combine(logFolder, "PrivaroNetHttpClient.log");
                // ${shortdate} is an NLog layout renderer, so each archive file name carries the
                // date of the day it covers.
                fileTarget.ArchiveFileName = Path.Combine(logFolder, "Archives", "PrivaroNetHttpClient_${shortdate}.log");
            }

        }

        [SupportedOSPlatform("windows")]
        static string GetLogFolder()
        {
            string theLogFolderBase = "";
            try
            {
                var theRootSystemFolder = PathHelper.GetMediaContactRootSystemFolder();
                // With a root of D:\Root this gives D:\Root\MCC\MediaContact, because the constant
                // supplies the leading backslash.
                theLogFolderBase = !string.IsNullOrEmpty(theRootSystemFolder) ? theRootSystemFolder + MCC_MEDIACONTACT : "";
            }
            finally
            {
                if (theLogFolderBase.Length == 0) theLogFolderBase = TEMP_FOLDER;
            }                

            // With the fallback this gives
            // C:\temp\PrivaroNetHttpClient\Tmp\Logs\PrivaroNetHttpClient.
            return Path.Combine(theLogFolderBase, "Tmp", "Logs", "PrivaroNetHttpClient");
        }
    }
}
