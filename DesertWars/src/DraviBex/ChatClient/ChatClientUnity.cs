using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using log4net;
using UnityEngine;

namespace DraviBex.ChatClient
{
	/// <summary>
	/// The glue between the game and the chat server: one TCP connection, one channel. The connection runs on its own
	/// thread; what the server sends is queued and raised as events on the main thread, in Update.
	/// Lines of tab-separated, URL-escaped fields: the client sends JOIN channel guid name, MSG id text and LEAVE channel;
	/// the server answers JOINED channel, LEFT channel, ACK id ok, and MSG channel sender text to every member.
	/// While the server owes an answer (the connection, the join, an ACK), a frame waits a moment for it.
	/// </summary>
	public class ChatClientUnity : MonoBehaviour
	{
		private static readonly ILog _log = LogManager.GetLogger(typeof(ChatClientUnity));
		private const int AnswerWaitMilliseconds = 100;

		public event Action OnInit;
		public event Action OnConnected;
		public event Action OnDisconnected;
		public event Action<string> OnJoinChannel;
		public event Action<string> OnLeaveChannel;
		public event Action<string, string> OnReceiveMessage;

		public bool Inited { get; private set; }

		private readonly Queue<Action> _mainThread = new Queue<Action>();
		private readonly Dictionary<int, Action<bool>> _pendingSends = new Dictionary<int, Action<bool>>();
		private string _name;
		private string _host;
		private int _port;
		private string _channel;
		private TcpClient _client;
		private StreamWriter _writer;
		private int _nextMessageId;
		private bool _joined;
		private int _awaitedAnswers;

		private void Start()
		{
			Inited = true;
			if (OnInit != null)
			{
				OnInit();
			}
		}

		public void Init(string name, string host, int port)
		{
			_name = name;
			_host = host;
			_port = port;
		}

		/// <summary>Connects (once) and joins the channel; the answers come as OnConnected and OnJoinChannel.</summary>
		public void Connect(string channel, Guid guid)
		{
			if (_client != null)
			{
				return;
			}
			_channel = channel;
			Await(1);
			_client = new TcpClient();
			var client = _client;
			new Thread(() => Run(client, channel, guid)) { IsBackground = true, Name = "ChatClient" }.Start();
		}

		/// <summary>The callback gets true once the server took the message, false if it could not be sent.</summary>
		public void SendChatMessage(string message, Action<bool> callback)
		{
			int id;
			lock (_pendingSends)
			{
				if (_writer == null || !_joined)
				{
					if (callback != null)
					{
						callback(false);
					}
					return;
				}
				id = ++_nextMessageId;
				_pendingSends[id] = callback;
			}
			Await(1);
			if (!Send("MSG", id.ToString(), message))
			{
				Complete(id, false);
			}
		}

		private void Update()
		{
			while (true)
			{
				Action action;
				lock (_mainThread)
				{
					if (_mainThread.Count == 0 && _awaitedAnswers > 0)
					{
						Monitor.Wait(_mainThread, AnswerWaitMilliseconds);
					}
					if (_mainThread.Count == 0)
					{
						return;
					}
					action = _mainThread.Dequeue();
				}
				action();
			}
		}

		private void OnDestroy()
		{
			if (_joined)
			{
				Send("LEAVE", _channel);
			}
			if (_client != null)
			{
				_client.Close();
			}
		}

		private void Run(TcpClient client, string channel, Guid guid)
		{
			try
			{
				client.Connect(_host, _port);
				var stream = client.GetStream();
				lock (_pendingSends)
				{
					_writer = new StreamWriter(stream, new UTF8Encoding(false)) { AutoFlush = true, NewLine = "\n" };
				}
				Await(1);
				Post(() =>
				{
					if (OnConnected != null)
					{
						OnConnected();
					}
				}, 1);
				Send("JOIN", channel, guid.ToString(), _name);
				var reader = new StreamReader(stream, Encoding.UTF8);
				string line;
				while ((line = reader.ReadLine()) != null)
				{
					Receive(line.Split('\t'));
				}
			}
			catch (Exception e)
			{
				if (!(e is IOException || e is SocketException || e is ObjectDisposedException))
				{
					throw;
				}
				_log.Warn("Chat connection to " + _host + ":" + _port + " ended: " + e.Message);
			}
			lock (_pendingSends)
			{
				_writer = null;
				_joined = false;
				foreach (var callback in _pendingSends.Values)
				{
					Post(() =>
					{
						if (callback != null)
						{
							callback(false);
						}
					});
				}
				_pendingSends.Clear();
			}
			lock (_mainThread)
			{
				_awaitedAnswers = 0;
			}
			Post(() =>
			{
				if (OnDisconnected != null)
				{
					OnDisconnected();
				}
			});
		}

		private void Receive(string[] fields)
		{
			for (var i = 1; i < fields.Length; i++)
			{
				fields[i] = Uri.UnescapeDataString(fields[i]);
			}
			switch (fields[0])
			{
				case "JOINED":
					lock (_pendingSends)
					{
						_joined = true;
					}
					Post(() =>
					{
						if (OnJoinChannel != null)
						{
							OnJoinChannel(fields[1]);
						}
					}, 1);
					break;
				case "LEFT":
					lock (_pendingSends)
					{
						_joined = false;
					}
					Post(() =>
					{
						if (OnLeaveChannel != null)
						{
							OnLeaveChannel(fields[1]);
						}
					});
					break;
				case "ACK":
					Complete(int.Parse(fields[1]), fields[2] == "true");
					break;
				case "MSG":
					Post(() =>
					{
						if (OnReceiveMessage != null)
						{
							OnReceiveMessage(fields[2], fields[3]);
						}
					});
					break;
				default:
					_log.Warn("Unknown chat line " + fields[0]);
					break;
			}
		}

		private void Complete(int id, bool ok)
		{
			Action<bool> callback;
			lock (_pendingSends)
			{
				if (!_pendingSends.TryGetValue(id, out callback))
				{
					return;
				}
				_pendingSends.Remove(id);
			}
			Post(() =>
			{
				if (callback != null)
				{
					callback(ok);
				}
			}, 1);
		}

		private bool Send(string command, params string[] fields)
		{
			var line = new StringBuilder(command);
			foreach (var field in fields)
			{
				line.Append('\t').Append(Uri.EscapeDataString(field ?? ""));
			}
			lock (_pendingSends)
			{
				if (_writer == null)
				{
					return false;
				}
				try
				{
					_writer.WriteLine(line.ToString());
					return true;
				}
				catch (IOException)
				{
					return false;
				}
				catch (ObjectDisposedException)
				{
					return false;
				}
			}
		}

		// Queues an action for the main thread; answered: how many awaited answers it settles.
		private void Post(Action action, int answered = 0)
		{
			lock (_mainThread)
			{
				_mainThread.Enqueue(action);
				_awaitedAnswers = Math.Max(0, _awaitedAnswers - answered);
				Monitor.PulseAll(_mainThread);
			}
		}

		private void Await(int answers)
		{
			lock (_mainThread)
			{
				_awaitedAnswers += answers;
			}
		}
	}
}
