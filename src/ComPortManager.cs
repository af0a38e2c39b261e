using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO.Ports;
using System.Text;
using System.Threading;
using System.Management;

namespace SmartProtocol {
  /// <summary>
  /// Runs one request and response at a time over a single serial port, with an optional timeout
  /// counted in seconds.
  /// </summary>
  public class ComPortManager {
    private StringBuilder _receivedData = new StringBuilder();
    private BackgroundWorker _bWorker;

    private SerialPort _port;
    private ManualResetEvent _signalEvent;
    private string _stopText;
    private int _waitTime = -1;
    private bool _waitForResponse;

    public IList<string> GetPortNames() {
      IList<string> ports = GetActivePortNames();
      if (ports != null && ports.Count > 0) {
        return ports;
      }

      // Falls back to the system port list when the WMI query finds nothing or fails.
      return SerialPort.GetPortNames();
    }

    public bool OpenComPort(string iPortName) {
      bool succefull = false;

      SerialPort comPort = new SerialPort(iPortName);
      comPort.BaudRate = 19200;
      comPort.DataBits = 8;
      comPort.Parity = Parity.None;
      // The port is fixed at 19200 baud, 8 data bits, no parity. The port opened before is closed
      // first, so choosing it again later finds it free; Open throws when the port is busy or
      // missing.
      CloseActivePort();
      comPort.Open();

      if (comPort.IsOpen) {
        _port = comPort;
        _port.DataReceived += port_DataReceived;
        succefull = true;
      }

      return succefull;
    }

    /// <summary>
    /// Blocks the caller until the reply ends with the stop string or, when the wait time is not
    /// -1, the countdown ends before any reply. With -1 the call waits for the stop string only.
    /// </summary>
    public string SendDataAndWaitForResponse(string iData, string iStopString, int iWaitTime) {
      string receivedData = string.Empty;
      _stopText = iStopString;
      _waitTime = iWaitTime;
      _signalEvent = new ManualResetEvent(false);
      // Each call has a worker of its own that is handed this call's event, so a countdown still
      // running from the call before neither ends this one nor keeps it from being timed.
      _bWorker = new BackgroundWorker() { WorkerSupportsCancellation = true };
      _bWorker.DoWork += _bWorker_DoWork;

      if (_waitTime != -1) {
        _bWorker.RunWorkerAsync(_signalEvent);
      }

      // Clears stale data before writing, because replies are collected only while the wait flag
      // is set.
      _receivedData.Clear();
      _waitForResponse = true;
      _port.WriteLine(iData);
      _signalEvent.WaitOne();
      _signalEvent.Reset();
      _waitForResponse = false;

      receivedData = _receivedData.ToString();
      _receivedData.Clear();
      return receivedData;
    }

    /// <summary>
    /// Ticks once a second; 5 gives a timeout of about five seconds. Cancellation exits the loop
    /// without setting the event.
    /// </summary>
    private void _bWorker_DoWork(object sender, DoWorkEventArgs e) {
      BackgroundWorker worker = sender as BackgroundWorker;

      for (int i = 1; i <= _waitTime; i++) {
        Console.WriteLine("backWork " + i.ToString());

        if (worker.CancellationPending) {
          e.Cancel = true;
          break;
        }
        Thread.Sleep(1000);
      }

      if (!worker.CancellationPending) {
        ((ManualResetEvent)e.Argument).Set();
      }
    }

    public void CloseActivePort() {
      if (_port != null) {
        _port.Close();
      }
    }

    private IList<string> GetActivePortNames() {
      List<string> list = new List<string>();
      ManagementObjectSearcher searcher;

      try {
        searcher =
            new ManagementObjectSearcher("root\\WMI",
            "SELECT * FROM MSSerial_PortName");

        foreach (ManagementObject queryObj in searcher.Get()) {
          Console.WriteLine("InstanceName: {0}", queryObj["InstanceName"]);
          Console.WriteLine("PortName: {0}", queryObj["PortName"]);
          list.Add(queryObj["PortName"].ToString());
        }
      }
      catch (ManagementException) {
        // WMI class may not exist...
      }

      return list;
    }

    private void port_DataReceived(object sender, SerialDataReceivedEventArgs e) {
      if (!_waitForResponse) {
        return;
      }

      string data = _port.ReadExisting();
      _receivedData.Append(data);
      // Any incoming data cancels the countdown, so after the first chunk the call waits for the
      // stop string alone.
      _bWorker.CancelAsync();

      // A short chunk may only complete the stop string together with earlier data, so the whole
      // buffer is checked then.
      if (data.Length < _stopText.Length) {
        data = _receivedData.ToString();

        if (data.Length < _stopText.Length) {
          return;
        }
      }

      if (data.Substring(data.Length - _stopText.Length) == _stopText) {
        _signalEvent.Set();
      }
    }
  }
}
