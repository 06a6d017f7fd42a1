/*
 * Declares Win32 imports for peeking at the window message queue and for reading the
 * high-resolution performance counter and its tick frequency.
 */
using System;
using System.Runtime.InteropServices;
using System.Security;

namespace Hexcentric
{
	public class NativeMethods
	{
		/// <summary>
		/// Field order follows the native MSG layout, because PeekMessage fills this struct field
		/// by field in that order.
		/// </summary>
		public struct Message
		{
			public IntPtr hWnd;
			public uint msg;
			public IntPtr wParam;
			public IntPtr lParam;
			public uint time;
			public System.Drawing.Point p;
		}

		[System.Security.SuppressUnmanagedCodeSecurity]
		[DllImport("User32.dll", CharSet=CharSet.Auto)]
		public static extern bool PeekMessage(out Message msg, IntPtr hWnd, 
			uint messageFilterMin, uint messageFilterMax, uint flags);

		[SuppressUnmanagedCodeSecurity]
		[DllImport("kernel32")]
		public extern static bool QueryPerformanceFrequency(ref long PerformanceFrequency);


		/// <summary>
		/// Dividing a counter difference by the frequency value gives elapsed seconds.
		/// </summary>
		[SuppressUnmanagedCodeSecurity]
		[DllImport("kernel32")]
		public extern static bool QueryPerformanceCounter(ref long PerformanceCount);
	}
}
