/*
 * Reads the client's settings from the injected IConfiguration by fixed "Section:Key" paths and
 * turns each one into a typed value with a fallback, so no getter throws to its caller. Numeric
 * getters use one of two patterns. Some parse strictly inside a try and fall back to a default.
 * Others use TryParse, which yields 0 for a missing or bad value. String getters turn a missing
 * key into "", and the two delay getters also enforce a floor. The proxy password getter also
 * checks a flag key, and when the flag is set it passes the stored value to a native function
 * before returning.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;
using Microsoft.Extensions.Configuration;

namespace Privaro.MediaContact.Client.Messaging.Helpers
{
    public class ConfigurationHelper : IConfigurationHelper
    {
        /// <summary>
        /// Every getter queries this on each call; nothing is cached here.
        /// </summary>
        private readonly IConfiguration configuration;

        public ConfigurationHelper(IConfiguration configuration)
        {
            this.configuration = configuration;
        }

        public int GetConnectionsNbRetries()
        {
            int res;

            try
            {
                // A missing key becomes "", int.Parse throws, and the catch returns 0; a negative
                // value such as "-2" parses and is returned unchanged, since no floor is applied
                // here.
                res = int.Parse(this.configuration["Connections:NbRetries"] ?? "");
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        public int GetConnectionsDelayBetweenRetries()
        {
            int res;

            try
            {
                res = int.Parse(this.configuration["Connections:DelayBetweenRetries"] ?? "");
            }
            catch
            {
                res = 60;
            }

            // Floor of 60: "30" becomes 60, "90" stays 90, and a missing or non-numeric value has
            // already fallen back to 60.
            if (res < 60)
            {
                res = 60;
            }

            return res;
        }

        public int GetRandomDelayForRetries()
        {
            int res;

            try
            {
                res = int.Parse(this.configuration["Connections:RandomDelayForRetries"] ?? "");
            }
            catch
            {
                res = 120;
            }

            // Same pattern with a floor of 120: "45" gives 120 and "300" gives 300.
            if (res < 120)
            {
                res = 120;
            }

            return res;
        }

        public string GetUserIdentifier()
        {
            string? res;

            try
            {
                res = this.configuration["ClientInfos:UserIdentifier"];
            }
            catch
            {
                res = "";
            }

            // The indexer returns null for a missing key; the ?? maps it to "", which callers test
            // through Length.
            return res ?? "";
        }

        public string GetCompanyIdentifier()
        {
            string? res;

            try
            {
                res = this.configuration["ClientInfos:CompanyIdentifier"];
            }
            catch
            {
                res = "";
            }

            return res ?? "";
        }
        
        public int GetAssociationId()
        {
            int res;

            try
            {
                // TryParse sets res to 0 when the key is missing or not an integer, so the result
                // is 0 in those cases.
                int.TryParse(this.configuration["ClientInfos:AssociationId"], out res);
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        public string GetConnectionType()
        {
            string? res;

            try
            {
                res = this.configuration["ClientInfos:ConnectionType"];
            }
            catch
            {
                res = "";
            }

            return res ?? "";
        }

        public string GetMediaContactIPAddress()
        {
            string? res;

            try
            {
                res = this.configuration["Connection:IPAddress"];
            }
            catch
            {
                res = "";
            }

            return res ?? "";
        }

        public int GetMediaContactHttpPort()
        {
            int res;

            try
            {
                int.TryParse(this.configuration["ClientInfos:HttpPort"], out res);
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        public string GetProxyUrl()
        {
            string? res;

            try
            {
                res = this.configuration["Connection:ProxyUrl"];
            }
            catch
            {
                res = "";
            }

            return res ?? "";
        }

        public int GetProxyPort()
        {
            int res;

            try
            {
                int.TryParse(this.configuration["Connection:ProxyPort"], out res);
            }
            catch
            {
                res = 0;
            }

            return res;
        }

        public string GetProxyUserName()
        {
            string? res;

            try
            {
                res = this.configuration["Connection:ProxyUserName"];
            }
            catch
            {
                res = "";
            }

            return res ?? "";
        }

        public string GetProxyPassword()
        {
            string? res;

            try
            {
                res = this.configuration["Connection:ProxyPassword"];

                // Only a non-empty value goes through the flag check; null and "" fall through to
                // the final ?? and return "".
                if (res != null && res.Length > 0)
                {
                    int passwordCrypted = 0;

                    try
                    {
                        // A missing or unparsable flag leaves 0, so the value is treated as clear
                        // text.
                        int.TryParse(this.configuration["Connection:ProxyPasswordCrypted"], out passwordCrypted);
                    }
                    catch
                    {
                        passwordCrypted = 0;
                    }

                    // 0: clear text, 1: encrypted
                    if (passwordCrypted == 1)
                    {
                        // The native function writes its output into this buffer; 1024 is only its
                        // initial capacity.
                        var stringBuilder = new StringBuilder(1024);

                        var result = lCryptDecryptProxyPassword("-P2",
                                                                stringBuilder,
                                                                res);
                        // On a non-zero return the configured value is kept as it is, so callers
                        // get the stored form rather than an error.
                        if (result == 0)
                        {
                            res = stringBuilder.ToString();
                        }
                    }
                }
            }
            catch
            {
                // Any exception, including one raised when the native library cannot be loaded,
                // yields "".
                res = "";
            }

            return res ?? "";
        }

        #region DLLImport
        /// <summary>
        /// Native entry point in McFunctions.dll that takes a mode argument, the output buffer and
        /// the source value; the caller above treats a 0 return as success.
        /// </summary>
        [DllImport("McFunctions.dll", EntryPoint = "lCryptDecryptProxyPassword")]
        private static extern int lCryptDecryptProxyPassword(string param,
                                                             StringBuilder destPassword,
                                                             String srcPassword);
        #endregion
    }
}
