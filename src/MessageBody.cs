/*
 * Base for every packet body. GetSize must equal the bytes WriteBody writes, because the sender
 * sets bodyLen from it and sizes its send buffer by it.
 */
using UnityEngine;
using System.IO;

public abstract class MessageBody 
{
	protected InOutStream _in_out = new InOutStream();

	public abstract int GetSize();

	public abstract void ReadBody(Stream inputstream);

	public abstract void WriteBody(Stream outputstream);
}
