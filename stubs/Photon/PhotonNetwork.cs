// Stand-in for Photon PUN classic (PhotonNetwork), for one machine: this player is actor 1 and master client
// of every room it creates; no room exists to join at random. What a server would answer comes one frame later,
// from a hidden behaviour that also runs the room's plugin (IRoomPlugin) during frames.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using ExitGames.Client.Photon;
using UnityEngine;
using Object = UnityEngine.Object;

public static class PhotonNetwork
{
	public const int MAX_VIEW_IDS = 1000;

	public delegate void EventCallback(byte eventCode, object content, int senderId);

	// Events from the room's plugin; the sender is 0 (the server).
	public static EventCallback OnEventCall;

	private static readonly List<Action> _queue = new List<Action>();
	private static PhotonHandler _handler;
	private static bool _connecting;
	private static string _gameVersion;
	private static IRoomPlugin _plugin;
	private static int _lastViewId;
	private static int _lastSceneViewId;

	public static PhotonPlayer player { get; } = new PhotonPlayer(1);

	public static string playerName
	{
		get => player.NickName;
		set => player.NickName = value;
	}

	public static Room room { get; private set; }

	public static bool connected { get; private set; }

	public static bool isMasterClient => room != null;

	public static bool autoJoinLobby { get; set; } = true;

	public static AuthenticationValues AuthValues { get; set; }

	// Server time in seconds: here the engine's realtime, so it follows the frames.
	public static double time => Time.realtimeSinceStartup;

	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (connected || _connecting)
		{
			Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while disconnected.");
			return false;
		}
		_gameVersion = gameVersion;
		_connecting = true;
		Enqueue(() =>
		{
			_connecting = false;
			connected = true;
			SendMonoMessage("OnConnectedToMaster");
		});
		return true;
	}

	public static bool Reconnect() => _gameVersion != null && ConnectUsingSettings(_gameVersion);

	public static void Disconnect()
	{
		if (!connected && !_connecting)
		{
			return;
		}
		bool wasInRoom = room != null;
		LeaveRoomNow();
		connected = false;
		_connecting = false;
		Enqueue(() =>
		{
			if (wasInRoom)
			{
				SendMonoMessage("OnLeftRoom");
			}
			SendMonoMessage("OnDisconnectedFromPhoton");
		});
	}

	// No room is ever open to join here.
	public static bool JoinRandomRoom(Hashtable expectedCustomRoomProperties, byte expectedMaxPlayers)
	{
		if (!ReadyForRoom("JoinRandomRoom"))
		{
			return false;
		}
		Enqueue(() => SendMonoMessage("OnPhotonRandomJoinFailed", new object[] { (short)32760, "No match found" }));
		return true;
	}

	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!ReadyForRoom("CreateRoom"))
		{
			return false;
		}
		var options = roomOptions ?? new RoomOptions();
		Enqueue(() =>
		{
			if (!connected || room != null)
			{
				return;
			}
			room = new Room(options);
			_lastViewId = 0;
			_lastSceneViewId = MAX_VIEW_IDS;
			_plugin = StartPlugin(options.Plugins);
			SendMonoMessage("OnCreatedRoom");
			SendMonoMessage("OnJoinedRoom");
			_plugin?.OnJoin(player.ID);
		});
		return true;
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data = null)
	{
		return InstantiateInRoom(prefabName, position, rotation, data, player.ID);
	}

	// Owned by the room (view ids below MAX_VIEW_IDS, handed out from the top down) and controlled by the master client.
	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient)
		{
			Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be the MasterClient.");
			return null;
		}
		return InstantiateInRoom(prefabName, position, rotation, data, 0);
	}

	public static void Destroy(PhotonView targetView)
	{
		if (targetView != null)
		{
			Object.Destroy(targetView.gameObject);
		}
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo != null)
		{
			Object.Destroy(targetGo);
		}
	}

	// A view id of this player's: actor × MAX_VIEW_IDS + n.
	public static int AllocateViewID() => player.ID * MAX_VIEW_IDS + ++_lastViewId;

	// Goes to the room's plugin; no other client is there to receive it.
	public static bool RaiseEvent(byte eventCode, object eventContent, bool sendReliable, RaiseEventOptions options)
	{
		if (room == null)
		{
			Debug.LogWarning("RaiseEvent() failed. Your event is not being sent! Check if your are in a Room.");
			return false;
		}
		_plugin?.OnEvent(player.ID, eventCode, eventContent);
		return true;
	}

	// Runs the action at the start of the handler's next Update (after the current call).
	internal static void Enqueue(Action action)
	{
		if (_handler == null)
		{
			var go = new GameObject("PhotonMono");
			Object.DontDestroyOnLoad(go);
			_handler = go.AddComponent<PhotonHandler>();
		}
		_queue.Add(action);
	}

	internal static void Update()
	{
		_plugin?.OnUpdate();
		var batch = _queue.ToArray();
		_queue.Clear();
		foreach (var action in batch)
		{
			try
			{
				action();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
		}
	}

	// The handler went with everything else (a fresh start): back to offline.
	internal static void HandlerDestroyed(PhotonHandler handler)
	{
		if (handler == _handler)
		{
			_handler = null;
			_queue.Clear();
			LeaveRoomNow();
			connected = false;
			_connecting = false;
		}
	}

	// PUN's callbacks: by name, to every behaviour on an active object; a method without parameters also takes them.
	internal static void SendMonoMessage(string methodName, params object[] args)
	{
		foreach (var behaviour in Object.FindObjectsOfType<UnityEngine.MonoBehaviour>())
		{
			CallByName(behaviour, methodName, args);
		}
	}

	// Calls the most derived method of that name whose parameters fit (or that has none); false when there is none.
	internal static bool CallByName(object target, string methodName, object[] args)
	{
		for (var type = target.GetType(); type != null && type != typeof(UnityEngine.MonoBehaviour); type = type.BaseType)
		{
			var methods = type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
				.Where(m => m.Name == methodName).ToArray();
			var method = methods.FirstOrDefault(m => m.GetParameters().Length == args.Length) ?? methods.FirstOrDefault(m => m.GetParameters().Length == 0);
			if (method != null)
			{
				Invoke(target, method, method.GetParameters().Length == 0 ? null : args);
				return true;
			}
		}
		return false;
	}

	internal static void Invoke(object target, MethodInfo method, object[] args)
	{
		try
		{
			method.Invoke(target, args);
		}
		catch (TargetInvocationException e)
		{
			Debug.LogException(e.InnerException ?? e);
		}
		catch (ArgumentException e)
		{
			Debug.LogException(e);
		}
	}

	private static bool ReadyForRoom(string call)
	{
		if (!connected || room != null)
		{
			Debug.LogError(call + " failed. Client is not on Master Server or not yet ready to call operations.");
			return false;
		}
		return true;
	}

	private static IRoomPlugin StartPlugin(string[] names)
	{
		foreach (var name in names ?? new string[0])
		{
			var type = typeof(IRoomPlugin).Assembly.GetTypes().FirstOrDefault(t => t.Name == name && typeof(IRoomPlugin).IsAssignableFrom(t) && !t.IsAbstract);
			if (type == null)
			{
				Debug.LogError("Room plugin not found: " + name);
				continue;
			}
			var plugin = (IRoomPlugin)Activator.CreateInstance(type);
			var pluginRoom = room;
			plugin.OnCreateRoom(room, (actor, code, content) => Enqueue(() =>
			{
				if (room == pluginRoom && (actor == 0 || actor == player.ID))
				{
					OnEventCall?.Invoke(code, content, 0);
				}
			}));
			return plugin;
		}
		return null;
	}

	private static void LeaveRoomNow()
	{
		room = null;
		_plugin = null;
	}

	private static GameObject InstantiateInRoom(string prefabName, Vector3 position, Quaternion rotation, object[] data, int ownerId)
	{
		if (room == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room.");
			return null;
		}
		var prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null)
		{
			Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)");
			return null;
		}
		var go = (GameObject)Object.Instantiate(prefab, position, rotation);
		foreach (var view in go.GetComponentsInChildren<PhotonView>(true))
		{
			view.viewID = ownerId == 0 ? --_lastSceneViewId : AllocateViewID();
			view.ownerId = ownerId;
			view.instantiationData = data;
		}
		var info = new PhotonMessageInfo(player, time);
		foreach (var behaviour in go.GetComponents<UnityEngine.MonoBehaviour>())
		{
			CallByName(behaviour, "OnPhotonInstantiate", new object[] { info });
		}
		return go;
	}
}

// A room plugin of the game server, run in process: made when a room whose RoomOptions.Plugins names it is
// created (the class of that name that implements this), dropped when the room is left.
public interface IRoomPlugin
{
	// sendEvent(actor, code, content) sends to that actor (0: everyone); it arrives during the next frame.
	void OnCreateRoom(Room room, Action<int, byte, object> sendEvent);

	void OnJoin(int actorNr);

	// An event that actor raised.
	void OnEvent(int actorNr, byte code, object content);

	// Once a frame; the server's clock is PhotonNetwork.time.
	void OnUpdate();
}

// PUN's hidden behaviour: what the server answers, and the room plugin's time, during frames.
public class PhotonHandler : MonoBehaviour
{
	private void Update()
	{
		PhotonNetwork.Update();
	}

	private void OnDestroy()
	{
		PhotonNetwork.HandlerDestroyed(this);
	}
}
