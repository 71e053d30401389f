/*
 * Declares the kernel32 global-memory functions and uses them to duplicate a global memory block,
 * such as a DEVMODE handle.
 */
using System;
using System.Runtime.InteropServices;

namespace Velvario.Web.Print
{
    /// <summary>Global memory blocks holding a printer's DEVMODE (PrinterSettings.GetHdevmode).</summary>
    public static class PrintUtility
    {
        [DllImport("kernel32.dll")]
        public static extern uint GlobalSize(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalLock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern bool GlobalUnlock(IntPtr hMem);

        [DllImport("kernel32.dll")]
        public static extern IntPtr GlobalFree(IntPtr hMem);

        [DllImport("kernel32.dll")]
        static extern IntPtr GlobalAlloc(uint uFlags, UIntPtr dwBytes);

        [DllImport("kernel32.dll", EntryPoint = "RtlMoveMemory")]
        public static extern void CopyMemory(IntPtr dest, IntPtr src, uint count);

        /// <summary>A new fixed block with a copy of the given one (zero for zero).</summary>
        public static IntPtr CopyMemory(IntPtr src)
        {
            if (src == IntPtr.Zero) return IntPtr.Zero;
            uint size = GlobalSize(src);
            // A flag value of 0 asks for fixed memory, so the handle is also a pointer and needs
            // no GlobalLock before copying.
            IntPtr dest = GlobalAlloc(0, (UIntPtr)size);
            // If allocation fails, zero is returned and nothing is copied. On success, the caller
            // owns the new block and frees it with GlobalFree.
            if (dest != IntPtr.Zero) CopyMemory(dest, src, size);
            return dest;
        }
    }
}
