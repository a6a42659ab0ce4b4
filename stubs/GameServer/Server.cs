// Stand-in for the game's server: HTTP for the game's WebServer (POST /<module>/<action>, form fields in, JSON out)
// and the TCP socket for ClicentNet (Datagram packets), both on 127.0.0.1.
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace GameServer
{
	public class Server
	{
		public int HttpPort { get; private set; }
		public int TcpPort { get; private set; }
		public Game Game { get; private set; }

		HttpListener http;
		TcpListener tcp;
		volatile bool running;
		readonly Dictionary<int, Connection> online = new Dictionary<int, Connection>();
		readonly List<Connection> connections = new List<Connection>();

		public Server(string tablesDir = null)
		{
			Game = new Game(Tables.Load(tablesDir));
			Game.IsOnline = id => { lock (online) return online.ContainsKey(id); };
		}

		/// <summary>Starts both listeners on 127.0.0.1; a port of 0 takes a free one (see HttpPort, TcpPort).</summary>
		public void Start(int httpPort = 8080, int tcpPort = 10080)
		{
			tcp = new TcpListener(IPAddress.Loopback, tcpPort);
			tcp.Start();
			TcpPort = ((IPEndPoint)tcp.LocalEndpoint).Port;
			HttpPort = httpPort != 0 ? httpPort : FreePort();
			Game.HttpPort = HttpPort;
			http = new HttpListener();
			http.Prefixes.Add("http://127.0.0.1:" + HttpPort + "/");
			http.Start();
			running = true;
			new Thread(AcceptSockets) { IsBackground = true, Name = "GameServer.tcp" }.Start();
			Task.Run(ServeHttp);
		}

		public void Stop()
		{
			running = false;
			try { http?.Close(); } catch (ObjectDisposedException) { }
			tcp?.Stop();
			lock (connections)
			{
				foreach (Connection c in connections) c.Close();
				connections.Clear();
			}
			lock (online) online.Clear();
		}

		static int FreePort()
		{
			TcpListener l = new TcpListener(IPAddress.Loopback, 0);
			l.Start();
			int port = ((IPEndPoint)l.LocalEndpoint).Port;
			l.Stop();
			return port;
		}

		// ------------------------------------------------------------------ HTTP

		async Task ServeHttp()
		{
			while (running)
			{
				HttpListenerContext ctx;
				try { ctx = await http.GetContextAsync(); }
				catch (Exception) { if (running) continue; return; }
				_ = Task.Run(() => Answer(ctx));
			}
		}

		void Answer(HttpListenerContext ctx)
		{
			int status = 200;
			string body;
			try
			{
				string[] path = ctx.Request.Url.AbsolutePath.Trim('/').Split('/');
				if (path.Length == 1 && path[0] == Game.ApkName)
				{
					ctx.Response.ContentType = "application/vnd.android.package-archive";
					ctx.Response.ContentLength64 = Game.Apk.Length;
					ctx.Response.OutputStream.Write(Game.Apk, 0, Game.Apk.Length);
					ctx.Response.Close();
					return;
				}
				var fields = HttpUtility.ParseQueryString(ctx.Request.Url.Query);
				if (ctx.Request.HasEntityBody)
				{
					using StreamReader reader = new StreamReader(ctx.Request.InputStream, Encoding.UTF8);
					fields.Add(HttpUtility.ParseQueryString(reader.ReadToEnd()));
				}
				if (path.Length < 2)
				{
					status = 404;
					body = "{}";
				}
				else body = Game.Handle(path[path.Length - 2], path[path.Length - 1], new Req(fields));
			}
			catch (Exception e)
			{
				Console.Error.WriteLine("GameServer: " + ctx.Request.Url + ": " + e);
				status = 500;
				body = "{}";
			}
			try
			{
				byte[] bytes = Encoding.UTF8.GetBytes(body);
				ctx.Response.StatusCode = status;
				ctx.Response.ContentType = "application/json; charset=utf-8";
				ctx.Response.ContentLength64 = bytes.Length;
				ctx.Response.OutputStream.Write(bytes, 0, bytes.Length);
				ctx.Response.Close();
			}
			catch (Exception)
			{
			}
		}

		// ------------------------------------------------------------------ socket

		void AcceptSockets()
		{
			while (running)
			{
				Socket s;
				try { s = tcp.AcceptSocket(); }
				catch (Exception) { return; }
				Connection c = new Connection(s);
				lock (connections) connections.Add(c);
				new Thread(() => Serve(c)) { IsBackground = true, Name = "GameServer.client" }.Start();
			}
		}

		void Serve(Connection c)
		{
			try
			{
				while (running)
				{
					byte[] head = c.Read(6);
					if (head == null) break;
					int cmd = head[0];
					int len = (head[2] << 24) | (head[3] << 16) | (head[4] << 8) | head[5];
					if (len < 0 || len > 1 << 20) break;
					byte[] body = len > 0 ? c.Read(len) : new byte[0];
					if (body == null) break;
					int pos = 0;
					switch (cmd)
					{
						case 208:   // login: userId, userName, serviceId
						case 126:   // reconnect: the same
							string user = Packet.ReadString(body, ref pos);
							if (!int.TryParse(user, out int id)) break;
							c.UserId = id;
							lock (online) online[id] = c;
							if (cmd == 208) c.Send(Packet.LoginAck());
							break;
						case 192:   // a raid: {"Heros":[{ID,Pos,OwnerID}]}
							string json = Packet.ReadString(body, ref pos);
							(int defender, string attack) = Game.Raid(c.UserId, json);
							Connection target = null;
							lock (online) if (defender != 0) online.TryGetValue(defender, out target);
							byte[] packet = attack != null ? Packet.Battle(attack) : null;
							if (target != null && packet != null) target.Send(packet);
							break;
						// 255 heartbeat and anything else: nothing to answer
					}
				}
			}
			catch (Exception e) when (e is IOException || e is SocketException || e is ObjectDisposedException || e is ArgumentException)
			{
			}
			lock (online) if (c.UserId != 0 && online.TryGetValue(c.UserId, out Connection now) && now == c) online.Remove(c.UserId);
			lock (connections) connections.Remove(c);
			c.Close();
		}

		/// <summary>One client socket; a packet is sent whole, one send at a time.</summary>
		class Connection
		{
			readonly Socket socket;
			readonly object sendGate = new object();
			public int UserId;

			public Connection(Socket s) { socket = s; socket.NoDelay = true; }

			public byte[] Read(int n)
			{
				byte[] buf = new byte[n];
				int got = 0;
				while (got < n)
				{
					int r = socket.Receive(buf, got, n - got, SocketFlags.None);
					if (r <= 0) return null;
					got += r;
				}
				return buf;
			}

			public void Send(byte[] packet)
			{
				lock (sendGate)
				{
					try { socket.Send(packet); }
					catch (Exception e) when (e is SocketException || e is ObjectDisposedException) { }
				}
			}

			public void Close()
			{
				try { socket.Close(); } catch (ObjectDisposedException) { }
			}
		}
	}

	/// <summary>The Datagram byte layout: cmd u8, protocol u8, body length int32 big-endian, then the body.</summary>
	public static class Packet
	{
		public static string ReadString(byte[] b, ref int pos)
		{
			int n = (short)((b[pos] << 8) | b[pos + 1]);
			pos += 2;
			string s = Encoding.UTF8.GetString(b, pos, n);
			pos += n;
			return s;
		}

		static byte[] Make(byte cmd, byte[] body)
		{
			byte[] p = new byte[6 + body.Length];
			p[0] = cmd;
			p[2] = (byte)(body.Length >> 24);
			p[3] = (byte)(body.Length >> 16);
			p[4] = (byte)(body.Length >> 8);
			p[5] = (byte)body.Length;
			Array.Copy(body, 0, p, 6, body.Length);
			return p;
		}

		/// <summary>208 with Infomation {msg 1, cmd 0}: login accepted.</summary>
		public static byte[] LoginAck() => Make(208, new byte[] { 1, 0 });

		/// <summary>192 with MsgPackge {strJson, carry 0}.</summary>
		public static byte[] Battle(string json)
		{
			byte[] text = Encoding.UTF8.GetBytes(json);
			if (text.Length > short.MaxValue) return null;
			byte[] body = new byte[text.Length + 3];
			body[0] = (byte)(text.Length >> 8);
			body[1] = (byte)text.Length;
			Array.Copy(text, 0, body, 2, text.Length);
			return Make(192, body);
		}
	}
}
