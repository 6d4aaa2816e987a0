// Stand-in for the two serial devices of the touch terminal, which are not here: the length
// counter (InputMode 1, a Modbus register read) and the scale (CHENInputMode 0, a stream of
// "wn…kg" frames). Each talks over the device end of a pseudo-terminal pair made by socat.
// The length and weight it holds are set from standard input, a line at a time:
// "length 12.34" or "weight 5.6".
// Run: dotnet Devices.dll COUNTER_PTY SCALE_PTY
using System.Globalization;

double length = 0, weight = 0;
var counter = new FileStream(args[0], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
var scale = new FileStream(args[1], FileMode.Open, FileAccess.ReadWrite, FileShare.ReadWrite, 1);
byte[] readRequest = { 0x01, 0x03, 0x00, 0x00, 0x00, 0x02, 0xC4, 0x0B };
byte[] clearCommand = { 0x01, 0x05, 0x00, 0x00, 0xFF, 0x00, 0x8C, 0x3A };

new Thread(() =>
{
    var received = new List<byte>();
    var buffer = new byte[64];
    int n;
    while ((n = counter.Read(buffer, 0, buffer.Length)) > 0)
    {
        received.AddRange(buffer.Take(n));
        while (received.Count >= 8)
        {
            byte[] frame = received.Take(8).ToArray();
            if (frame.SequenceEqual(readRequest))
            {
                int v = (int)Math.Round(length * 100);
                byte[] reply = { 0x01, 0x03, 0x04, (byte)(v >> 8), (byte)v, (byte)(v >> 24), (byte)(v >> 16), 0, 0 };
                ushort crc = Crc16(reply, 7);
                reply[7] = (byte)crc;
                reply[8] = (byte)(crc >> 8);
                counter.Write(reply);
                counter.Flush();
            }
            else if (frame.SequenceEqual(clearCommand))
                length = 0;
            else
            {
                received.RemoveAt(0);
                continue;
            }
            received.RemoveRange(0, 8);
        }
    }
}) { IsBackground = true }.Start();

new Thread(() =>
{
    while (true)
    {
        scale.Write(System.Text.Encoding.ASCII.GetBytes("wn" + weight.ToString("0.00", CultureInfo.InvariantCulture) + "kg\r\n"));
        scale.Flush();
        Thread.Sleep(100);
    }
}) { IsBackground = true }.Start();

string? line;
while ((line = Console.ReadLine()) != null)
{
    string[] parts = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (parts.Length == 2 && double.TryParse(parts[1], NumberStyles.Float, CultureInfo.InvariantCulture, out double value))
    {
        if (parts[0] == "length")
            length = value;
        else if (parts[0] == "weight")
            weight = value;
    }
}
Thread.Sleep(Timeout.Infinite);

// Modbus RTU check: CRC-16 with polynomial 0xA001, low byte sent first.
static ushort Crc16(byte[] data, int count)
{
    ushort crc = 0xFFFF;
    for (int i = 0; i < count; i++)
    {
        crc ^= data[i];
        for (int bit = 0; bit < 8; bit++)
            crc = (ushort)((crc & 1) != 0 ? (crc >> 1) ^ 0xA001 : crc >> 1);
    }
    return crc;
}
