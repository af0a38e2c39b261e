using SmartProtocol.Model;
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Threading;
using System.Threading.Tasks;
using Xunit;

namespace SmartProtocol.Tests {
  /// <summary>
  /// Drives ComPortManager and DeviceManager over a socat pty pair, with the device stand-in on
  /// the other end where a test wants a device. Every wait has a timeout.
  /// </summary>
  public class DeviceTests {
    private const string NAME = "OLTS-100";
    private const string SERIAL = "SN12345";

    [Fact]
    public void ConnectReadsTheDeviceNameAndSerialNumber() {
      using (PtyPair pair = new PtyPair(true)) {
        DeviceManager device = new DeviceManager(pair.OpenPort());

        Assert.Equal(NAME, Within(10, () => device.DeviceName));
        Assert.Equal(SERIAL, Within(10, () => device.DeviceSN));
        Assert.True(Within(10, () => device.CheckConnectionToDevice()));
      }
    }

    [Fact]
    public void ImportReturnsTheDeviceReadingsInOrder() {
      using (PtyPair pair = new PtyPair(true)) {
        ComPortManager portManager = pair.OpenPort();
        DeviceManager device = new DeviceManager(portManager);
        Within(10, () => device.DeviceName);

        IList<Meranie> merania = Within(10, () => device.GetMeraniaFromDevice());

        Assert.Equal(new[] { "1/2", "3/4" }, new[] { merania[0].Pozicia, merania[1].Pozicia });
        Assert.Equal(new[] { 1310.0, 1550.0 }, new[] { merania[0].WaveLength, merania[1].WaveLength });
        Assert.Equal(new[] { 0.35, 1.25 }, new[] { merania[0].Hodnota, merania[1].Hodnota });
        Assert.Equal(2, merania.Count);
        Assert.All(merania, meranie => Assert.False(meranie.Zapisat));
        Assert.All(merania, meranie => Assert.Equal(1, meranie.SmerMerania));
        // A download with no name query before it
        Assert.Equal(2, Within(10, () => new DeviceManager(portManager).GetMeraniaFromDevice()).Count);
      }
    }

    [Fact]
    public void NoDeviceGivesNoNameAfterTheCountdown() {
      using (PtyPair pair = new PtyPair(false)) {
        DeviceManager device = new DeviceManager(pair.OpenPort());

        Assert.Equal(string.Empty, Within(10, () => device.DeviceName));
        Assert.False(Within(10, () => device.CheckConnectionToDevice()));
      }
    }

    [Fact]
    public void ATimedRequestEndsOnTheStopStringOrOnItsOwnCountdown() {
      using (PtyPair pair = new PtyPair(false))
      using (SerialPort device = new SerialPort(pair.DevicePort, 19200)) {
        device.Open();
        ComPortManager portManager = pair.OpenPort();
        string reply = NAME + "\t" + SERIAL + "\n\r";

        // Answered at once, then in two chunks a countdown tick apart
        Assert.Equal(reply, Request(portManager, device, reply));
        Assert.Equal(reply, Request(portManager, device, NAME + "\t", SERIAL + "\n\r"));
        // Answered at once, then not at all while the countdown before may still be running
        Assert.Equal(reply, Request(portManager, device, reply));
        Assert.Equal(string.Empty, Request(portManager, device));
      }
    }

    /// <summary>
    /// Sends "n" with a 5 s timeout while the test plays the device: it writes the first chunk at
    /// once and each further one 1.5 s after the one before. It has a thread of its own, so the
    /// blocked waits on pool threads do not hold back the port's events.
    /// </summary>
    private static string Request(ComPortManager iPortManager, SerialPort iDevice, params string[] iChunks) {
      Task answer = Task.Factory.StartNew(() => {
        iDevice.ReadLine();

        for (int i = 0; i < iChunks.Length; i++) {
          Thread.Sleep(i == 0 ? 0 : 1500);
          iDevice.Write(iChunks[i]);
        }
      }, TaskCreationOptions.LongRunning);
      string received = Within(10, () => iPortManager.SendDataAndWaitForResponse("n", "\n\r", 5));
      Assert.True(answer.Wait(5000), "the device did not finish its answer");
      return received;
    }

    private static T Within<T>(int iSeconds, Func<T> iCall) {
      Task<T> task = Task.Run(iCall);
      Assert.True(task.Wait(TimeSpan.FromSeconds(iSeconds)), "no answer in time");
      return task.Result;
    }

    /// <summary>
    /// A socat pty pair: the program opens one end; the stand-in, when wanted, holds the other.
    /// </summary>
    private class PtyPair : IDisposable {
      private readonly string _folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
      public readonly string DevicePort;
      private readonly string _appPort;
      private readonly Process _socat;
      private readonly Process _standIn;

      public PtyPair(bool iWithDevice) {
        Directory.CreateDirectory(_folder);
        DevicePort = Path.Combine(_folder, "dev");
        _appPort = Path.Combine(_folder, "app");
        _socat = Process.Start("socat", string.Format("pty,raw,echo=0,link={0} pty,raw,echo=0,link={1}", DevicePort, _appPort));

        for (int i = 0; i < 50 && !(File.Exists(DevicePort) && File.Exists(_appPort)); i++) {
          Thread.Sleep(100);
        }

        if (iWithDevice) {
          string readings = Path.Combine(_folder, "readings.txt");
          File.WriteAllLines(readings, new[] { "1\t2\t1310\t0.35", "3\t4\t1550\t1.25" });
          ProcessStartInfo start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true };
          foreach (string argument in new[] { Path.Combine(AppContext.BaseDirectory, "DeviceStandIn.dll"), DevicePort, NAME, SERIAL, readings }) {
            start.ArgumentList.Add(argument);
          }
          _standIn = Process.Start(start);
          Within(20, () => _standIn.StandardOutput.ReadLine());
        }
      }

      public ComPortManager OpenPort() {
        ComPortManager portManager = new ComPortManager();
        Assert.True(portManager.OpenComPort(_appPort));
        return portManager;
      }

      public void Dispose() {
        foreach (Process process in new[] { _standIn, _socat }) {
          if (process != null) {
            process.Kill();
            process.WaitForExit(5000);
          }
        }

        Directory.Delete(_folder, true);
      }
    }
  }
}
