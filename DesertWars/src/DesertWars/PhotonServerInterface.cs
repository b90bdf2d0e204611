/*
 * Connects Photon events to the game's MessagePack messages. Client messages are serialized and
 * raised reliably as event 11. Event 10 is unpacked from key 0 of its content dictionary,
 * deserialized to a DesertWarsServerMessage and passed to OnServerMessage. The event hook lives
 * from Start to OnDestroy.
 */
using System;
using System.Collections.Generic;
using TestPlugins.DesertWars.Protobuff;
using MessagePack;
using UnityEngine;

namespace DesertWars
{
	public class PhotonServerInterface : MonoBehaviour
	{
		public const int PhotonServerMessageID = 10;
		private const int PhotonClientMessageID = 11;
		
		/// <summary>
		/// Starts with an empty handler so it can be invoked with no subscribers.
		/// </summary>
		public event Action<DesertWarsServerMessage> OnServerMessage = message => {};
		
		private void Start()
		{
			PhotonNetwork.OnEventCall += OnEventCall;
		}
		
		private void OnDestroy()
		{
			PhotonNetwork.OnEventCall -= OnEventCall;
		}

		public static void SendMessageToServer(DesertWarsClientMessage message)
		{
			byte[] rawData = MessagePackSerializer.Serialize(message);
			PhotonNetwork.RaiseEvent(PhotonClientMessageID, rawData, true, RaiseEventOptions.Default);
		}
		
		private void OnEventCall(byte eventCode, object content, int senderId)
		{
			if (eventCode == PhotonServerMessageID)
			{
				var contentDict = (Dictionary<byte, object>) content;
				var rawMessage = (byte[]) contentDict[0];
				var deserializedMessage = MessagePackSerializer.Deserialize<DesertWarsServerMessage>(rawMessage);
				OnServerMessage(deserializedMessage);
			}
		}
	}
}
