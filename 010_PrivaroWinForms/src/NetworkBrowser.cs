/*
 * Shows the shell folder-browse dialog and keeps the user's choice. ShowDialog resolves the
 * StartLocation folder to an item list and passes it with the description text and option bits to
 * SHBrowseForFolder. It then stores the chosen item's display name and, unless BrowseForComputer
 * is set, its file system path. Option bits live in publicOptions, which SetOptionField,
 * TurnAllOptionOff and OnlyFilesystem change between calls. Both item lists the shell returns are
 * freed through the shell allocator whether or not the dialog succeeds.
 */
using System;
using System.Runtime.InteropServices;

namespace Privaro.WinForms
{
	/// <summary>
	/// Classe NetworkBrowser
	/// </summary>
	public sealed class NetworkBrowser : System.ComponentModel.Component
	{
		#region Declarations
		private string descriptionText = "";
		private FolderID startLocation = FolderID.Desktop;
		private string displayName = "";
		/// <summary>
		/// 3 is RestrictToFileSystem (1) plus RestrictToDomain (2), so OnlyFilesystem reads true by
		/// default.
		/// </summary>
		private int publicOptions = 3;
		private string directoryPath = string.Empty;

		#region Constructors
		public NetworkBrowser ()
		{

		}
		#endregion
		#endregion

		#region Public methods

		#region GetSHMalloc
		/// <summary>
		/// Gets the shell's IMalloc, which must free the item lists that SHGetSpecialFolderLocation
		/// and SHBrowseForFolder return.
		/// </summary>
		static Win32API.IMalloc GetSHMalloc()
		{
			Win32API.IMalloc malloc;
			Win32API.Shell32.SHGetMalloc(out malloc);
			return malloc;
		}

		#endregion
		#region ShowDialog
		public System.Windows.Forms.DialogResult ShowDialog()
		{
			return ShowDialog(null);
		}
		#region GetDisplayName
		public string GetDisplayName()
		{
			return displayName;
		}
		#endregion
		/// <summary>
		/// Returns Cancel when the root cannot be resolved or the user cancels, None when the
		/// chosen item has no file system path, and OK otherwise; DirectoryPath changes only on
		/// that OK path.
		/// </summary>
		public System.Windows.Forms.DialogResult ShowDialog(System.Windows.Forms.IWin32Window owner)
		{
			IntPtr pidlRoot = System.IntPtr.Zero;

			IntPtr hwndOwner;

			// Without an owner, the active window parents the dialog.
			if(owner != null)
				hwndOwner = owner.Handle;
			else
				hwndOwner = Win32API.GetActiveWindow();

			// The enum value is cast straight to the int the shell expects; on failure pidlRoot
			// stays zero.
			Win32API.Shell32.SHGetSpecialFolderLocation(hwndOwner, (int)startLocation, out pidlRoot);

			if(pidlRoot == System.IntPtr.Zero)
				return System.Windows.Forms.DialogResult.Cancel;

			// OleRequired sets up OLE on this thread and returns its apartment; on an MTA thread
			// the NewDialogStyle bit is cleared, and it stays cleared in publicOptions for later
			// calls.
			if(((publicOptions & NewDialogStyle) != 0) && System.Threading.ApartmentState.MTA == System.Windows.Forms.Application.OleRequired())
			{
				publicOptions &= ~NewDialogStyle;
			}

			IntPtr pIDL = System.IntPtr.Zero;

			try
			{
				Win32API.Shell32.BROWSEINFO bi = new Win32API.Shell32.BROWSEINFO();
				// Buffer the dialog fills with the chosen item's display name; it is freed right
				// after being read.
				IntPtr pszDisplayName = Marshal.AllocHGlobal(MAX_PATH);
				// An empty name until the dialog writes one, so a cancel reads "".
				Marshal.WriteInt16(pszDisplayName, 0);
				bi.pidlRoot = pidlRoot;
				bi.hwndOwner = hwndOwner;
				bi.pszDisplayName = pszDisplayName;
				bi.lpszTitle = descriptionText;
				bi.ulFlags = publicOptions;

				pIDL = Win32API.Shell32.SHBrowseForFolder(ref bi);

				// retrieving the display name
				displayName = System.Runtime.InteropServices.Marshal.PtrToStringAuto(pszDisplayName);
				System.Runtime.InteropServices.Marshal.FreeHGlobal(pszDisplayName);

				if(pIDL == System.IntPtr.Zero)
				{
					return System.Windows.Forms.DialogResult.Cancel;
				}

				// Computers have no file system path, so the lookup runs only when
				// BrowseForComputer is off.
				if((bi.ulFlags & BrowseForComputer) == 0)
				{
					System.Text.StringBuilder sb = new System.Text.StringBuilder(MAX_PATH);
					int res = Win32API.Shell32.SHGetPathFromIDList(pIDL, sb);

					// Returning here still runs the finally block, so both item lists are freed.
					if(res == 0)
						return System.Windows.Forms.DialogResult.None;

					directoryPath = sb.ToString();
				}

			}
			finally
			{
				// Runs on every exit after the root was resolved, including failures inside the
				// try.
				Win32API.IMalloc malloc = GetSHMalloc();
				malloc.Free(pidlRoot);
				if(pIDL != System.IntPtr.Zero)
				{
					malloc.Free(pIDL);
				}
			}

			return System.Windows.Forms.DialogResult.OK;
		}
		#endregion

		#region TurnAllOptionOff
		public void TurnAllOptionOff()
		{
			publicOptions = 0;
		}
		#endregion
		#region SetOptionField
		/// <summary>
		/// Sets or clears the bits of mask in publicOptions; for example, mask 1 with turnOn false
		/// turns 3 into 2.
		/// </summary>
		public void SetOptionField(int mask, bool turnOn)
		{
			if(turnOn)
			{
				publicOptions |= mask;
			}
			else
			{
				publicOptions &= ~mask;
			}
		}
		#endregion
		#endregion

		#region Public properties
		#region Appearance

		[System.ComponentModel.Category("Appearance")]
		[System.ComponentModel.Description("Set the dialog box subtitle.")]
		[System.ComponentModel.DefaultValue("")]
		public string DescriptionText
		{
			get{return descriptionText;}
			set{descriptionText = value;}
		}
		#endregion

		#region Navigation
		[System.ComponentModel.Category("Navigation")]
		[System.ComponentModel.Description("Only return file system directories. If the user selects folders that are not part of the file system, the OK button is unavailable.")]
		[System.ComponentModel.DefaultValue(true)]
		public bool OnlyFilesystem
		{
			get
			{
				return ((publicOptions & RestrictToFileSystem) != 0);
			}
			set
			{
				SetOptionField(RestrictToFileSystem, value);
			}
		}

		[System.ComponentModel.Category("Navigation")]
		[System.ComponentModel.Description("Location of the root folder from which to start browsing. Only the specified folder and any folders beneath it in the namespace hierarchy appear in the dialog box.")]
		[System.ComponentModel.DefaultValue(typeof(NetworkBrowser.FolderID),"0")]
		public FolderID StartLocation
		{
			get
			{
				return startLocation;
			}
			set
			{
				// Throws a SecurityException unless the caller holds full window permission,
				// leaving startLocation unchanged.
				new System.Security.Permissions.UIPermission(System.Security.Permissions.UIPermissionWindow.AllWindows).Demand();
				startLocation = value;
			}
		}

		[System.ComponentModel.Category("Navigation")]
		[System.ComponentModel.Description("Full path to the folder slected by the user.")]
		public string DirectoryPath
		{
			get { return directoryPath; }
		}

		#endregion

		#endregion
		/// <summary>
		/// Bit values that ShowDialog and OnlyFilesystem test against publicOptions.
		/// </summary>
		public int BrowseForComputer = 4096;
		public int BrowseForEverything = 16384;
		public int BrowseForPrinter = 8192;
		public int NewDialogStyle = 64;
		public int RestrictToDomain = 2;
		public int RestrictToFileSystem = 1;
		public int RestrictToSubfolders = 8;
		public int ShowTextBox = 16;
		public int ValidateSelection = 32;

		#region protected methods
		protected override void Dispose(bool disposing)
		{
			if(disposing)
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
		#endregion

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support
		/// </summary>
		private void InitializeComponent()
		{
			this.components = new System.ComponentModel.Container();
		}
		#endregion

		#region private statics
		private static readonly int MAX_PATH = 1024;
		#endregion

		#region FolderID enum
		/// <summary>
		/// Enumeration of the types of folders available
		/// </summary>
		public enum FolderID
		{
			Desktop = 0,
			Printers = 4,
			MyDocuments = 5,
			Favorites = 6,
			Recent = 8,
			SendTo = 9,
			StartMenu = 11,
			MyComputer = 17,
			NetworkNeighborhood = 18,
			Templates = 21,
			MyPictures = 39,
			NetAndDialUpConnections = 49
		}
		#endregion

		#region Component Designer generated code

		private System.ComponentModel.IContainer components = null;

		#endregion
	}
}
