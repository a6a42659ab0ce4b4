using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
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

	// A 192 packet as the game writes it.
	static byte[] Packet(string json)
	{
		MsgPackge body = new MsgPackge();
		body.strJson = json;
		Datagram d = new Datagram();
		d.cmd = 192;
		d.bodyLen = body.GetSize();
		MemoryStream stream = new MemoryStream();
		d.WriteHead(stream);
		body.WriteBody(stream);
		return stream.ToArray();
	}

	// Hands out one byte a read, as a network stream may.
	class Trickle : MemoryStream
	{
		public Trickle(byte[] b) : base(b) { }
		public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 1)); }
	}

	[Fact]
	public void PacketReadsWholeFromAStreamGivingFewerBytesThanAsked()
	{
		Trickle stream = new Trickle(Packet("{\"Heros\":[]}"));
		Datagram read = new Datagram();
		read.ReadHead(stream);
		read._body.ReadBody(stream);
		Assert.Equal(15, read.bodyLen);
		Assert.Equal("{\"Heros\":[]}", ((MsgPackge)read._body).strJson);
	}

	// ClicentNet takes each packet whole off the socket, however the stream is cut: a head split across reads, a body
	// of 1020 bytes, one longer than a read, several packets in one send; the server closing the socket ends the connection.
	[Fact]
	public void ClicentNet_ReadsSplitAndMergedPacketsWhole_AndSeesTheServerClose()
	{
		TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
		listener.Start();
		MessageManger.MessageRecv.Clear();
		try
		{
			ClicentNet net = new GameObject("net").AddComponent<ClicentNet>();
			net.address = IPAddress.Loopback.ToString();
			net.prot = ((IPEndPoint)listener.LocalEndpoint).Port;
			Assert.True(net.Connect());
			string[] sent = { new string('a', 1017), "b", new string('c', 3000) };
			byte[] stream = sent.SelectMany(Packet).ToArray();
			using (Socket server = listener.AcceptSocket())
			{
				server.Send(stream, 0, 3, SocketFlags.None);
				Thread.Sleep(100);
				server.Send(stream, 3, stream.Length - 3, SocketFlags.None);
				for (int i = 0; i < 100 && MessageManger.MessageRecv.Count < 3; i++) Thread.Sleep(50);
			}
			Assert.Equal(sent, MessageManger.MessageRecv.Select(d => ((MsgPackge)d._body).strJson));
			for (int i = 0; i < 100 && net.status; i++) Thread.Sleep(50);
			Assert.False(net.status, "the closed connection goes unseen");
		}
		finally
		{
			listener.Stop();
			MessageManger.MessageRecv.Clear();
			PlayerLoop.Reset();
		}
	}
}
