// Stand-in for Photon PUN classic's types (players, rooms, views, RPCs, serialization) and the Photon
// base behaviours, as the game's scripts call them; one machine, so nothing travels.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;

namespace ExitGames.Client.Photon
{
	// A missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key]
		{
			get => TryGetValue(key, out var value) ? value : null;
			set => base[key] = value;
		}
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
		public PhotonView photonView => GetComponent<PhotonView>();
	}

	// PUN's callbacks, called by name (PhotonNetwork.SendMonoMessage), so a class may declare others.
	public class PunBehaviour : MonoBehaviour
	{
		public virtual void OnConnectedToMaster()
		{
		}

		public virtual void OnJoinedRoom()
		{
		}

		public virtual void OnFailedToConnectToPhoton(DisconnectCause cause)
		{
		}

		public virtual void OnConnectionFail(DisconnectCause cause)
		{
		}

		public virtual void OnPhotonInstantiate(PhotonMessageInfo info)
		{
		}
	}
}

public enum DisconnectCause
{
	DisconnectByServerLogic
}

public enum PhotonTargets
{
	All,
	AllViaServer
}

public class TypedLobby
{
}

public class AuthenticationValues
{
	public string UserId { get; set; }

	public AuthenticationValues(string userId)
	{
		UserId = userId;
	}
}

public class RaiseEventOptions
{
	public static readonly RaiseEventOptions Default = new RaiseEventOptions();
}

public class RoomOptions
{
	public byte MaxPlayers;
	public string[] Plugins;
	public string[] CustomRoomPropertiesForLobby;
	public Hashtable CustomRoomProperties;
}

public class RoomInfo
{
	public Hashtable CustomProperties { get; } = new Hashtable();
}

public class Room : RoomInfo
{
	public bool IsOpen { get; set; } = true;
	public int MaxPlayers { get; set; }
	public string[] Plugins { get; }

	internal Room(RoomOptions options)
	{
		MaxPlayers = options.MaxPlayers;
		Plugins = options.Plugins ?? new string[0];
		foreach (var pair in options.CustomRoomProperties ?? new Hashtable())
		{
			CustomProperties[pair.Key] = pair.Value;
		}
	}
}

public class PhotonPlayer
{
	public int ID { get; }
	public string NickName { get; set; } = "";
	public bool IsLocal => this == PhotonNetwork.player;
	public Hashtable CustomProperties { get; set; } = new Hashtable();

	internal PhotonPlayer(int id)
	{
		ID = id;
	}

	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		foreach (var pair in propertiesToSet)
		{
			CustomProperties[pair.Key] = pair.Value;
		}
	}
}

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	private readonly double _timestamp;

	public double timestamp => _timestamp;

	public PhotonMessageInfo(PhotonPlayer sender, double timestamp)
	{
		this.sender = sender;
		_timestamp = timestamp;
	}
}

// Values written by the owner, read back in the same order elsewhere (no one reads them on one machine).
public class PhotonStream
{
	private readonly Queue<object> _values = new Queue<object>();

	public bool isWriting { get; }
	public bool isReading => !isWriting;

	// As in PUN: a stream to read the values another client wrote (its ToArray).
	public PhotonStream(bool write, object[] incomingData)
	{
		isWriting = write;
		foreach (var value in incomingData ?? new object[0])
		{
			_values.Enqueue(value);
		}
	}

	public object[] ToArray() => _values.ToArray();

	public void SendNext(object obj) => _values.Enqueue(obj);

	public object ReceiveNext() => _values.Dequeue();
}

public interface IPunObservable
{
	void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info);
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute
{
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;

	public int viewID { get; set; }
	public object[] instantiationData { get; set; }
	public int OwnerActorNr => ownerId;

	// Below MAX_VIEW_IDS: the room's, not a player's.
	public bool isSceneView => viewID > 0 && viewID < PhotonNetwork.MAX_VIEW_IDS;

	// An object of the room (owner 0) is the master client's.
	public bool isMine => ownerId == PhotonNetwork.player.ID || ownerId == 0 && PhotonNetwork.isMasterClient;

	// By name, on every behaviour of this object (active or not); a last PhotonMessageInfo parameter gets the
	// call's info. All runs now; AllViaServer after the current call, as it would come back from the server.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time);
		if (target == PhotonTargets.AllViaServer)
		{
			var room = PhotonNetwork.room;
			PhotonNetwork.Enqueue(() =>
			{
				if (this != null && room != null && room == PhotonNetwork.room)
				{
					ExecuteRpc(methodName, parameters ?? new object[0], info);
				}
			});
		}
		else
		{
			ExecuteRpc(methodName, parameters ?? new object[0], info);
		}
	}

	private void ExecuteRpc(string methodName, object[] parameters, PhotonMessageInfo info)
	{
		bool found = false;
		foreach (var behaviour in GetComponents<UnityEngine.MonoBehaviour>())
		{
			for (var type = behaviour.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
			{
				var method = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(m => m.Name == methodName && Fits(m.GetParameters(), parameters.Length));
				if (method != null)
				{
					found = true;
					var args = method.GetParameters().Length == parameters.Length ? parameters : parameters.Concat(new object[] { info }).ToArray();
					PhotonNetwork.Invoke(behaviour, method, args);
					break;
				}
			}
		}
		if (!found)
		{
			Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + parameters.Length + " argument(s).");
		}
	}

	private static bool Fits(ParameterInfo[] ps, int count)
	{
		return ps.Length == count || ps.Length == count + 1 && ps[count].ParameterType == typeof(PhotonMessageInfo);
	}
}

public static class GameObjectExtensions
{
	public static PhotonView GetPhotonView(this GameObject go) => go.GetComponent<PhotonView>();

	public static bool GetActive(this GameObject target) => target.activeInHierarchy;
}

public class SceneManagerHelper
{
	public static int ActiveSceneBuildIndex => UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
}

// Would follow the pointer with raycasts; nothing is pointed at here.
public class InputToEvent : MonoBehaviour
{
	public static GameObject goPointedAt { get; private set; }
}

namespace ExitGames.UtilityScripts
{
	// Seats of the room's players: here the local player alone, at index 0.
	public class PlayerRoomIndexing : Photon.PunBehaviour
	{
		public static PlayerRoomIndexing instance;

		private void Awake()
		{
			instance = this;
		}

		private void OnDestroy()
		{
			if (instance == this)
			{
				instance = null;
			}
		}

		public int GetRoomIndex(PhotonPlayer player) => PhotonNetwork.room != null && player.IsLocal ? 0 : -1;
	}
}
