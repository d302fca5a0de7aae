/*
 * Builds an outgoing packet byte by byte and sends it through NetWorkManager's socket. The
 * constructor writes a 4-byte length placeholder, the protocol id and AccountID, and the add
 * methods append big-endian values. Send fills the placeholder with the body length and writes the
 * bytes out. Packets with save set are recorded in static fields, so SendAgain can repeat a send
 * with the last reply id and handler.
 */
using System.Collections;
using System.Text;

//记录一个包
public class SendPackage
{
    public const short SM_PROTOCOL = 20000;

    /// <summary>
    /// Static, so each package is stamped with whatever value is set when it is constructed.
    /// </summary>
    public static short AccountID;//发包者的ID

    public int Length;
    public short protocolID;
    public bool save = true; //保存发送的包，如果断开链接是否重新发送
    ArrayList send = new ArrayList();

    public static SendPackage saveSend;
    static short saveID;
    static EventDispatcher.eventHandler saveEvent;

    public SendPackage(short protocolNumber)
    {
        //初始化发送包
        //4      0    包大小
        //8      4    协议号
        protocolID = protocolNumber;
        // Four zero bytes reserve the length slot that Send overwrites.
        addInt(0);
        addShort(protocolNumber);
        addShort(AccountID);//发送者ID
    }
    //添加一个Byte型
    public void addByte(byte s)
    {
        send.Add(s);
    }
    //添加一个Short
    public void addShort(short s)
    {
        //一个Short是两位，需要分两次添加到send中
        send.Add((byte)((s & 0xff00) >> 8));
        send.Add((byte)(s & 0x00ff));
    }

    //添加一个Int
    public void addInt(int s)
    {
        //一个Int是四位，需要分四次添加到send中
        send.Add((byte)((s & 0xff000000L) >> 24));
        send.Add((byte)((s & 0x00ff0000) >> 16));
        send.Add((byte)((s & 0x0000ff00) >> 8));
        send.Add((byte)(s & 0x000000ff));
    }

    public void addString(string s)
    {
        byte[] strSave = Encoding.UTF8.GetBytes(s);
        // The byte count is cast to short; above 32767 bytes it wraps negative and no string bytes
        // are added.
        short length = (short)strSave.Length;
        addShort(length);
        for (int i = 0; i < length; i++)
        {
            send.Add(strSave[i]);
        }
    }
    public void Send()
    {
        //发包
        if (NetWorkManager.instance.client == null)
        {
            return;
        }

        // A saved package also clears saveID and saveEvent. Send(id, ...) sets them back after
        // this call, which is why it assigns them only once Send returns.
        if (save)
        {
            saveSend = this;
            saveID = 0;
            saveEvent = null;
        }

        // Length leaves out the 8-byte header. A package holding only addString("ab") has 12
        // bytes, so 4 is written as 00 00 00 04.
        Length = send.Count - 8;
        send[0] = (byte)((Length & 0xff000000L) >> 24);
        send[1] = (byte)((Length & 0x00ff0000) >> 16);
        send[2] = (byte)((Length & 0x0000ff00) >> 8);
        send[3] = (byte)(Length & 0x000000ff);
        NetWorkManager.instance.SendSocket((byte[])send.ToArray(typeof(byte)));
    }

    public void Send(short id, EventDispatcher.eventHandler right, bool show = false)
    {
        //带协议号的发包
        if (NetWorkManager.instance.client == null)
        {
            return;
        }

        // right becomes the handler for the reply id, and show puts that id in the wait pool with
        // no callbacks.
        if (right != null)
        {
            NetWorkManager.instance.AddEvent(id, right);
        }
        if (show)
        {
            NetWorkManager.instance.AddPool(null, null, id);
        }

        Send();
        if (save)
        {
            saveID = id;
            saveEvent = right;
        }
    }
    public void SendAgain()
    {
        // Uses the static saveID and saveEvent but sends this instance's bytes. With a nonzero id
        // the reply handler is registered again and the id goes back into the wait pool.
        if (saveID != 0)
        {
            Send(saveID, saveEvent, true);
        }
        else
        {
            Send();
        }
    }

    public static void SendMsg(string info)
    {
        // Builds a package whose body is a single string and sends it with no reply handler.
        SendPackage send = new SendPackage(105);
        send.addString(info);
        send.Send();
    }
}
