/*
 * Queues MessagePack-serialized requests, and a runner object that survives scene loads sends one
 * of them each frame. SendRequest only enqueues the request and makes sure the runner exists;
 * SendNext, run from the runner's Update, does the blocking send and receive and then invokes the
 * callback. The classes in namespace S are the request and response shapes on the wire.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Sockets;
using DraviBex.ClientConfig;
using MessagePack;
using UnityDI;
using UnityEngine;

namespace DraviBex.ServerClientUtils
{
	/// <summary>
	/// Sends requests to the configured request server (over TCP) one at a time, in order. Each response is handed to its
	/// callback on the main thread during a later frame, never inside SendRequest.
	/// </summary>
	public class RequestQueue
	{
		private readonly Queue<PendingRequest> _queue = new Queue<PendingRequest>();
		private RequestQueueRunner _runner;

		/// <summary>onResponse gets whether the server succeeded, and its response.</summary>
		public void SendRequest(string name, S.Request request, Action<bool, S.Response> onResponse)
		{
			_queue.Enqueue(new PendingRequest
			{
				Name = name,
				Data = MessagePackSerializer.Serialize(request),
				OnResponse = onResponse
			});
			if (_runner == null)
			{
				var go = new GameObject("[RequestQueue]");
				// The runner has to outlive scene changes, or any queued requests would stop being
				// sent.
				UnityEngine.Object.DontDestroyOnLoad(go);
				_runner = go.AddComponent<RequestQueueRunner>();
			}
			_runner.Queue = this;
		}

		internal void SendNext()
		{
			if (_queue.Count == 0)
			{
				return;
			}
			// The request is dequeued before the connection is made; if Connect or a read throws,
			// the request is gone and its callback never runs.
			var pending = _queue.Dequeue();
			var config = ContainerHolder.Container.Resolve<Config>();
			byte[] answer;
			using (var client = new TcpClient())
			{
				// Each request opens a new connection, which is closed when the using block ends.
				client.Connect(config.RequestServerIp, config.RequestServerPort);
				var stream = client.GetStream();
				var writer = new BinaryWriter(stream);
				// The frame is the name as a BinaryWriter length-prefixed string, then the payload
				// length as an Int32, then the payload bytes.
				writer.Write(pending.Name);
				writer.Write(pending.Data.Length);
				writer.Write(pending.Data);
				writer.Flush();
				var reader = new BinaryReader(stream);
				// The reply is an Int32 length followed by that many bytes of a MessagePack
				// Response.
				answer = reader.ReadBytes(reader.ReadInt32());
			}
			var response = MessagePackSerializer.Deserialize<S.Response>(answer);
			if (!response.Success)
			{
				Debug.Log("RequestQueue: " + pending.Name + " failed: " + response.Error);
			}
			if (pending.OnResponse != null)
			{
				pending.OnResponse(response.Success, response);
			}
		}

		private class PendingRequest
		{
			public string Name;
			public byte[] Data;
			public Action<bool, S.Response> OnResponse;
		}
	}

	internal class RequestQueueRunner : MonoBehaviour
	{
		internal RequestQueue Queue;

		private void Update()
		{
			if (Queue != null)
			{
				// One request per frame: with three queued, the last one is sent two frames after
				// the first.
				Queue.SendNext();
			}
		}
	}
}

namespace S
{
	[MessagePackObject]
	public class Request
	{
		/// <summary>
		/// The integer keys set the wire layout; they have to match the server's, and renumbering
		/// one breaks requests that are already deployed.
		/// </summary>
		[Key(0)]
		public DeleteUserRequest DeleteUserRequest { get; set; }
	}

	[MessagePackObject]
	public class DeleteUserRequest
	{
	}

	[MessagePackObject]
	public class Response
	{
		[Key(0)]
		public bool Success { get; set; }
		[Key(1)]
		public string Error { get; set; }
		[Key(2)]
		public DeleteUserResponse DeleteUserResponse { get; set; }
	}

	[MessagePackObject]
	public class DeleteUserResponse
	{
	}
}
