/*
 * A body made of a JSON string followed by a carry byte. When carry is 0x01, a nested body follows
 * and is counted in the size. The 3 in GetSize is the 2-byte string length plus the carry byte.
 * Example: "{}" with carry 0 takes 5 bytes.
 */
using UnityEngine;
using System.IO;
using System.Text;
public class MsgPackge : MessageBody
{
	public string strJson;
	public byte carry;
	public MessageBody _body;
	
	public MsgPackge ()
	{
		
	}
	public override int GetSize(){
		if(carry ==  0x01){
			return Encoding.UTF8.GetByteCount(strJson) + 3 + _body.GetSize ();
		}
		return Encoding.UTF8.GetByteCount(strJson) + 3;
	}

	public override void ReadBody(Stream inputstream)
	{
		strJson = _in_out.readString(inputstream);
		carry = (byte)_in_out.readByte(inputstream);
		if(carry == 0x01){
			_body.ReadBody(inputstream);
		}
	}
	public override void WriteBody(Stream outputstream)
	{
		_in_out.writeString(outputstream, strJson);
		_in_out.writeByte(outputstream, carry);
		if(carry == 0x01){
			//继续写入body
			_body.WriteBody(outputstream);
		}
	}

}
