/*
 * Reads the RootSystemFolder value from the 32-bit (WOW6432Node) registry view under HKLM and
 * derives the config folder from it. Both methods return an empty string instead of null when the
 * key or value is missing or the read throws.
 */
using Microsoft.Win32;
using System.Runtime.Versioning;

namespace Privaro.Net.HttpClient.Helpers
{
    public static class PathHelper
    {
        private const string REGKEY_MCCLIENT_CURRENT_VERSION = @"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version";
        private const string REGVALUE_ROOTSYSTEMFOLDER = "RootSystemFolder";

        [SupportedOSPlatform("windows")]
        public static string GetMediaContactConfigPath()
        {
            string? thePath = GetMediaContactRootSystemFolder();
            // For a root of D:\Root the result is D:\Root\mcc\mediacontact\config; an empty root
            // is returned as it is.
            if (thePath.Length > 0)
            {
                thePath = System.IO.Path.Combine(thePath, "mcc", "mediacontact", "config");
            }
            return thePath;
        }


        [SupportedOSPlatform("windows")]
        public static string GetMediaContactRootSystemFolder()
        {
            string theRootSystemFolder = "";

            try
            {
                // GetValue returns null when the key is absent and the default "" when only the
                // value is absent, so both cases end as an empty string.
                var theRootSystemFolderFromReg = Registry.GetValue(REGKEY_MCCLIENT_CURRENT_VERSION, REGVALUE_ROOTSYSTEMFOLDER, "")?.ToString();
                if (theRootSystemFolderFromReg != null)
                {
                    theRootSystemFolder = theRootSystemFolderFromReg;
                }

            }
            catch
            {
                theRootSystemFolder = "";
            }

            return theRootSystemFolder;
        }
    }
}
