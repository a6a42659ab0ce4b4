/*
 * A message body that carries a user id, a user name and a service id as three length-prefixed
 * UTF-8 strings, read and written in that same order. Each string takes a 2-byte length plus its
 * bytes, which is where the 6 in GetSize comes from. Example: "ab", "c" and "" give 3 + 6 = 9.
 */
using UnityEngine;
using System.IO;
using System.Text;
public class CurrentUser : MessageBody
{
	public string userId;
	public string userName;
	public string servicId;

	public CurrentUser(){
		
	}

	public override int GetSize(){
		return Encoding.UTF8.GetByteCount(userId) + Encoding.UTF8.GetByteCount(userName) + Encoding.UTF8.GetByteCount(servicId) + 6;
	}

	public override void ReadBody(Stream inputstream)
	{
		userId = _in_out.readString(inputstream);
		userName = _in_out.readString(inputstream);
		servicId = _in_out.readString(inputstream);
		
	}
	public override void WriteBody(Stream outputstream)
	{
		_in_out.writeString(outputstream, userId);
		_in_out.writeString(outputstream, userName);
		_in_out.writeString(outputstream, servicId);
	}
}
