/*
 * A body made of a msg byte, a cmd byte and an optional nested body that GetBodyMsg chooses from
 * that cmd. The size is 2 plus the nested body's size. MessageManger treats msg 1 on a login reply
 * as success.
 */
using UnityEngine;
using System.IO;
public class Infomation : MessageBody
{
	public byte msg;
	public byte cmd;
	public MessageBody _body;

	public Infomation(){

	}

	public override int GetSize(){
		if(_body != null){
			return _body.GetSize () + 2;
		}
		return 2;
	}

	public override void ReadBody(Stream inputstream)
	{
		msg = (byte)_in_out.readByte(inputstream);
		cmd = (byte)_in_out.readByte(inputstream);
		_body = Datagram.GetBodyMsg (cmd);
		if (_body != null) {
			_body.ReadBody (inputstream);
		}
	}
	public override void WriteBody(Stream outputstream)
	{
		_in_out.writeByte(outputstream, msg);
		_in_out.writeByte(outputstream, cmd);
		if (_body != null) {
			_body.WriteBody (outputstream);
		}
	}
}
