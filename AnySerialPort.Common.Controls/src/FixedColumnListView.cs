/*
 * Shows a details-view, full-row-select list whose column widths the user cannot change by hand.
 * The list itself vetoes header drag-resize notifications. After creation it subclasses its native
 * header window to swallow cursor changes and double-clicks. That subclass is attached on
 * WM_CREATE and released on WM_DESTROY.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;
namespace AnySerialPort.Common.Controls
{
  public class FixedColumnListView : ListView
  {
    private const int WM_CREATE = 0x1;
    private const int WM_DESTROY = 0x2;
    private const int WM_SETCURSOR = 0x20;
    private const int WM_NOTIFY = 0x4E;
    private const int WM_LBUTTONDBLCLICK = 0x203;
    private const int LVM_GETHEADER = 0x101F;
    private const int HDN_FIRST = -300;
    private const int HDN_BEGINTRACK = (HDN_FIRST - 26);

    private HeaderWindow mHeader;


    [DllImport("user32.dll")]
    private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wp, IntPtr lp);

    private struct NMHDR
    {
      public IntPtr hWndFrom;
      public IntPtr idFrom;
      public int code;
    }

    public FixedColumnListView()
    {
      View = View.Details;
      FullRowSelect = true;
    }

    protected override void WndProc(ref System.Windows.Forms.Message m)
    {
      if (m.Msg == WM_DESTROY)
      {
        if (mHeader != null) mHeader.ReleaseHandle();
        mHeader = null;
      }
      if (m.Msg == WM_NOTIFY)
      {
        NMHDR hdr = (NMHDR)m.GetLParam(typeof(NMHDR));
        if (hdr.code == HDN_BEGINTRACK)
        {
          // A nonzero result to HDN_BEGINTRACK cancels the column drag before it starts.
          m.Result = (IntPtr)1;
          return;
        }
      }
      base.WndProc(ref m);

      if (m.Msg == WM_CREATE)
      {
        IntPtr hdr = SendMessage(Handle, LVM_GETHEADER, IntPtr.Zero, IntPtr.Zero);
        // Reattach only when the header handle differs, as after handle recreation; an existing
        // subclass is released first.
        if (mHeader == null || mHeader.Handle != hdr)
        {
          if (mHeader != null) mHeader.ReleaseHandle();
          else mHeader = new HeaderWindow();
          mHeader.AssignHandle(hdr);
        }
      }
    }


    private class HeaderWindow : NativeWindow
    {
      protected override void WndProc(ref System.Windows.Forms.Message m)
      {

        if (m.Msg == WM_SETCURSOR)
        {
          // Reporting the cursor as set, skipping default handling, keeps the divider resize
          // cursor from showing.
          m.Result = (IntPtr)1;
        }
        else if (m.Msg == WM_LBUTTONDBLCLICK)
        {
          // Dropped unhandled, so a double-click on a divider cannot auto-size a column.
          return;
        }
        else
          base.WndProc(ref m);
      }
    }
  }
}
