// Stand-in for the Windows registry, compiled into 003 and 006 when not building on Windows.
// Values come from the ini file named by the REGISTRY_INI environment variable: a section per
// key, named exactly as the code writes the key, with Name=Value lines.
using Microsoft.Extensions.Configuration;

namespace Microsoft.Win32
{
    public static class Registry
    {
        /// <summary>
        /// As on Windows: null when the key is missing, defaultValue when only the value is.
        /// </summary>
        public static object? GetValue(string keyName, string? valueName, object? defaultValue)
        {
            var file = Environment.GetEnvironmentVariable("REGISTRY_INI");
            if (string.IsNullOrEmpty(file) || !File.Exists(file))
            {
                return null;
            }
            var key = new ConfigurationBuilder().AddIniFile(Path.GetFullPath(file)).Build().GetSection(keyName);
            if (!key.Exists())
            {
                return null;
            }
            return key[valueName ?? ""] ?? defaultValue;
        }
    }
}
