using System;
using System.Runtime.InteropServices.API;
using System.Runtime.InteropServices;

namespace System.Runtime.InteropServices.APIs
{
	public class APIsClipboard
	{
		/// <summary>Clears the clipboard</summary>
		[DllImport("user32.dll")]
		protected static extern bool EmptyClipboard();
		/// <summary>Locks the clipboard for use and returns a handle to it.
		/// A return value of true means that the clipboard was opened</summary>
		/// <param name="hWnd">Window that owns the thread that will be locking the clipboard</param>
		[DllImport("user32.dll")]
		protected static extern bool OpenClipboard(IntPtr hWnd);
		/// <summary>Closes the clipboard</summary>
		[DllImport("user32.dll")]
		protected static extern bool CloseClipboard();

		/// <summary>Clears the contents of the clipboard</summary>
		/// <param name="hWnd">Window that owns the thread that will be locking the clipboard</param>
		public static bool ClearClipboard(IntPtr hWnd)
		{
			// Emptying needs the clipboard open; returns false without touching it if another
			// window holds it.
			if(!OpenClipboard(hWnd)) return false;
			bool val=EmptyClipboard();
			// Always closed once opened, even when emptying failed, so the clipboard is not left
			// locked.
			CloseClipboard();
			return val;
		}
	}
}
