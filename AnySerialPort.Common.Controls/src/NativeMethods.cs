/*
 * Suspends and resumes painting of a window by its handle: BeginUpdate sends WM_SETREDRAW with 0
 * to stop redraws, and EndUpdate sends it with 1 to allow them again, so the two calls belong in
 * pairs.
 */
#region Using Directives

using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;
#endregion

namespace AnySerialPort.Common.Controls
{
		 class NativeMethods
		 {
				[System.Runtime.InteropServices.DllImport("user32.dll")]
				private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);
				
				private const int WM_SETREDRAW = 0x000B;
				
				public static void BeginUpdate (IntPtr handle)
				{
						SendMessage (handle, WM_SETREDRAW, (IntPtr)0, IntPtr.Zero);
				}
				
				public static void EndUpdate (IntPtr handle)
				{
						SendMessage (handle, WM_SETREDRAW, (IntPtr)1, IntPtr.Zero);
				}

		}
}
