// Stands in for the fibre-optic measuring device on a serial port (19200 baud, 8N1).
// Usage: DeviceStandIn PORT NAME SERIAL READINGS_FILE
// The readings file holds one reading a line: position A, position B, wavelength and value,
// tab-separated. "n" is answered with "NAME\tSERIAL\n\r"; "u" with the same reply, one line a
// reading and a closing "\n\r". It runs until it is stopped.
using System;
using System.IO;
using System.IO.Ports;
using System.Text;

const string LINE_END = "\n\r";
string nameReply = args[1] + "\t" + args[2] + LINE_END;

SerialPort port = new SerialPort(args[0], 19200, Parity.None, 8, StopBits.One);
port.Open();
Console.WriteLine("Listening on " + args[0]);

while (true) {
  string command = port.ReadLine().Trim();

  if (command == "n") {
    port.Write(nameReply);
  }
  else if (command == "u") {
    StringBuilder reply = new StringBuilder(nameReply);

    foreach (string line in File.ReadAllLines(args[3])) {
      if (line.Trim().Length > 0) {
        reply.Append(line.Trim()).Append(LINE_END);
      }
    }

    port.Write(reply.Append(LINE_END).ToString());
  }
}
