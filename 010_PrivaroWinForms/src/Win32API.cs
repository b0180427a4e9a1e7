/*
 * Only declarations: user32 and shell32 entry points and the COM allocator interface, used
 * together to show the shell's folder picker and free what it returns. Their layout, order and
 * character sets must match the native definitions, because nothing checks them at compile time.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace Privaro.WinForms
{
    /// <summary>
    /// The Windows calls NetworkBrowser makes: the active window, and the shell's folder browser
    /// with its allocator.
    /// </summary>
    public class Win32API
    {
        [DllImport("user32.dll")]
        public static extern IntPtr GetActiveWindow();

        /// <summary>
        /// The shell's memory allocator (COM IMalloc).
        /// </summary>
        [ComImport]
        [Guid("00000002-0000-0000-C000-000000000046")]
        [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
        public interface IMalloc
        {
            /// <summary>
            /// PreserveSig keeps the raw native return value; the methods must stay in this vtable
            /// order after IUnknown's.
            /// </summary>
            [PreserveSig]
            IntPtr Alloc(int cb);

            [PreserveSig]
            IntPtr Realloc(IntPtr pv, int cb);

            [PreserveSig]
            void Free(IntPtr pv);
        }

        public class Shell32
        {
            /// <summary>
            /// Sequential Unicode layout marshals lpszTitle as a wide-string pointer, which matches
            /// the wide SHBrowseForFolder declared below.
            /// </summary>
            [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
            public struct BROWSEINFO
            {
                public IntPtr hwndOwner;
                public IntPtr pidlRoot;
                /// <summary>
                /// Points to a caller-allocated buffer that receives the chosen item's display
                /// name.
                /// </summary>
                public IntPtr pszDisplayName;
                public string lpszTitle;
                public int ulFlags;
                public IntPtr lpfn;
                public IntPtr lParam;
                public int iImage;
            }

            /// <summary>
            /// Returns an HRESULT, zero on success, as SHGetSpecialFolderLocation does.
            /// </summary>
            [DllImport("shell32.dll")]
            public static extern int SHGetMalloc(out IMalloc ppMalloc);

            [DllImport("shell32.dll")]
            public static extern int SHGetSpecialFolderLocation(IntPtr hwndOwner, int nFolder, out IntPtr ppidl);

            /// <summary>
            /// Returns the chosen item's ID list, or zero on cancel; the caller frees it through
            /// IMalloc.Free.
            /// </summary>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern IntPtr SHBrowseForFolder(ref BROWSEINFO lpbi);

            /// <summary>
            /// pszPath needs room for MAX_PATH characters; a nonzero return means a file-system
            /// path was written.
            /// </summary>
            [DllImport("shell32.dll", CharSet = CharSet.Unicode)]
            public static extern int SHGetPathFromIDList(IntPtr pidl, StringBuilder pszPath);
        }
    }
}
