using System;
using System.Linq;
using System.Text;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace MccKiosk.exe
{
	static class NativeMethods
	{
		[DllImport("shlwapi.dll", ExactSpelling = true, CharSet = CharSet.Unicode, BestFitMapping = false, ThrowOnUnmappableChar = true)]
		private static extern int SHLoadIndirectString(string pszSource, StringBuilder pszOutBuf, int cchOutBuf, IntPtr ppvReserved);
		
		/// <summary>
		/// Resolves a resource from a PRI file via SHLoadIndirectString. The result is capped at
		/// 1024 chars. The returned HRESULT is not checked, so callers test the text for blank
		/// instead.
		/// </summary>
		internal static String ExtractStringFromPRIFile(String pathToPRI, string resourceKey)
		{
			// Doubled braces are literal braces in string.Format. The result has the form "@{<pri
			// path>? <key>}".
			string indirectPri = string.Format("@{{{0}? {1}}}", pathToPRI, resourceKey);
			var initialBuf = new StringBuilder(1024);
			SHLoadIndirectString(indirectPri, initialBuf, initialBuf.Capacity, IntPtr.Zero);
			return initialBuf.ToString();
		}

		//https://msdn.microsoft.com/en-us/library/br242025(v=vs.85).aspx
		//https://msdn.microsoft.com/en-us/library/windows/desktop/hh127441(v=vs.85).aspx

		[ComImport, Guid("2e941141-7f97-4756-ba1d-9decde894a3d"), InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
		public interface IApplicationActivationManager
		{
			/// <summary>
			/// COM dispatch is by vtable slot, so these methods must stay in the interface's
			/// declared order with matching signatures.
			/// </summary>
			IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);
			IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In] String verb, out UInt32 processId);
			IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
		}

		/// <summary>
		/// Flag values that can be combined with a bitwise OR.
		/// </summary>
		public enum ActivateOptions
		{
			None = 0x00000000,  // No flags set
			DesignMode = 0x00000001,  // The application is being activated for design mode, and thus will not be able to
										// to create an immersive window. Window creation must be done by design tools which
										// load the necessary components by communicating with a designer-specified service on
										// the site chain established on the activation manager.  The splash screen normally
										// shown when an application is activated will also not appear.  Most activations
										// will not use this flag.
			NoErrorUI = 0x00000002,  // Do not show an error dialog if the app fails to activate.
			NoSplashScreen = 0x00000004,  // Do not show the splash screen when activating the app.
		}

		/// <summary>
		/// CLSID of the activation manager coclass. "new ApplicationActivationManager()" creates it
		/// through COM, and its methods are reached via IApplicationActivationManager.
		/// </summary>
		[ComImport, Guid("45BA127D-10A8-46EA-8AB7-56EA9078943C")]
		public class ApplicationActivationManager : IApplicationActivationManager
		{
			// Unlike regular class instantiation by CLSID from C#, the call to CoCreateInstance
			// does not call SetLastError. According to MSDN, E_ACCESSDENIED can be returned if the caller
			// does not have process launch permissions (ie, Marshal.GetLastError() == E_ACCESSDENIED)
			// https://msdn.microsoft.com/en-us/library/windows/desktop/hh706902(v=vs.85).aspx

			[MethodImpl(MethodImplOptions.InternalCall)]
			public extern IntPtr ActivateApplication([In] String appUserModelId, [In] String arguments, [In] ActivateOptions options, out UInt32 processId);
			/// <summary>
			/// The extern InternalCall bodies let the runtime route these calls through COM
			/// interop. They have no managed implementation.
			/// </summary>
			[MethodImpl(MethodImplOptions.InternalCall)]
			public extern IntPtr ActivateForFile([In] String appUserModelId, [In] IntPtr itemArray, [In] String verb, out UInt32 processId);
			[MethodImpl(MethodImplOptions.InternalCall)]
			public extern IntPtr ActivateForProtocol([In] String appUserModelId, [In] IntPtr itemArray, out UInt32 processId);
		}
	}
}
