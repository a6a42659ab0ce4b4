/*
 * Reads and writes primitive values on a Stream in big-endian order. On little-endian machines the
 * bytes of ints and shorts are reversed. Strings are a 2-byte length followed by UTF-8 bytes.
 * readFully loops because Read may return fewer bytes than asked. If the stream ends early, the
 * rest of the array stays zero.
 */
using System;
using System.IO;
using System.Text;

public class InOutStream {
	
	// 读写字节数
	public const int BYTE_LEN = 1;
	// 读写整数类型字节数
	public const int INT32_LEN = 4;
	// 读写的 short 类型字节数
	public const int SHORT16_LEN = 2;
	// 读写浮点类型字节数
	public const int FLOAT_LEN = 4;

	//=====================  Read =====================
	/**
	 * 读取一个字节
	 *
	 * @return int -1-表示已经读到输入流的最后
	 * @throws IOException
	 */
	public int readByte(Stream input)
	{
		// Returns -1 at the end of the stream; callers cast the result to byte, which turns it
		// into 255.
		return input.ReadByte ();

	}
	
	/**
	 * 读取4个字节，作为一个Int值返回
	 */
	public int readInt32(Stream input)
	{
		byte[] val =new byte[INT32_LEN];
		readFully (input, val, INT32_LEN);
		// Example: the bytes 00 00 01 2C are reversed on a little-endian machine and read as 300.
		if(BitConverter.IsLittleEndian){
			Array.Reverse(val);
		}
		return BitConverter.ToInt32(val,0);
	}

	/**
	 * 读取2个字节，作为一个short值返回
	 */
	public int readShort16(Stream input)
	{
		byte[] val = new byte[SHORT16_LEN];
		readFully (input, val, 2);
		if(BitConverter.IsLittleEndian){
			Array.Reverse(val);
		}
		return BitConverter.ToInt16(val,0);
	}

	/**
	 * 读取指定大小的字节数量
	 */
	public string readString(Stream input)
	{
		// The length is a signed 16-bit value. writeString casts it to short, so strings must be
		// under 32768 UTF-8 bytes to come back intact.
		int length = readShort16(input);

		byte[] data = new byte[length];
		readFully (input, data, length);
		if(!BitConverter.IsLittleEndian){
			Array.Reverse(data);
		}
		return Encoding.UTF8.GetString(data, 0, length);
	}

	/**
	 * 读满 count 个字节（流可能一次只给出一部分），直到流结束
	 */
	private void readFully(Stream input, byte[] data, int count)
	{
		int got = 0;
		int n;
		// Stops once count bytes are in or when Read returns 0 at the end of the stream.
		while (got < count && (n = input.Read (data, got, count - got)) > 0) {
			got += n;
		}
	}

	
	//=====================  Write =====================
		
		/**
		 * 输出一个字节
		 *
		 * @param bv
		 */
		public void writeByte(Stream output,byte bv) 
		{
			output.WriteByte (bv);

		}
		
		/**
		 * 写入4个字节，作为一个Int值返回
		 */
		public void writeInt32(Stream output, int valInt) 
		{
			byte[] data = BitConverter.GetBytes (valInt);

			if(BitConverter.IsLittleEndian){
				Array.Reverse(data);
			}
			output.Write (data, 0, INT32_LEN);

		}
		
		/**
		 * 写入2个字节，作为一个short值返回
		 */
		public void writeShort16(Stream output,short valInt) 
		{

			byte[] data = BitConverter.GetBytes (valInt);
			if(BitConverter.IsLittleEndian){
				Array.Reverse(data);
			}
			output.Write (data, 0, SHORT16_LEN);
		}

		/**
		 * 将指定的字符串数数据写入指定的OutputStream. 字符串数据的格式是:
		 * length(2 bytes) + string(n bytes).
		 *
		 * @param valStr
		 *
		 * @throws IOException
		 */
		public void writeString(Stream output,string valStr) 
		{
			byte[] bval = Encoding.UTF8.GetBytes (valStr);
			// Example: "abc" is written as 00 03 61 62 63.
			writeShort16 (output, (short)bval.Length);

			output.Write (bval, 0, bval.Length);

	  }
}
