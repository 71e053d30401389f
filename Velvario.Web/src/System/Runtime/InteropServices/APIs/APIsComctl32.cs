/*
 * Reads the major version of Comctl32.dll by calling its DllGetVersion export with a version
 * structure.
 */
using System.Runtime.InteropServices.API;

using System.Runtime.InteropServices;

namespace System.Runtime.InteropServices.APIs
{
	public class APIsComctl32
	{
		[DllImport("Comctl32.dll", CharSet = CharSet.Auto)]
		private static extern int DllGetVersion(ref APIsStructs.DLLVERSIONINFO2 pdvi);

		/// <summary>Returns the major version number of the Comctl32.dll file</summary>
		public static int GetMajorVersion()
		{
			APIsStructs.DLLVERSIONINFO2 info=new APIsStructs.DLLVERSIONINFO2();
			// DllGetVersion reads cbSize to tell which structure layout the caller passed.
			info.info1.cbSize=Marshal.SizeOf(typeof(APIsStructs.DLLVERSIONINFO2));
			DllGetVersion(ref info);
			return info.info1.dwMajorVersion;
		}
	}
}
