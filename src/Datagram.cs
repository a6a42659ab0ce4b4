/*
 * Packet head: a cmd byte, a protocol byte and a 4-byte big-endian body length, 6 bytes in all
 * (HEAD_LEN). ReadHead also creates the body object that matches cmd, and GetBodyMsg returns null
 * for any cmd it does not list. bodyLen starts at -1, which ClicentNet uses to tell that no head
 * has been read yet.
 */
using UnityEngine;
using System.IO;

public class Datagram : InOutStream
{
	public byte cmd;
	public byte procotol;
	public MessageBody _body;
	public int bodyLen = -1;

	public static int HEAD_LEN = 6;
	enum MsgEntity{
		login = 208,
		reconnect = 126,
		battle = 192
	}

	public Datagram ()
	{
	}

	public void ReadHead(Stream memonystream)
	{
		cmd = (byte)readByte(memonystream);
		procotol = (byte)readByte(memonystream);
		bodyLen = readInt32(memonystream);
		_body = GetBodyMsg (cmd);
	}

	public void WriteHead(Stream memonystream)
	{
		writeByte(memonystream,cmd);
		writeByte(memonystream,procotol);
		writeInt32(memonystream,bodyLen);
	}


	/// <summary>
	/// login and reconnect map to Infomation and battle maps to MsgPackge. Any other cmd, such as
	/// the 255 heartbeat, gets no body.
	/// </summary>
	public static MessageBody GetBodyMsg(byte cmd){

		switch (cmd) {

		case (int)MsgEntity.login:
		case (int)MsgEntity.reconnect:
			return new Infomation ();
		case (int)MsgEntity.battle:
			return new MsgPackge ();
		default:
			return null;
		}

	}
}
