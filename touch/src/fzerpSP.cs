using System;
using System.Collections.Generic;
using System.IO.Ports;
using System.Linq;
using System.Text;
using System.Threading;

namespace touch
{
    /// <summary>
    /// The serial ports of the length counter (码表) and the scale (秤). Their names and speeds
    /// come from touch.ini; a port that can't be opened is logged and left closed, and every call
    /// on it then answers as if nothing came.
    /// </summary>
    public class fzerpSP
    {
        IniFile ini = new IniFile("./touch.ini");
        SerialPort mabiao;
        SerialPort chen;

        public void initMabiao()
        {
            mabiao = open(ini.readIni("mabiaoPort", "/dev/ttyS0"), ini.readIni("mabiaoBaudRate", "9600"));
        }

        public void initChen()
        {
            chen = open(ini.readIni("chenPort", "/dev/ttyS1"), ini.readIni("chenBaudRate", "9600"));
        }

        private SerialPort open(string name, string baudRate)
        {
            try
            {
                var port = new SerialPort(name, Convert.ToInt32(baudRate), Parity.None, 8, StopBits.One);
                port.ReadTimeout = 500;
                port.WriteTimeout = 500;
                port.Open();
                return port;
            }
            catch (Exception ex)
            {
                Commons.WriteLog("串口" + name + "打不开:" + ex.Message);
                return null;
            }
        }

        /// <summary>Writes a request to the counter: hex bytes such as "01 03 00 00" when isHex, else the text.</summary>
        public string SendDataAsync(string text, bool isHex)
        {
            write(mabiao, isHex ? strToHexByte(text) : Encoding.ASCII.GetBytes(text));
            return "";
        }

        /// <summary>
        /// What the counter answered: spaced hex in the binary modes, text in InputMode 0, "-1"
        /// when nothing came.
        /// </summary>
        public string Com_DataReceived2(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] reply = read(mabiao, 300);
            if (reply.Length == 0)
                return "-1";
            return ini.readIni("InputMode", "1") == "0" ? Encoding.ASCII.GetString(reply) : toHex(reply);
        }

        public void SendChenData(string text)
        {
            write(chen, Encoding.ASCII.GetBytes(text));
        }

        /// <summary>
        /// What the scale sent since the last call: spaced hex in CHENInputMode 5, else text, cut
        /// to the last whole line where the scale ends its frames with a line break. "" when
        /// nothing came.
        /// </summary>
        public string chen_DataReceived(object sender, SerialDataReceivedEventArgs e)
        {
            byte[] data = read(chen, 0);
            if (data.Length == 0)
                return "";
            if (ini.readIni("CHENInputMode", "0") == "5")
                return toHex(data);
            string text = Encoding.ASCII.GetString(data);
            List<string> lines = text.Split('\r', '\n').ToList();
            if (lines.Count == 1)
                return text;
            lines.RemoveAt(lines.Count - 1);
            return lines.LastOrDefault(l => l != "") ?? "";
        }

        /// <summary>"01 03 0A" → {0x01, 0x03, 0x0A}; spaces are ignored; text that is not hex gives no bytes.</summary>
        public byte[] strToHexByte(string hexString)
        {
            hexString = hexString.Replace(" ", "");
            byte[] bytes = new byte[hexString.Length / 2];
            for (int i = 0; i < bytes.Length; i++)
                if (hexString.Length % 2 != 0 || !byte.TryParse(hexString.Substring(i * 2, 2), System.Globalization.NumberStyles.HexNumber, null, out bytes[i]))
                    return new byte[0];
            return bytes;
        }

        private static string toHex(byte[] data)
        {
            return BitConverter.ToString(data).Replace("-", " ");
        }

        private static void write(SerialPort port, byte[] data)
        {
            if (port == null || !port.IsOpen || data.Length == 0)
                return;
            lock (port)
            {
                port.DiscardInBuffer();
                port.Write(data, 0, data.Length);
            }
        }

        /// <summary>Waits up to wait ms for the first byte, then reads until the line is quiet.</summary>
        private static byte[] read(SerialPort port, int wait)
        {
            var data = new List<byte>();
            if (port == null || !port.IsOpen)
                return data.ToArray();
            lock (port)
            {
                for (int waited = 0; port.BytesToRead == 0 && waited < wait; waited += 10)
                    Thread.Sleep(10);
                while (port.BytesToRead > 0)
                {
                    byte[] chunk = new byte[port.BytesToRead];
                    data.AddRange(chunk.Take(port.Read(chunk, 0, chunk.Length)));
                    Thread.Sleep(30);
                }
            }
            return data.ToArray();
        }
    }
}
