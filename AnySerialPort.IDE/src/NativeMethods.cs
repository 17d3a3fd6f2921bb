/*
 * Wraps user32 calls that read and set a window's scrollbar positions and switch its redrawing off
 * and on. CodeEditor uses the vertical position to map panel rows to lines and brackets batch
 * recoloring with BeginUpdate and EndUpdate.
 */
using System;
using System.Runtime.InteropServices;

namespace AnySerialPort.IDE
{
	internal class NativeMethods
	{

		const int SB_HORZ = 0;
		const int SB_VERT = 1;
		const int SB_THUMBPOSITION = 4;
		const int WM_HSCROLL = 276; // Horizontal scroll 
		const int WM_VSCROLL = 277; // Vertical scroll 
		const int WM_SETREDRAW = 0x000B;

		[DllImport("user32.dll", CharSet=CharSet.Auto)]
		static extern int GetScrollPos(int hWnd, int nBar);

		[DllImport("user32.dll")]
		static extern int SetScrollPos(IntPtr hWnd, int nBar, int nPos, bool bRedraw);

		[DllImport("user32.dll")]
		static extern bool PostMessageA(IntPtr hWnd, int msg, int wParam, int lParam);
		
		[DllImport("user32.dll")]
		static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam,IntPtr lParam);
		
		public static int GetHScrollPos(IntPtr handle) {
			return GetScrollPos((int)handle, SB_HORZ);
		}

		/// <summary>
		/// SetScrollPos only moves the thumb, so WM_HSCROLL is posted to make the control scroll
		/// its content too. The low word holds SB_THUMBPOSITION and the high word holds the
		/// position: pos 5 gives 4 + 0x50000.
		/// </summary>
		public static void SetHScrollPos(IntPtr handle, int pos) {
			SetScrollPos(handle, SB_HORZ, pos, true);
			PostMessageA(handle, WM_HSCROLL, SB_THUMBPOSITION + 0x10000 * pos, 0);
		}

		public static int GetVScrollPos(IntPtr handle) {
			return GetScrollPos((int)handle, SB_VERT);
		}


		/// <summary>
		/// Same as SetHScrollPos, for the vertical bar and WM_VSCROLL.
		/// </summary>
		public static void SetVScrollPos(IntPtr handle, int pos) {
			SetScrollPos(handle, SB_VERT, pos, true);
			PostMessageA(handle, WM_VSCROLL, SB_THUMBPOSITION + 0x10000 * pos, 0);
		}

		/// <summary>
		/// WM_SETREDRAW with 0 stops the window from repainting until EndUpdate.
		/// </summary>
		public static void BeginUpdate(IntPtr handle) {
			SendMessage(handle,WM_SETREDRAW,new IntPtr(0),IntPtr.Zero);
		}
		/// <summary>
		/// Turns redraw back on but does not repaint by itself, so callers follow it with
		/// Invalidate.
		/// </summary>
		public static void EndUpdate(IntPtr handle) {
			SendMessage(handle,WM_SETREDRAW,new IntPtr(1),IntPtr.Zero);
		}
	}
}
