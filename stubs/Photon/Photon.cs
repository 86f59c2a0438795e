// Stand-in for Photon PUN (classic) with the game server replaced by a local stand-in (PhotonServer):
// offline mode, connect to a region, lobby, room list, create/join/rejoin/leave rooms, room properties,
// PhotonViews with RPCs and network instantiation, and the callbacks as PUN names them. One local client.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	// Photon's Hashtable: a missing key reads as null.
	public class Hashtable : Dictionary<object, object>
	{
		public new object this[object key] { get { object v; return TryGetValue(key, out v) ? v : null; } set { base[key] = value; } }
		public Hashtable() { }
	}
}

public enum ClientState { PeerCreated, ConnectingToMasterserver, ConnectedToMaster, JoinedLobby, Joining, Joined, Leaving, Disconnected }
public enum PhotonTargets { All, Others, MasterClient, AllBuffered, OthersBuffered }
public enum CloudRegionCode { eu, us, jp }

[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

public class TypedLobby { public static readonly TypedLobby Default = new TypedLobby(); }
public class AuthenticationValues { public string UserId; public AuthenticationValues(string userId) { UserId = userId; } }

public class RoomOptions
{
	public byte MaxPlayers;
	public int PlayerTtl;
	public int EmptyRoomTtl;
	public bool IsVisible = true;
	public bool IsOpen = true;
}

public class PhotonPlayer
{
	public int ID;
	public string NickName = string.Empty;
	public string UserId;
	public bool IsInactive;
	public bool IsLocal;
	public bool IsMasterClient { get { return PhotonNetwork.room != null && PhotonNetwork.room.MasterClientId == ID; } }
	public override string ToString() { return "#" + ID + " '" + NickName + "'"; }
}

public class RoomInfo
{
	public string Name;
	public byte MaxPlayers;
	public bool IsOpen = true, IsVisible = true;
	public Hashtable CustomProperties = new Hashtable();
	internal List<PhotonPlayer> Actors = new List<PhotonPlayer>();
	internal int PlayerTtl;
	internal int NextActor = 1;
	public int PlayerCount { get { return Actors.Count(a => !a.IsInactive); } }
}

public class Room : RoomInfo
{
	public int MasterClientId { get { PhotonPlayer m = Actors.Where(a => !a.IsInactive).OrderBy(a => a.ID).FirstOrDefault(); return m == null ? -1 : m.ID; } }

	// Merges the changes (null removes a key) and tells every MonoBehaviour, as PUN does.
	public void SetCustomProperties(Hashtable propertiesToSet)
	{
		Hashtable changed = new Hashtable();
		foreach (KeyValuePair<object, object> p in propertiesToSet)
		{
			if (p.Value == null) CustomProperties.Remove(p.Key); else CustomProperties[p.Key] = p.Value;
			changed[p.Key] = p.Value;
		}
		// The callback runs inside this call; with a server, PUN delivers it later, once the
		// change comes back.
		Engine.Broadcast("OnPhotonCustomRoomPropertiesChanged", changed);
	}
}

// The local stand-in of Photon's game server: its rooms, and the players other clients would be.
public static class PhotonServer
{
	public static Dictionary<string, Room> Rooms = new Dictionary<string, Room>();

	// A room that other clients hold: 'others' active players, and any user ids that left it inactive.
	public static Room AddRoom(string name, byte maxPlayers, int others, params string[] inactiveUserIds)
	{
		Room r = new Room { Name = name, MaxPlayers = maxPlayers, PlayerTtl = 60000 };
		for (int i = 0; i < others; i++) r.Actors.Add(new PhotonPlayer { ID = r.NextActor++, NickName = "Player" + r.NextActor, UserId = "remote" + i });
		foreach (string u in inactiveUserIds) r.Actors.Add(new PhotonPlayer { ID = r.NextActor++, UserId = u, IsInactive = true });
		Rooms[name] = r;
		return r;
	}

	public static void Reset() { Rooms.Clear(); }
}

public static class PhotonNetwork
{
	static ClientState State = ClientState.PeerCreated;
	static bool Offline;
	static Queue<Action> Pending = new Queue<Action>();
	static Stopwatch Clock = Stopwatch.StartNew();
	static Stopwatch PingClock = new Stopwatch();
	static int LastPing = 999;
	static Dictionary<int, PhotonView> Views = new Dictionary<int, PhotonView>();
	static int LastViewNumber = 10;

	public static Room room { get; private set; }
	public static PhotonPlayer player = new PhotonPlayer { ID = -1, IsLocal = true };
	public static AuthenticationValues AuthValues;
	public static int sendRateOnSerialize = 10;
	public static bool autoCleanUpPlayerObjects = true;
	public static string JoinRoom_LastRoomName = string.Empty;
	public static string playerName { get { return player.NickName; } set { player.NickName = value; } }

	static PhotonNetwork() { Engine.BeforeUpdate += Service; }

	// Answers what the server would answer, one round trip (a frame) after the request.
	static void Service() { int n = Pending.Count; for (int i = 0; i < n; i++) Pending.Dequeue()(); }
	static void Later(Action a) { if (Offline) a(); else Pending.Enqueue(a); }
	static void Callback(string name, params object[] args) { Engine.Broadcast(name, args); }

	public static void Reset()
	{
		Pending.Clear(); Views.Clear(); room = null; Offline = false; State = ClientState.PeerCreated; LastViewNumber = 10;
		player = new PhotonPlayer { ID = -1, IsLocal = true }; JoinRoom_LastRoomName = string.Empty; LastPing = 999;
	}

	public static ClientState connectionStateDetailed { get { return State; } }
	public static bool connected { get { return State != ClientState.PeerCreated && State != ClientState.Disconnected; } }
	public static bool isMasterClient { get { return Offline && room == null || room != null && room.MasterClientId == player.ID; } }
	public static double time { get { return Clock.Elapsed.TotalSeconds; } }
	public static PhotonPlayer[] playerList { get { return room == null ? new PhotonPlayer[] { player } : room.Actors.Where(a => !a.IsInactive).ToArray(); } }
	public static int countOfPlayers { get { return (connected && !Offline ? 1 : 0) + PhotonServer.Rooms.Values.Sum(r => r.Actors.Count(a => !a.IsInactive && !a.IsLocal)); } }
	/// <summary>
	/// Returns the time of the last connect round trip, or 999 before any, where PUN measures ping
	/// continuously.
	/// </summary>
	public static int GetPing() { return LastPing; }
	static string UserId { get { return AuthValues != null ? AuthValues.UserId : "local"; } }

	public static bool offlineMode
	{
		get { return Offline; }
		set
		{
			if (value == Offline) return;
			if (value && connected && !Offline) Disconnect();
			Offline = value;
			room = null;
			State = value ? ClientState.ConnectedToMaster : ClientState.PeerCreated;
			if (value) Callback("OnConnectedToMaster");
		}
	}

	public static bool ConnectToRegion(CloudRegionCode region, string gameVersion)
	{
		if (connected) return false;
		// Region and game version are ignored; the connection succeeds one frame later.
		State = ClientState.ConnectingToMasterserver;
		PingClock.Restart();
		Later(() =>
		{
			if (State != ClientState.ConnectingToMasterserver) return;
			LastPing = (int)PingClock.ElapsedMilliseconds;
			State = ClientState.ConnectedToMaster;
			Callback("OnConnectedToMaster");
		});
		return true;
	}

	public static void Disconnect()
	{
		bool inRoom = room != null;
		if (inRoom) LeaveRoomNow(true);
		Offline = false;
		Pending.Clear();
		bool was = connected;
		State = ClientState.PeerCreated;
		if (inRoom) Callback("OnLeftRoom");
		if (was) Callback("OnDisconnectedFromPhoton");
	}

	public static bool JoinLobby()
	{
		if (State != ClientState.ConnectedToMaster || Offline) return false;
		Later(() =>
		{
			State = ClientState.JoinedLobby;
			Callback("OnJoinedLobby");
			Callback("OnReceivedRoomListUpdate");
		});
		return true;
	}

	public static bool LeaveLobby()
	{
		if (State != ClientState.JoinedLobby) return false;
		State = ClientState.ConnectedToMaster;
		Callback("OnLeftLobby");
		return true;
	}

	public static RoomInfo[] GetRoomList()
	{
		return PhotonServer.Rooms.Values.Where(r => r.IsVisible && r.PlayerCount > 0).Cast<RoomInfo>().ToArray();
	}

	static bool CanAsk { get { return State == ClientState.ConnectedToMaster || State == ClientState.JoinedLobby; } }

	public static bool CreateRoom(string roomName, RoomOptions options, TypedLobby lobby)
	{
		if (!CanAsk) return false;
		options = options ?? new RoomOptions();
		if (roomName == null) roomName = Guid.NewGuid().ToString();
		State = ClientState.Joining;
		Later(() =>
		{
			if (!Offline && PhotonServer.Rooms.ContainsKey(roomName)) { Fail("OnPhotonCreateRoomFailed", 32766, "A game with the specified id already exist."); return; }
			Room r = new Room { Name = roomName, MaxPlayers = options.MaxPlayers, IsVisible = options.IsVisible, IsOpen = options.IsOpen, PlayerTtl = options.PlayerTtl };
			if (!Offline) PhotonServer.Rooms[roomName] = r;
			Enter(r, null);
			Callback("OnCreatedRoom");
			Callback("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!CanAsk) return false;
		JoinRoom_LastRoomName = roomName;
		State = ClientState.Joining;
		Later(() =>
		{
			Room r;
			if (!PhotonServer.Rooms.TryGetValue(roomName, out r)) { Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist"); return; }
			if (r.Actors.Any(a => a.IsInactive && a.UserId == UserId)) { Fail("OnPhotonJoinRoomFailed", 32749, "Found inactive UserId."); return; }
			if (!r.IsOpen || r.MaxPlayers > 0 && r.PlayerCount >= r.MaxPlayers) { Fail("OnPhotonJoinRoomFailed", 32765, "Game full"); return; }
			Enter(r, null);
			Callback("OnJoinedRoom");
		});
		return true;
	}

	public static bool ReJoinRoom(string roomName)
	{
		if (!CanAsk) return false;
		State = ClientState.Joining;
		Later(() =>
		{
			Room r;
			PhotonPlayer me = PhotonServer.Rooms.TryGetValue(roomName, out r) ? r.Actors.FirstOrDefault(a => a.IsInactive && a.UserId == UserId) : null;
			if (me == null) { Fail("OnPhotonJoinRoomFailed", 32758, "Game does not exist"); return; }
			Enter(r, me);
			Callback("OnJoinedRoom");
		});
		return true;
	}

	public static bool JoinRandomRoom()
	{
		if (!CanAsk) return false;
		State = ClientState.Joining;
		Later(() =>
		{
			Room r = PhotonServer.Rooms.Values.FirstOrDefault(x => x.IsOpen && x.IsVisible && x.PlayerCount > 0 && (x.MaxPlayers == 0 || x.PlayerCount < x.MaxPlayers));
			if (r == null) { Fail("OnPhotonRandomJoinFailed", 32760, "No match found"); return; }
			Enter(r, null);
			Callback("OnJoinedRoom");
		});
		return true;
	}

	static void Fail(string callback, int code, string message)
	{
		State = ClientState.ConnectedToMaster;
		Callback(callback, (object)new object[] { (short)code, message });
	}

	static void Enter(Room r, PhotonPlayer rejoining)
	{
		if (rejoining != null) { player = rejoining; player.IsInactive = false; }
		else { player = new PhotonPlayer { ID = r.NextActor++, NickName = player.NickName, UserId = UserId }; r.Actors.Add(player); }
		player.IsLocal = true;
		room = r;
		State = ClientState.Joined;
	}

	public static bool LeaveRoom()
	{
		if (room == null) return false;
		State = ClientState.Leaving;
		Later(() =>
		{
			LeaveRoomNow(true);
			State = ClientState.ConnectedToMaster;
			Callback("OnLeftRoom");
			Callback("OnConnectedToMaster");
		});
		return true;
	}

	static void LeaveRoomNow(bool becomeInactive)
	{
		if (becomeInactive && room.PlayerTtl != 0 && !Offline) player.IsInactive = true;
		else room.Actors.Remove(player);
		if (room.Actors.Count == 0) PhotonServer.Rooms.Remove(room.Name);
		room = null;
		player = new PhotonPlayer { ID = -1, IsLocal = true, NickName = player.NickName };
	}

	// Network instantiation: the prefab from Resources, its views numbered and given the data before Awake.
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		// The group argument is ignored here; PUN uses it for interest groups.
		return Spawn(prefabName, position, rotation, data, player);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!isMasterClient) return null;
		return Spawn(prefabName, position, rotation, data, null);
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, object[] data, PhotonPlayer owner)
	{
		GameObject prefab = Resources.Load(prefabName) as GameObject;
		if (prefab == null) { UnityEngine.Debug.LogError("PhotonNetwork.Instantiate: no prefab '" + prefabName + "' in Resources"); return null; }
		return (GameObject)Engine.Instantiate(prefab, position, rotation, go =>
		{
			foreach (PhotonView v in go.GetComponentsInChildren<PhotonView>(true))
			{
				// IDs here are the owner ID times 1000000 plus one counter shared by all owners,
				// where PUN uses the owner ID times 1000 plus a per-owner number.
				v.viewID = (owner == null ? 0 : owner.ID * 1000000) + ++LastViewNumber;
				v.owner = owner;
				v.instantiationData = data;
				Register(v);
			}
		});
	}

	internal static void Register(PhotonView v) { if (v.viewID != 0) Views[v.viewID] = v; }
	internal static PhotonView FindView(int id) { PhotonView v; return Views.TryGetValue(id, out v) && v != null ? v : null; }

	/// <summary>
	/// Destroys only locally and checks no ownership, where PUN refuses a client that is neither
	/// owner nor master and removes the object on every client.
	/// </summary>
	public static void Destroy(GameObject go) { if (go != null) UnityEngine.Object.Destroy(go); }
	public static void Destroy(PhotonView view) { if (view != null) UnityEngine.Object.Destroy(view.gameObject); }
}

public class PhotonView : MonoBehaviour
{
	public int viewID;
	public PhotonPlayer owner;
	public object[] instantiationData;

	public bool isMine { get { return owner == null ? PhotonNetwork.isMasterClient : owner.IsLocal && owner == PhotonNetwork.player; } }

	void Awake() { PhotonNetwork.Register(this); }

	public static PhotonView Find(int viewID) { return PhotonNetwork.FindView(viewID); }

	// Calls the [PunRPC] method of that name whose parameters take these arguments; on this single client
	// the targets that include it run it at once.
	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		parameters = parameters ?? new object[0];
		// No other clients exist here, so Others targets run nothing and buffered calls are not
		// kept for later joiners.
		if (target == PhotonTargets.Others || target == PhotonTargets.OthersBuffered) return;
		if (target == PhotonTargets.MasterClient && !PhotonNetwork.isMasterClient) return;
		foreach (MonoBehaviour mb in GetComponents<MonoBehaviour>())
			for (Type t = mb.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (m.Name != methodName || !m.IsDefined(typeof(PunRPC), false)) continue;
					ParameterInfo[] ps = m.GetParameters();
					if (ps.Length != parameters.Length) continue;
					bool fits = true;
					for (int i = 0; i < ps.Length; i++)
						if (parameters[i] == null ? ps[i].ParameterType.IsValueType : ps[i].ParameterType != parameters[i].GetType() && !(ps[i].ParameterType.IsArray && ps[i].ParameterType.IsInstanceOfType(parameters[i]))) fits = false;
					if (!fits) continue;
					object r;
					try { r = m.Invoke(mb, parameters); }
					catch (TargetInvocationException e) { System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(e.InnerException).Throw(); throw; }
					if (r is IEnumerator) mb.StartCoroutine((IEnumerator)r);
					return;
				}
		UnityEngine.Debug.LogError("PhotonView with ID " + viewID + ": no [PunRPC] method '" + methodName + "' that takes these parameters.");
	}
}
