/*
 * Runs the game as a test fixture. The constructor captures console output, opens a loopback
 * TcpListener, creates GameControl aimed at it, runs one engine frame and then accepts the game's
 * connection as peer. Tests drive later frames with Until or Frames, read what the game sent with
 * Read, and build server packets with Packet. Read and Packet share one framing: a 4-byte
 * big-endian body length, a 2-byte protocol, two more header bytes, then the body.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// The scene as the engine starts it: GameControl on its object, its first frame run, and a
// loopback listener of the test's own standing in for the game server.
public class Scene : IDisposable
{
    public readonly TcpListener server = new TcpListener(IPAddress.Loopback, 0);
    public Socket peer;
    readonly StringWriter log = new StringWriter();
    /// <summary>
    /// Taken before the constructor redirects Console, so Dispose can put the real output back.
    /// </summary>
    readonly TextWriter console = Console.Out;

    public Scene(bool listen = true, string resourceUrl = null)
    {
        Console.SetOut(TextWriter.Synchronized(log));
        server.Start();
        // With listen false the listener stops again before the game connects, so nothing on the
        // test side accepts and peer stays null.
        if (!listen)
        {
            server.Stop();
        }
        GameControl control = new GameObject("GameControl").AddComponent<GameControl>();
        control.host = "127.0.0.1";
        control.port = ((IPEndPoint)server.LocalEndpoint).Port;
        control.resourceUrl = resourceUrl;
        Engine.Step(0);
        if (listen)
        {
            // Blocks until the game's connection is queued; the receive timeout makes a stalled
            // Read throw instead of hanging.
            peer = server.AcceptSocket();
            peer.ReceiveTimeout = 5000;
        }
    }

    public string Log { get { return log.ToString(); } }

    public NetWorkManager Net { get { return ManagerBase<NetWorkManager>.instance; } }

    public void Until(Func<bool> done)
    {
        Stopwatch clock = Stopwatch.StartNew();
        while (!done())
        {
            // A failed assert throws, so a condition that never holds ends the test after about
            // five seconds of frames.
            Assert.True(clock.ElapsedMilliseconds < 5000, "timed out");
            Engine.Step(0.02f);
            Thread.Sleep(5);
        }
    }

    public void Frames(int count)
    {
        for (int i = 0; i < count; i++)
        {
            Engine.Step(0.02f);
            Thread.Sleep(5);
        }
    }

    // One packet as the listener reads it: the header and body, whole.
    public byte[] Read(Socket from = null)
    {
        byte[] header = ReadFull(from ?? peer, 8);
        // Example: header bytes 00 00 00 05 give a 5-byte body and a 13-byte packet.
        int length = header[0] << 24 | header[1] << 16 | header[2] << 8 | header[3];
        byte[] packet = new byte[8 + length];
        Buffer.BlockCopy(header, 0, packet, 0, 8);
        Buffer.BlockCopy(ReadFull(from ?? peer, length), 0, packet, 8, length);
        return packet;
    }

    static byte[] ReadFull(Socket socket, int count)
    {
        byte[] buffer = new byte[count];
        for (int read = 0; read < count; )
        {
            // Receive can return fewer bytes than asked, so this loops; 0 means the game closed
            // the connection.
            int n = socket.Receive(buffer, read, count - read, SocketFlags.None);
            Assert.True(n > 0, "closed");
            read += n;
        }
        return buffer;
    }

    // A packet from the server: big-endian numbers, a string as a 2-byte length and UTF-8.
    public static byte[] Packet(short protocol, params object[] values)
    {
        List<byte> body = new List<byte>();
        foreach (object v in values)
        {
            // Values must be boxed as the exact type: an int literal becomes 4 bytes. Example:
            // Packet(105, "ab") gives 00 00 00 04, 00 69, 00 00, then 00 02 61 62.
            if (v is byte) body.Add((byte)v);
            else if (v is short) body.AddRange(BigEndian((short)v, 2));
            else if (v is int) body.AddRange(BigEndian((int)v, 4));
            else if (v is long) body.AddRange(BigEndian((long)v, 8));
            else
            {
                byte[] s = Encoding.UTF8.GetBytes((string)v);
                body.AddRange(BigEndian(s.Length, 2));
                body.AddRange(s);
            }
        }
        List<byte> packet = new List<byte>(BigEndian(body.Count, 4));
        packet.AddRange(BigEndian(protocol, 2));
        packet.AddRange(BigEndian(0, 2));
        packet.AddRange(body);
        return packet.ToArray();
    }

    static byte[] BigEndian(long value, int size)
    {
        byte[] b = new byte[size];
        // Fills from the last byte back and keeps the low size bytes of value: 258 in 2 bytes is
        // 01 02.
        for (int i = size - 1; i >= 0; i--, value >>= 8)
        {
            b[i] = (byte)value;
        }
        return b;
    }

    public void Dispose()
    {
        Engine.Quit();
        if (peer != null)
        {
            peer.Close();
        }
        server.Stop();
        // Restored last, so output written during Quit still lands in Log.
        Console.SetOut(console);
    }
}
