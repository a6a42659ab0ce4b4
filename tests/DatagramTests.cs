using System.IO;
using Xunit;

public class DatagramTests
{
	[Fact]
	public void HeadRoundTripsThroughInOutStream()
	{
		Datagram sent = new Datagram();
		sent.cmd = 192;
		sent.procotol = 1;
		sent.bodyLen = 42;
		MemoryStream stream = new MemoryStream();
		sent.WriteHead(stream);
		stream.Position = 0;
		Datagram read = new Datagram();
		read.ReadHead(stream);
		Assert.Equal(Datagram.HEAD_LEN, (int)stream.Length);
		Assert.Equal(192, read.cmd);
		Assert.Equal(1, read.procotol);
		Assert.Equal(42, read.bodyLen);
	}
}
