/*
 * Resolves an installed packaged app, found by package family name for the current user, into a
 * display name, an icon file path and an AppUserModelId. The constructor reads each matching
 * package's AppxManifest.xml, takes VisualElements from whichever of three schema namespaces is
 * present, and passes its DisplayName to ExtractDisplayName. ExtractDisplayName turns an
 * ms-resource reference into text through the package's resources.pri. The AppUserModelId comes
 * from GetAppUserModelId, which searches the user's AppX class keys. A package that throws is
 * skipped, and the constructor throws FileNotFoundException only when no package completes.
 */
using System;
using System.IO;
using System.Linq;
using System.Security.Principal;
using System.Xml;
using Microsoft.Win32;
using Windows.ApplicationModel;
using Windows.Management.Deployment;

namespace MccKiosk.exe
{
	internal class ModernUIApp
	{
		private string displayName;
		public string DisplayName { get { return displayName; } }

		private string displayIcon;
		public string DisplayIcon { get { return displayIcon; } }
		
		private string appUserModelId;
		public string AppUserModelId { get { return appUserModelId; } }

		public ModernUIApp(string packageFamilyName)
		{
			// This becomes true only when a package gets through the whole try block. If several
			// packages succeed, the last one's values are kept.
			bool found = false;
			PackageManager pkgMgr = new PackageManager();
			string usrSid = WindowsIdentity.GetCurrent().User.Value;
			// Passing the current user's SID limits the search to packages registered for this
			// user.
			var pkgs = pkgMgr.FindPackagesForUser(usrSid, packageFamilyName);
			foreach (Package pkg in pkgs)
			{
				try
				{
					String installPath = pkg.InstalledLocation.Path;
					String manifestPath = Path.Combine(installPath, "AppxManifest.xml");

					XmlDocument manifestDoc = new XmlDocument();
					manifestDoc.Load(manifestPath);

					XmlNamespaceManager nsUAP = new XmlNamespaceManager(manifestDoc.NameTable);
					nsUAP.AddNamespace("ns2010", "http://schemas.microsoft.com/appx/2010/manifest");
					nsUAP.AddNamespace("ns2013", "http://schemas.microsoft.com/appx/2013/manifest");
					nsUAP.AddNamespace("nsFound10", "http://schemas.microsoft.com/appx/manifest/foundation/windows10");
					nsUAP.AddNamespace("nsUap10", "http://schemas.microsoft.com/appx/manifest/uap/windows10");

					// AppxManifest.xml >>> Package/Applications/Application/VisualElements
					// uap:VisualElements exists for OS target starting with Windows 10.
					XmlNode uapVisualElementsNode = manifestDoc.SelectSingleNode("//nsUap10:VisualElements", nsUAP) ?? manifestDoc.SelectSingleNode("//ns2013:VisualElements", nsUAP) ?? manifestDoc.SelectSingleNode("//ns2010:VisualElements", nsUAP);
					// If none of the three VisualElements lookups matched, the node is null and
					// this access throws. The empty catch then skips that package.
					displayName = ExtractDisplayName(installPath, pkg, uapVisualElementsNode.Attributes["DisplayName"].Value);
					// The first logo attribute present is used. If none is present, displayIcon is
					// left unchanged.
					XmlAttribute smallLogo = uapVisualElementsNode.Attributes["SmallLogo"] ?? uapVisualElementsNode.Attributes["Square44x44Logo"] ?? uapVisualElementsNode.Attributes["Square30x30Logo"];
					if (smallLogo != null)
					{
						// Candidates are tried in order until one exists. ChangeExtension swaps
						// the extension for a qualifier, so "Assets\Logo.png" becomes
						// "Assets\Logo.targetsize-48.png".
						displayIcon = Path.ChangeExtension(Path.Combine(installPath, smallLogo.Value), "targetsize-48.png");
						if (!File.Exists(displayIcon)) displayIcon = Path.ChangeExtension(Path.Combine(installPath, smallLogo.Value), "scale-100.png");
						if (!File.Exists(displayIcon)) displayIcon = Path.ChangeExtension(Path.Combine(installPath, smallLogo.Value), "scale-200.png");
						// These candidates use folder qualifiers, so "Assets\Logo.png" becomes
						// "Assets\target-size-48\Logo.png". If no candidate exists, the last path
						// tried is kept.
						if (!File.Exists(displayIcon)) displayIcon = Path.Combine(installPath, Path.GetDirectoryName(smallLogo.Value), "target-size-48", Path.GetFileName(smallLogo.Value));
						if (!File.Exists(displayIcon)) displayIcon = Path.Combine(installPath, Path.GetDirectoryName(smallLogo.Value), "scale-100", Path.GetFileName(smallLogo.Value));
						if (!File.Exists(displayIcon)) displayIcon = Path.Combine(installPath, Path.GetDirectoryName(smallLogo.Value), "scale-200", Path.GetFileName(smallLogo.Value));
					}

					// The XPath selects the Id attribute node itself, so its Value is the
					// application id.
					XmlNode uapApplicationNode = manifestDoc.SelectSingleNode("//nsFound10:Application/@Id", nsUAP) ?? manifestDoc.SelectSingleNode("//ns2010:Application/@Id", nsUAP);
					this.appUserModelId = GetAppUserModelId(pkg.Id.FullName, uapApplicationNode.Value);
					
					found = true;
				}
				catch { }
			}
			if (!found)
				throw new FileNotFoundException("Package not found", packageFamilyName);
		}

		private static String GetAppUserModelId(String packageFullName, String applicationId)
		{
			// Stays empty when no AppX key matches the package full name.
			string appUserModelId = string.Empty;
			using (RegistryKey classesKey = Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Classes"))
			{
				// Each key whose Shell\Open subkey is missing gives a null openKey and throws. The
				// per-key catch skips it.
				var appxKeyNames = classesKey.GetSubKeyNames().Where((keyName) => keyName.StartsWith("AppX"));
				foreach (var keyName in appxKeyNames)
				{
					try
					{
						using (RegistryKey openKey = classesKey.OpenSubKey(string.Format(@"{0}\Shell\Open", keyName)))
						{
							var packageId = openKey.GetValue("PackageId", "") as string;
							if (packageId == packageFullName)
							{
								using (RegistryKey applicationKey = classesKey.OpenSubKey(string.Format(@"{0}\Application", keyName)))
								{
									appUserModelId = applicationKey.GetValue("AppUserModelId") as String;
									// The search stops at the first key whose PackageId equals the
									// full name.
									break;
								}
							}
						}
					}
					catch { }
				}
			}
			return appUserModelId;
		}

		private static String ExtractDisplayName(String dir, Package package, string displayName)
		{
			String pri = Path.Combine(dir, "resources.pri");
			Uri uri;
			// A plain-text display name does not parse as an absolute URI and is returned
			// unchanged.
			if (!Uri.TryCreate(displayName, UriKind.Absolute, out uri)) return displayName;
			{
				// The first lookup uses the last URI segment under the "resources" path of the
				// package name.
				String key = string.Format("ms-resource://{0}/resources/{1}", package.Id.Name, uri.Segments.Last());
				String text = NativeMethods.ExtractStringFromPRIFile(pri, key);
				// A blank result falls through to the second key form.
				if (!string.IsNullOrWhiteSpace(text)) return text;
			}
			{
				// The second form joins every segment after the first. Its result is returned even
				// if empty.
				String key = string.Format("ms-resource://{0}/{1}", package.Id.Name, string.Concat(uri.Segments.Skip(1)));
				return NativeMethods.ExtractStringFromPRIFile(pri, key);
			}
		}
	}
}
