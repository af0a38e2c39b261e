/*
 * Talks to the device through a ComPortManager. Command "n" returns the name and serial number
 * separated by a tab, and command "u" returns measurement rows of tab-separated position parts,
 * wavelength and value. The name and serial number are cached and fetched on first read. The full
 * name reply is kept so it can be stripped from the measurement reply.
 */
using SmartProtocol.Base;
using SmartProtocol.Model;
using System;
using System.Collections.Generic;

namespace SmartProtocol {
  public class DeviceManager {
    private const string BASIC_STOP = "\n\r";
    private const string MEASURE_STOP = "\n\r\n\r";
    private const string TAB = "\t";

    private string _deviceName = string.Empty;
    private string _deviceSN = string.Empty;
    private string _deviceNameText = string.Empty;
    private ComPortManager _portManager;

    public DeviceManager(ComPortManager iPortManager) {
      _portManager = iPortManager;
    }

    public string DeviceName {
      get {
        if (string.IsNullOrWhiteSpace(_deviceName)) {
          GetDeviceNameAndSerialNumber();
        }

        return _deviceName;
      }
    }

    public string DeviceSN {
      get {
        if (string.IsNullOrWhiteSpace(_deviceSN)) {
          GetDeviceNameAndSerialNumber();
        }

        return _deviceSN;
      }
    }

    public IList<Meranie> GetMeraniaFromDevice() {
      IList<Meranie> zoznamMerani = new List<Meranie>();

      // The name reply to remove below is known only after a name query.
      if (string.IsNullOrEmpty(_deviceNameText)) {
        GetDeviceNameAndSerialNumber();
      }

      // With -1 there is no timeout, and the call waits until the reply ends with two stop pairs.
      string merania = _portManager.SendDataAndWaitForResponse("u", MEASURE_STOP, -1);

      merania = merania.Replace(_deviceNameText, string.Empty);
      string[] meranieTmp = merania.Split(new string[] { BASIC_STOP }, StringSplitOptions.RemoveEmptyEntries);
      string[] meranieDetail;

      foreach (string item in meranieTmp) {
        // Each row needs at least four tab-separated fields. For "A\tB\t550\t1.2", Pozicia is
        // "A/B", and numbers that do not parse become 0.
        meranieDetail = item.Split(new string[] { TAB }, StringSplitOptions.None);

        zoznamMerani.Add(new Meranie() {
          Pozicia = string.Format("{0}/{1}", meranieDetail[0], meranieDetail[1]),
          WaveLength = Helpers.GetDouble(meranieDetail[2], 0),
          Hodnota = Helpers.GetDouble(meranieDetail[3], 0)
        });
      }

      return zoznamMerani;
    }

    public bool CheckConnectionToDevice() {
      try {
        GetDeviceNameAndSerialNumber();
      }
      catch (Exception) {
        _deviceName = string.Empty;
        _deviceSN = string.Empty;
      }

      // The device counts as connected only when a non-blank serial number was read.
      return !string.IsNullOrWhiteSpace(_deviceSN);
    }

    private void GetDeviceNameAndSerialNumber() {
      // Waits about five seconds at most; on timeout the reply may be empty or partial.
      string deviceNameText = _portManager.SendDataAndWaitForResponse("n", BASIC_STOP, 5);
      _deviceNameText = deviceNameText;

      try {
        // For "Dev\t123\n\r", the name is "Dev" and the serial "123". With no tab, IndexOf gives
        // -1, Substring throws, and both are cleared.
        _deviceName = deviceNameText.Substring(0, deviceNameText.IndexOf(TAB)).Replace(BASIC_STOP, string.Empty);
        _deviceSN = deviceNameText.Substring((deviceNameText.IndexOf(TAB) + 1), deviceNameText.Length - deviceNameText.IndexOf(TAB) - 1).Replace(BASIC_STOP, string.Empty);
      }
      catch (Exception) {
        _deviceName = string.Empty;
        _deviceSN = string.Empty;
      }
    }
  }
}
