// Stand-in for the game's request server (account requests such as DeleteUser): a TCP server on 127.0.0.1 only, at the
// port of the request setting (Config's RequestServerIp and RequestServerPort, 127.0.0.1:8002 in
// Resources/DesertWarsConfig.json), started by the Player's start and stopped with the process. One request a connection: the request
// name, then the MessagePack request as a length-prefixed block; the answer is the MessagePack response, likewise.
// It keeps no accounts, so it answers DeleteUser with success and any other request with an error.
using System;
using System.IO;
using System.Net.Sockets;
using System.Threading;
using MessagePack;

namespace RequestServerStub
{
	public static class RequestServer
	{
		private static readonly object _lock = new object();
		private static TcpListener _listener;

		/// <summary>
		/// Starts listening on loopback at that port, once a process, if the host is this machine. A port another process
		/// already holds is left to it (another stand-in).
		/// </summary>
		public static void EnsureListening(string host, int port)
		{
			lock (_lock)
			{
				if (_listener != null)
				{
					return;
				}
				_listener = ChatServerStub.ChatServer.ListenOnLoopback(host, port);
				if (_listener != null)
				{
					new Thread(Serve) { IsBackground = true, Name = "RequestServer" }.Start();
				}
			}
		}

		private static void Serve()
		{
			while (true)
			{
				using (var client = _listener.AcceptTcpClient())
				{
					try
					{
						var stream = client.GetStream();
						var reader = new BinaryReader(stream);
						var name = reader.ReadString();
						var answer = Handle(name, reader.ReadBytes(reader.ReadInt32()));
						var writer = new BinaryWriter(stream);
						writer.Write(answer.Length);
						writer.Write(answer);
						writer.Flush();
					}
					catch (Exception e)
					{
						// A broken request only drops its own connection.
						Console.WriteLine("RequestServer: " + e.Message);
					}
				}
			}
		}

		private static byte[] Handle(string name, byte[] data)
		{
			var request = MessagePackSerializer.Deserialize<S.Request>(data);
			var response = new S.Response();
			if (name == "DeleteUser" && request.DeleteUserRequest != null)
			{
				response.Success = true;
				response.DeleteUserResponse = new S.DeleteUserResponse();
			}
			else
			{
				response.Error = "Unknown request " + name;
			}
			return MessagePackSerializer.Serialize(response);
		}
	}
}
