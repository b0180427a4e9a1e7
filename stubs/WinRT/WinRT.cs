// Compile-time stand-ins for the WinRT types ModernUIApp uses, included when not building on
// Windows. Windows' package store is not here, so FindPackagesForUser finds no package.
using System.Collections.Generic;

namespace Windows.ApplicationModel
{
    public sealed class PackageId
    {
        public string FullName { get; internal set; }
        public string Name { get; internal set; }
    }

    public sealed class StorageFolder
    {
        public string Path { get; internal set; }
    }

    public sealed class Package
    {
        public PackageId Id { get; internal set; }
        public StorageFolder InstalledLocation { get; internal set; }
    }
}

namespace Windows.Management.Deployment
{
    using Windows.ApplicationModel;

    public sealed class PackageManager
    {
        public IEnumerable<Package> FindPackagesForUser(string userSecurityId, string packageFamilyName)
        {
            return new Package[0];
        }
    }
}
