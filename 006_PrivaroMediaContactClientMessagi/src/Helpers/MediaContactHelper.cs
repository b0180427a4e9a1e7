/*
 * Reads the MediaContact client's language, version and install folder from one HKLM registry key
 * under WOW6432Node, and starts the mcapiexe.exe executable found under the install folder. Each
 * registry getter returns "" when the key or value is absent or when reading throws.
 */
using System;
using System.Diagnostics;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;
using System.IO;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    public class MediaContactHelper : IMediaContactHelper
    {
        private readonly ILogger<MediaContactHelper> logger;

        public MediaContactHelper(ILogger<MediaContactHelper> logger)
        {
            this.logger = logger;
        }

        public string GetLanguage()
        {
            string? res = "";

            try
            {
                // Registry.GetValue returns null when the key does not exist and the "" default
                // when only the value is missing; both end up as "".
                res = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version", "LANGUAGE", "")?.ToString();
            }
            catch
            {
            }

            return res ?? "";
        }

        public string GetVersion()
        {
            string? res = "";

            try
            {
                res = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version", "Version", "")?.ToString();
            }
            catch
            {
            }

            return res ?? "";
        }

        private string GetPathInstall()
        {
            string? res = "";

            try
            {
                res = Registry.GetValue(@"HKEY_LOCAL_MACHINE\SOFTWARE\WOW6432Node\Privaro\MediaContact Client\Current Version", "PATH_INSTALL", "")?.ToString();
            }
            catch
            {
            }

            return res ?? "";
        }

        public void LaunchConnection()
        {
            var strFullName = this.GetPathInstall();

            // An empty install path is logged as an error and nothing is started; a missing
            // executable is logged separately below.
            if (strFullName.Length > 0)
            {
                // For an install path such as D:\MC this gives D:\MC\bin\mcapiexe.exe.
                strFullName = System.IO.Path.Combine(strFullName, "bin", "mcapiexe.exe");

                if (File.Exists(strFullName))
                {
                    this.logger.LogDebug("Lancement de " + strFullName + " -C");

                    // Disposing the Process object only releases its handle; the started program
                    // keeps running and is not waited for.
                    using var proc = new Process();
                    proc.StartInfo.FileName = strFullName;
                    proc.StartInfo.Arguments = "-C";
                    proc.Start();
                }
                else
                {
                    this.logger.LogError("Impossible d'exécuter MCAPIEXE. Fichier introuvable.");
                }
            }
            else
            {
                this.logger.LogError("Impossible d'exécuter MCAPIEXE. Dossier d'installation de MediaContact non défini.");
            }
        }
    }
}
