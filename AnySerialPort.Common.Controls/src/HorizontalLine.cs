using System.Drawing;
using System.Windows.Forms;

namespace AnySerialPort.Common.Controls
{
  /// <summary>
  /// A 2-pixel etched line that separates groups of controls in a dialog. It never takes focus.
  /// </summary>
  public class HorizontalLine : Control
  {
    public HorizontalLine()
    {
      TabStop = false;
      SetStyle(ControlStyles.Selectable, false);
      SetStyle(ControlStyles.ResizeRedraw, true);
    }

    protected override void OnPaint(PaintEventArgs e)
    {
      ControlPaint.DrawBorder3D(e.Graphics, 0, 0, Width, 2, Border3DStyle.Etched, Border3DSide.Top);
      base.OnPaint(e);
    }
  }
}
