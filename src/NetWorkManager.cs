/*
 * Runs the game's TCP link and a simple HTTP POST helper. ConnectSocket opens a blocking
 * connection, starts a 30-second heartbeat, and starts a background thread that splits the
 * incoming stream into length-prefixed packets. Each packet becomes a ReceiveParse, queued in
 * receiveList under a lock. Update on the main thread takes one queued packet per call, raises an
 * event keyed by its protocol id so handlers can read it through GetReceive, and then drops it.
 * The wait pool tracks protocol ids a caller awaits and runs one success or failure callback when
 * the last is answered or rejected.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Net;
using System.Net.Sockets;
using System.Threading;
public class NetWorkManager : ManagerBase<NetWorkManager>, ManagerInterface
{
    public Socket client;
    const int BUFFER_SIZE = 65536;
    Thread receiveThread;
    /// <summary>
    /// Filled by the receive thread and drained by Update on the main thread; both sides lock on
    /// the list.
    /// </summary>
    List<ReceiveParse> receiveList = new List<ReceiveParse>();
    /// <summary>
    /// Protocol ids still awaited; an id added twice needs two answers before the pool empties.
    /// </summary>
    public List<short> waitPool = new List<short>();
    /// <summary>
    /// Only one right/wrong callback pair is held, so a later AddPool call replaces the earlier
    /// pair.
    /// </summary>
    EventDispatcher.eventHandler waitRight;
    EventDispatcher.eventHandler waitWrong;
    const short CM_HEART = 101;
    const int HeartInterval = 30;

    public const int EVENT_NETCONNECTED = -10001;
    public const int EVENT_HTTPRECEIVE = -10004;
    public const int EVENT_POOL_HAVE = -10005;
    public const int EVENT_POOL_NONE = -10006;
    public const int EVENT_POOL_WRONG = -10007;

    public const short SM_SERVER_CLOSE = 30003;
    /// <summary>
    /// Protocol id of the server's error reply, whose body carries a language code and the protocol
    /// id that failed.
    /// </summary>
    public const short SM_PROTOCOL = 20000;

    public NetWorkManager()
    {
    }
    public void Init()
    {
        this.AddEvent(NetWorkManager.SM_SERVER_CLOSE, this.ServerClose, true);
    }
    void ServerClose(params object[] obj)
    {
        DisConnect(2);
    }
    //初始化socket
    public void ConnectSocket(string host, int port)
    {
        // Any existing socket is torn down first, which also clears the wait pool and all events
        // through DisConnect.
        if (client != null)
        {
            DisConnect(0);
        }

        IPAddress ip;
        bool isIP = IPAddress.TryParse(host, out ip);
        // Host names go through DNS and the first returned address is used; the socket then takes
        // that address's family.
        if (!isIP)
        {
            IPHostEntry entry = Dns.GetHostEntry(host);
            ip = entry.AddressList[0];
        }

        client = new Socket(ip.AddressFamily, SocketType.Stream, ProtocolType.Tcp);
        IPEndPoint point = new IPEndPoint(ip, port);
        try
        {
            // Connect blocks the calling thread until it succeeds or throws. On failure the socket
            // is discarded and the connect panel is told of the timeout.
            client.Connect(point);
        }
        catch (Exception E)
        {
            Debug.Log(E);
            DCAgent.reportError("连接游戏服务器错误!", E.Message);
            client.Close();
            client = null;
            UIBase<ConnectPanel>.instance.TimeOut();
            return;
        }

        if (client.Connected)
        {
            DoEvent(EVENT_NETCONNECTED);

            NetData.Connected = true;
            // The IsInvoking check keeps a reconnect from stacking a second heartbeat.
            // InvokeRepeating counts in seconds, so the first beat goes out 30 seconds after
            // connecting.
            if (!IsInvoking("HeartSend"))
            {
                InvokeRepeating("HeartSend", HeartInterval, HeartInterval);
            }
            // The socket is passed as the thread argument, so the loop keeps reading the socket it
            // started with even after client is replaced.
            receiveThread = new Thread(new ParameterizedThreadStart(this.ReceiveLoop));
            receiveThread.IsBackground = true;
            receiveThread.Start(client);
        }
    }

    void HeartSend()
    {
        if (client == null)
        {
            CancelInvoke("HeartSend");
            return;
        }
        // A heartbeat carries only the 8-byte header, and with save left true each one also
        // becomes SendPackage.saveSend.
        SendPackage send = new SendPackage(CM_HEART);
        send.Send();
    }

    //断开连接
    //type：0手动断开；1服务器断开;2被挤下线;3第三方验证错误
    public void DisConnect(byte type = 0)
    {
        // All link state is cleared first, then any open connect panel and message box are closed.
        // Only types 1 to 3 open a new box; type 0 shows nothing.
        waitPool.Clear();

        if (receiveThread != null)
        {
            receiveThread = null;
        }

        //如果Socket存在则关闭socket
        if (client != null)
        {
            client.Close();
            client = null;
        }

        NetData.Connected = false;

        ClearEvent();

        if (UIBase<ConnectPanel>.instance != null && UIBase<ConnectPanel>.instance.IsShow())
        {
            UIBase<ConnectPanel>.instance.ButtonClose();
        }
        if (UIBase<GameUIMessageBox>.instance != null)
        {
            UIBase<GameUIMessageBox>.instance.ButtonClose();
        }

        if (type == 1)
        {
            // Type 1 offers a reconnect through AutoConnect; types 2 and 3 both return the player
            // to login through FocusQuit.
            UIBase<GameUIMessageBox>.instance.ShowMessageBox(GameYTools.GetLanguage(-20144), AutoConnect);
        }
        else if (type == 2)
        {
            UIBase<GameUIMessageBox>.instance.ShowMessageBox(GameYTools.GetLanguage(-20161), FocusQuit);
        }
        else if (type == 3)
        {
            UIBase<GameUIMessageBox>.instance.ShowMessageBox(GameYTools.GetLanguage(-20162), FocusQuit);
        }
    }

    /// <summary>
    /// 自动重连
    /// </summary>
    void AutoConnect()
    {
        // Outside the login state the login UI reconnects in place; in the login state the login
        // scene is loaded again.
        if (GameData.gameState != GameY.GameState.Login)
        {
            UIBase<GameUILogin>.instance.ReConnect();
        }
        else
        {
            GameControl.instance.LoadScene(GameY.GameState.Login);
        }
    }

    void FocusQuit()
    {
        GameControl.instance.LoadScene(GameY.GameState.Login);
    }

    void OnApplicationQuit()
    {
        this.DisConnect();
    }

    ///***************************以上是网络连接相关
    //断开连接后Receive会抛出异常，线程在此结束
    void ReceiveLoop(object receiveClient)
    {
        try
        {
            ReceiveSocket((Socket)receiveClient);
        }
        catch (Exception E)
        {
            Debug.Log(E);
        }
    }

    /// <summary>
    /// Reassembles packets from the stream. Each packet has an 8-byte header whose first 4 bytes
    /// are a big-endian body length that leaves out the header. start_pos is -1 between packets and
    /// otherwise marks the open packet's header, end_pos is how far parsing has reached, and
    /// tmp_recv_size is how many bytes the buffer holds. While a packet is open, packet_size is how
    /// many body bytes are still missing.
    /// </summary>
    void ReceiveSocket(Socket receiveClient)
    {
        //这里是接收的数据
        byte[] tmp_recvBytes = new byte[256 * 512];
        //这里是套接字每次接收的数据
        byte[] tmp_recvBuffer = new byte[BUFFER_SIZE];
        //记录收到数据包开始的游标位置
        long start_pos = -1;
        //记录该数据包的字节数
        long packet_size = 0;
        //记录收到的数据缓存游标位置
        long end_pos = 0;
        //记录一次接收的数据长度
        long tmp_recv_size = 0;

        while (true)
        {
            // More data is read only when everything buffered is consumed, or when no packet is
            // open and fewer than 8 header bytes remain. Otherwise buffered packets are parsed
            // without blocking.
            if (end_pos == tmp_recv_size || (start_pos == -1 && tmp_recv_size - end_pos < 8))
            {
                int recvLength = receiveClient.Receive(tmp_recvBuffer, tmp_recvBuffer.Length, 0);
                if (recvLength <= 0)
                {
                    return;
                }
                // With no packet open and nothing left over, the buffer simply restarts at offset
                // 0.
                if (start_pos == -1 && end_pos == tmp_recv_size)
                {
                    end_pos = 0;
                    tmp_recv_size = 0;
                }
                else
                {
                    //把还未处理完的数据移到缓存开头
                    long keep_pos = start_pos >= 0 ? start_pos : end_pos;
                    // Unparsed bytes, from the open packet's header or else from end_pos, move to
                    // offset 0 and every cursor moves back by the same amount. For example, 3
                    // leftover header bytes at 100..102 move to 0..2 and end_pos goes from 100 to
                    // 0.
                    if (keep_pos > 0)
                    {
                        Buffer.BlockCopy(tmp_recvBytes, (int)keep_pos, tmp_recvBytes, 0, (int)(tmp_recv_size - keep_pos));
                        tmp_recv_size -= keep_pos;
                        end_pos -= keep_pos;
                        if (start_pos >= 0)
                        {
                            start_pos = 0;
                        }
                    }
                }

                // The buffer doubles, or grows to exactly fit if doubling is not enough, so a
                // packet larger than 131072 bytes can still be assembled.
                if (tmp_recv_size + recvLength > tmp_recvBytes.Length)
                {
                    byte[] larger = new byte[Math.Max((long)tmp_recvBytes.Length * 2, tmp_recv_size + recvLength)];
                    Buffer.BlockCopy(tmp_recvBytes, 0, larger, 0, (int)tmp_recv_size);
                    tmp_recvBytes = larger;
                }

                Buffer.BlockCopy(tmp_recvBuffer, 0, tmp_recvBytes, (int)tmp_recv_size, recvLength);
                tmp_recv_size += recvLength;
            }

            if (start_pos == -1 && tmp_recv_size - end_pos >= 8)
            {
                //4 数据包大小 4 协议号
                packet_size = tmp_recvBytes[end_pos] << 24 | tmp_recvBytes[end_pos + 1] << 16 |
                    tmp_recvBytes[end_pos + 2] << 8 | tmp_recvBytes[end_pos + 3];

                // The length is built by shifting bytes into an int, so a first byte of 0x80 or
                // more makes it negative. The stream then cannot be parsed, so the socket is
                // closed and this thread ends.
                if (packet_size < 0)
                {
                    //包大小无效，数据流已无法解析，关闭连接
                    receiveClient.Close();
                    return;
                }

                start_pos = end_pos;

                // end_pos skips the header here; the body length is added in the next block.
                end_pos += 8;
            }

            if (start_pos >= 0)
            {
                end_pos += packet_size;

                // If the body is incomplete, end_pos stops at the buffer end and packet_size keeps
                // the missing count. A 20-byte body with 15 bytes present leaves packet_size 5,
                // which is added to end_pos after the next read.
                if (end_pos > tmp_recv_size)
                {
                    packet_size = end_pos - tmp_recv_size;

                    end_pos = tmp_recv_size;
                }
                else
                {
                    // The copy holds header and body, followed by 32 extra zero bytes.
                    byte[] save = new byte[end_pos - start_pos + 32];
                    Buffer.BlockCopy(tmp_recvBytes, (int)start_pos, save, 0, (int)(end_pos - start_pos));

                    // An exception while building the packet is logged without ending the receive
                    // loop.
                    try
                    {
                        Analyse(save);
                    }
                    catch (Exception E)
                    {
                        Debug.Log(E);
                    }

                    // 重置数据
                    start_pos = -1;
                    packet_size = 0;
                }
            }
        }
    }

    /// <summary>
    /// Any send error leads to DisConnect(1), which offers the reconnect box.
    /// </summary>
    public void SendSocket(byte[] sp)
    {
        try
        {
            client.Send(sp);
        }
        catch
        {
            DisConnect(1);
        }
    }

    /// <summary>
    /// Registers ids to wait for and the callbacks to run when the pool empties, then raises
    /// EVENT_POOL_HAVE. With no ids the callbacks are stored, but only a later id removal can run
    /// them.
    /// </summary>
    public void AddPool(EventDispatcher.eventHandler right, EventDispatcher.eventHandler wrong, params short[] requirIDs)
    {
        if (requirIDs != null && requirIDs.Length > 0)
        {
            for (int i = 0; i < requirIDs.Length; i++)
            {
                waitPool.Add(requirIDs[i]);
            }
        }

        waitRight = right;
        waitWrong = wrong;

        DoEvent(EVENT_POOL_HAVE);
    }

    public void ClearPool(short id, bool right)
    {
        // Ids not in the pool are ignored. Only the removal that empties the pool raises
        // EVENT_POOL_NONE and runs one callback, chosen by right. That callback is then cleared so
        // it runs once, while the other stays stored.
        if (waitPool.Contains(id))
        {
            waitPool.Remove(id);
            if (waitPool.Count == 0)
            {
                DoEvent(EVENT_POOL_NONE);

                if (right)
                {
                    if (waitRight != null) { waitRight(); waitRight = null; }
                }
                else
                {
                    if (waitWrong != null) { waitWrong(); waitWrong = null; }
                }
            }
        }
    }

    /// <summary>
    /// A WWW built with a form sends a POST, and its reply is handled in the ReceiveHttp coroutine.
    /// </summary>
    public void SendHttp(string url, Dictionary<string, string> parameters)
    {
        WWWForm form = new WWWForm();
        if (parameters != null && parameters.Count > 0)
        {
            foreach (string s in parameters.Keys)
            {
                form.AddField(s, parameters[s]);
            }
        }

        WWW www = new WWW(url, form);
        StartCoroutine(ReceiveHttp(www));
    }

    IEnumerator ReceiveHttp(WWW www)
    {
        yield return www;
        // EVENT_HTTPRECEIVE fires either way, with the response text on success or null on error.
        if (www.error == null)
        {
            DoEvent(EVENT_HTTPRECEIVE, www.text);
        }
        else
        {
            DoEvent(EVENT_HTTPRECEIVE, null);
            Debug.Log(www.error);
        }
    }

    //解析数据
    void Analyse(byte[] recvBytes)
    {
        // Runs on the receive thread, so the header is parsed there while dispatch waits for
        // Update.
        ReceiveParse rp = new ReceiveParse(recvBytes);
        lock (receiveList)
        {
            receiveList.Add(rp);
        }
    }
    void Update()
    {
        // The lock covers the whole if block, so the receive thread cannot add while the head
        // packet is handled, and only one packet is handled per call.
        lock (receiveList)
        if (receiveList.Count > 0)
        {
            if (receiveList[0].protocolID == SM_PROTOCOL)
            {
                // An error packet's body starts with the language code, then the failed protocol
                // id. The pool is cleared as a failure and the handlers for that id are removed.
                short code = receiveList[0].getShort();
                short failed = receiveList[0].getShort();
                ClearPool(failed, false);
                RemoveEvent(failed);
                string m = GameYTools.GetLanguage(code);
                GameYTools.ShowHead(m, false);
            }
            else
            {
                // Handlers run while the packet is still at index 0, so they can read it through
                // GetReceive; it is removed only afterwards.
                DoEvent(receiveList[0].protocolID);
                ClearPool(receiveList[0].protocolID, true);
            }
            receiveList.RemoveAt(0);
        }
    }

    /// <summary>
    /// Returns the packet being dispatched with its read position reset to just after the header,
    /// or null when the queue is empty.
    /// </summary>
    public ReceiveParse GetReceive()
    {
        if (receiveList.Count > 0)
        {
            receiveList[0].Reset();
            return receiveList[0];
        }
        else
        {
            return null;
        }
    }

    void ManagerInterface.ClearEvent()
    {
        ClearEvent();
    }
}
