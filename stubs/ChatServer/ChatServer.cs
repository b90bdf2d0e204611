// Stand-in for the game's chat server: a TCP server on 127.0.0.1 only, at the port of the chat setting (DesertWarsConfig's
// ChatIp and ChatPort, 127.0.0.1:8001 in Resources/DesertWarsConfig.json), started by the Player's start when that is this
// machine, and stopped with the process. Lines of tab-separated,
// URL-escaped fields: JOIN channel guid name → JOINED channel; MSG id text → ACK id true, and MSG channel sender text to
// every member of the sender's channel (the sender too, before its ACK); LEAVE channel → LEFT channel. It keeps no history.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;

namespace ChatServerStub
{
	public static class ChatServer
	{
		private static readonly object _lock = new object();
		private static readonly Dictionary<int, TcpListener> _listeners = new Dictionary<int, TcpListener>();
		private static readonly List<Member> _members = new List<Member>();

		private class Member
		{
			public StreamWriter Writer;
			public string Channel;
			public string Name;
		}

		/// <summary>
		/// Starts listening on loopback at that port, once a process, if the host is this machine. A port another process
		/// already holds is left to it (another stand-in).
		/// </summary>
		public static void EnsureListening(string host, int port)
		{
			lock (_lock)
			{
				if (_listeners.ContainsKey(port))
				{
					return;
				}
				var listener = ListenOnLoopback(host, port);
				if (listener == null)
				{
					return;
				}
				_listeners[port] = listener;
				new Thread(() => Accept(listener)) { IsBackground = true, Name = "ChatServer" }.Start();
			}
		}

		/// <summary>
		/// A listener started on loopback at that port; null if the host is not this machine or another process holds the
		/// port. The request server's stand-in listens the same way.
		/// </summary>
		internal static TcpListener ListenOnLoopback(string host, int port)
		{
			if (!Dns.GetHostAddresses(host).Any(IPAddress.IsLoopback))
			{
				return null;
			}
			var listener = new TcpListener(IPAddress.Loopback, port);
			try
			{
				listener.Start();
			}
			catch (SocketException)
			{
				return null;
			}
			return listener;
		}

		private static void Accept(TcpListener listener)
		{
			while (true)
			{
				var client = listener.AcceptTcpClient();
				new Thread(() => Serve(client)) { IsBackground = true, Name = "ChatServer client" }.Start();
			}
		}

		private static void Serve(TcpClient client)
		{
			var stream = client.GetStream();
			var member = new Member { Writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" } };
			var reader = new StreamReader(stream, Encoding.UTF8);
			try
			{
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					var fields = line.Split('\t').Select(Uri.UnescapeDataString).ToArray();
					lock (_lock)
					{
						Handle(member, fields);
					}
				}
			}
			catch (IOException)
			{
			}
			lock (_lock)
			{
				_members.Remove(member);
			}
			client.Close();
		}

		private static void Handle(Member member, string[] fields)
		{
			switch (fields[0])
			{
				case "JOIN":
					member.Channel = fields[1];
					member.Name = fields[3];
					if (!_members.Contains(member))
					{
						_members.Add(member);
					}
					Send(member, "JOINED", member.Channel);
					break;
				case "LEAVE":
					_members.Remove(member);
					Send(member, "LEFT", fields[1]);
					break;
				case "MSG":
					var joined = _members.Contains(member);
					if (joined)
					{
						foreach (var other in _members.Where(m => m.Channel == member.Channel).ToList())
						{
							Send(other, "MSG", member.Channel, member.Name, fields[2]);
						}
					}
					Send(member, "ACK", fields[1], joined ? "true" : "false");
					break;
			}
		}

		private static void Send(Member member, params string[] fields)
		{
			try
			{
				member.Writer.WriteLine(string.Join("\t", fields.Select((f, i) => i == 0 ? f : Uri.EscapeDataString(f))));
			}
			catch (Exception e) when (e is IOException || e is ObjectDisposedException)
			{
				_members.Remove(member);
			}
		}
	}
}
