// Stand-in for the USB notification library (UsbManagement) that MainWindowVM uses, with only the
// members it calls. On Windows it reports a removed device: an invisible top-level window receives
// the WM_DEVICECHANGE broadcast with DBT_DEVICEREMOVECOMPLETE and StateChanged is raised on the UI
// thread that created the manager.
using System;
using System.Windows.Interop;

namespace UsbManagement {
  public enum UsbStateChange {
    Removed
  }

  public class UsbStateChangedEventArgs : EventArgs {
    public UsbStateChangedEventArgs(UsbStateChange iState) {
      State = iState;
    }

    public UsbStateChange State { get; private set; }
  }

  public delegate void UsbStateChangedEventHandler(UsbStateChangedEventArgs e);

  public class UsbManager {
    private const int WM_DEVICECHANGE = 0x0219;
    private const int DBT_DEVICEREMOVECOMPLETE = 0x8004;

    private HwndSource _source;

    public event UsbStateChangedEventHandler StateChanged;

    public UsbManager() {
      // Window style 0 gives a hidden top-level window; a message-only window gets no broadcasts.
      HwndSourceParameters parameters = new HwndSourceParameters("UsbManager");
      parameters.WindowStyle = 0;
      _source = new HwndSource(parameters);
      _source.AddHook(WndProc);
    }

    private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled) {
      UsbStateChangedEventHandler handler = StateChanged;

      if (msg == WM_DEVICECHANGE && wParam.ToInt64() == DBT_DEVICEREMOVECOMPLETE && handler != null) {
        handler(new UsbStateChangedEventArgs(UsbStateChange.Removed));
      }

      return IntPtr.Zero;
    }
  }
}
