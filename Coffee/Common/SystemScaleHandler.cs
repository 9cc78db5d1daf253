/*
 * Reads a weight from a serial-port scale and returns it as a decimal, or -1 when no reading is
 * found. Once a port yields a reading it is kept open in a static field, and later requests poll
 * only that port. Otherwise every serial port name is opened and tried in turn. Each port is
 * polled for about two seconds, and the last "=" followed by digits, dots, spaces or minus signs
 * and a "B" or "C" is parsed with invariant culture. Any exception that escapes the loop closes
 * the kept port.
 */
using System;
using Shark.Networking;
using System.IO.Ports;
using System.Threading;
using System.Text.RegularExpressions;
using System.Globalization;

namespace Coffee.Common
{
    public class SystemScaleHandler : NetworkServiceHandler<String, Decimal>
    {
        /// <summary>
        /// The port that last produced a valid reading. It is static, so all requests share it and
        /// it is reused while it stays open.
        /// </summary>
        private static SerialPort scaleConnector;

        protected override decimal Process(NetworkServiceRequestInfo<string> info)
        {
            try
            {
                String[] availablePorts;
                if (scaleConnector != null && scaleConnector.IsOpen)
                {
                    availablePorts = new String[] { scaleConnector.PortName };
                }
                else
                {
                    availablePorts = SerialPort.GetPortNames();
                }

                foreach (String port in availablePorts)
                {
                    SerialPort connector;
                    if (scaleConnector == null || !scaleConnector.IsOpen)
                    {
                        // A new port is opened only when no kept port is open. A port that fails
                        // to open is disposed and skipped.
                        connector = new SerialPort(port);
                        if (connector.IsOpen)
                        {
                            connector.Close();
                        }
                        try
                        {
                            connector.Open();
                        }
                        catch (Exception)
                        {
                            connector.Dispose();
                            continue;
                        }
                    }
                    else
                    {
                        connector = scaleConnector;
                    }

                    DateTime startTime = DateTime.UtcNow;
                    // Waits up to 2 seconds per port. While fewer than 10 bytes are buffered it
                    // sleeps 100 ms and checks again, so a silent port costs about 2 seconds
                    // before the next one is tried.
                    while (connector.IsOpen && (DateTime.UtcNow - startTime).TotalSeconds < 2)
                    {
                        if(connector.IsOpen == false)
                            break;
                        if (connector.BytesToRead < 10)
                        {
                            Thread.Sleep(100);
                            continue;
                        }

                        String data = connector.ReadExisting();
                        // RightToLeft picks the last complete reading in the buffer. For example,
                        // in "=  1.25B=  1.30B" group 1 is "  1.30", which is trimmed to 1.30.
                        Match m = Regex.Match(data, "=([0-9\\. \\-]+)(B|C)", RegexOptions.RightToLeft);
                        if (m.Success)
                        {
                            // Keeping this port makes later requests skip the scan of all ports.
                            scaleConnector = connector;
                            return Decimal.Parse(m.Groups[1].Value.Trim(' '), CultureInfo.InvariantCulture);
                        }
                   }
                    // Ports that gave no reading are closed. The kept port is left open for the
                    // next request.
                    if (connector != scaleConnector)
                    {
                        connector.Close();
                    }
                }
            }
            catch (Exception)
            {
                try
                {
                    scaleConnector.Close();
                }
                catch (Exception)
                {
                }
            }

            // -1 means no reading: no port matched in time, or an exception was caught.
            return -1;
        }
    }
}
