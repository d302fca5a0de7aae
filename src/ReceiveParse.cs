/*
 * Reads one received packet from its byte array with a moving read position. The constructor
 * consumes the 8-byte header: big-endian body length, protocol id and sender id. Afterwards point
 * rests at the body and length holds the full packet size, and Reset returns point to that same
 * offset. Each get method reads big-endian at point and advances it by the value's size.
 */
using UnityEngine;
using System.Text;
public class ReceiveParse
{
    /// <summary>
    /// Read offset into receiveSave; every getter advances it.
    /// </summary>
    public int point;
    public int length;//数据包的大小
    public short protocolID;//协议号
    public int userId;//用户ID
    public byte[] receiveSave;//接受的全部数据包
    public ReceiveParse(byte[] receive)
    {
        receiveSave = receive;
        length = getInt();
        protocolID = getShort();
        userId = getShort();
        // The header length counts only the body, so the 8 header bytes are added; a 4-byte body
        // gives length 12.
        length += 8;
    }
    public void Reset()
    {
        point = 8;
    }

    //取出一个Byte
    public byte getByte()
    {
        byte res = receiveSave[point];
        point++;
        return res;
    }

    //取出一个Short
    public short getShort()
    {
		// The two bytes are placed low-order first, then rebuilt from the last index down, which
		// reads them big-endian. Bytes 0x01 0x02 give 0x0102, which is 258, and 0xFF 0xFF gives
		// -1.
		byte[] bytes = new byte[]{receiveSave[point + 1],receiveSave[point]};
        if (bytes == null)
        {
            Debug.Log("getShort is Null!!");
        }
        if (bytes.Length > 2)
        {
            Debug.Log("getShort is OverRide!!");
        }
        short res = 0;
        for (int i = bytes.Length - 1; i >= 0; i--)
        {
            res <<= 8;
            res |= (short)(bytes[i] & 0xff);
        }
        point += 2;
        return res;
    }

    //取出一个int
    public int getInt()
    {
		byte[] bytes = new byte[]{receiveSave[point + 3], receiveSave[point + 2], receiveSave[point + 1], receiveSave[point]};
        if (bytes == null)
        {
            Debug.Log("getInt is Null!!");
        }
        if (bytes.Length > 4)
        {
            Debug.Log("getInt is OverRide!!");
        }
        int res = 0;
        for (int i = bytes.Length - 1; i >= 0; i--)
        {
            res <<= 8;
            res |= bytes[i] & 0xff;
        }
        point += 4;
        return res;
    }

    public long getLong()
    {
		// Uses the same scheme as getInt over 8 bytes; the 0xffL mask keeps each byte unsigned
		// when widened to long.
		byte[] bytes = new byte[]{receiveSave[point + 7], receiveSave[point + 6], receiveSave[point + 5], receiveSave[point + 4], receiveSave[point + 3], receiveSave[point + 2], receiveSave[point + 1], receiveSave[point]};
        if (bytes == null)
        {
            Debug.Log("getInt is Null!!");
        }
        if (bytes.Length > 8)
        {
            Debug.Log("getInt is OverRide!!");
        }
        long res = 0;
        for (int i = bytes.Length - 1; i >= 0; i--)
        {
            res <<= 8;
            res |= bytes[i] & 0xffL;
        }
        point += 8;
        return res;
    }

    //取出来字符串
    public string getString()
    {
        // Strings carry a 2-byte length prefix followed by that many UTF-8 bytes, the layout
        // SendPackage.addString writes.
        short strLength = getShort();
        byte[] bytesSave = new byte[strLength];
        for (int i = 0; i < strLength; i++)
        {
            bytesSave[i] = receiveSave[point + i];
        }
        point += strLength;
        return Encoding.UTF8.GetString(bytesSave);
    }
}
