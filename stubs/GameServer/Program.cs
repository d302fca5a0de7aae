// Stand-in for the game server: listens on this machine at the port its command line gives,
// prints each packet that it reads (protocol id, account id, body length) and sends it back.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

/// <summary>
/// Reads each 8-byte big-endian header (body length, then protocol and account as signed 16-bit
/// values), then the body, and echoes both back unchanged; a short read closes that client.
/// </summary>
class Program
{
    static void Main(string[] args)
    {
        TcpListener listener = new TcpListener(IPAddress.Loopback, int.Parse(args[0]));
        listener.Start();
        Console.WriteLine("GameServer listening on " + listener.LocalEndpoint);
        while (true)
        {
            TcpClient client = listener.AcceptTcpClient();
            new Thread(() => Serve(client)) { IsBackground = true }.Start();
        }
    }

    static void Serve(TcpClient client)
    {
        using (client)
        {
            NetworkStream stream = client.GetStream();
            byte[] header = new byte[8];
            while (ReadFull(stream, header, 8))
            {
                int length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
                int protocol = (short)(header[4] << 8 | header[5]);
                int account = (short)(header[6] << 8 | header[7]);
                byte[] packet = new byte[8 + length];
                Buffer.BlockCopy(header, 0, packet, 0, 8);
                byte[] body = new byte[length];
                if (!ReadFull(stream, body, length))
                {
                    break;
                }
                Buffer.BlockCopy(body, 0, packet, 8, length);
                Console.WriteLine("packet protocol " + protocol + " account " + account + " length " + length);
                stream.Write(packet, 0, packet.Length);
            }
        }
        Console.WriteLine("GameServer: client closed");
    }

    static bool ReadFull(NetworkStream stream, byte[] buffer, int count)
    {
        int read = 0;
        while (read < count)
        {
            int n = stream.Read(buffer, read, count - read);
            if (n <= 0)
            {
                return false;
            }
            read += n;
        }
        return true;
    }
}
