/*
 * Contract for an options page that exposes a control and title, takes a driver, and reports and
 * saves changes.
 */
using AnySerialPort.Localization;
using System.Windows.Forms;
namespace AnySerialPort.Common.Controls
{
  public interface IOptionsUI
  {
    Control Owner
    {
      get;
    }

    string Title
    {
      get;
    }

    bool IsChanged
    {
      get;
    }

    void SetDriver(Driver driver);

    void Save();
  }
}
