/*
 * Loads a level from a seed. LoadLevel clears the world; unless resetting, it builds rooms from
 * the texts in Resources/Levels, spawns this client's players and updates game over stats.
 * BuildRoom makes one room object with its meshes, colliders, portals and enemy waves, and
 * AddColliders merges block runs into boxes. IsCurrentlyLoadingLevel stays true for the whole
 * coroutine and is cleared on both ways out.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class LevelMaster : MonoBehaviour
{
	static string[] Glitches = new string[] { "StrongerEnemies", "PloppingEnemies", "ExtraEnemyWave" };

	// -1: the reset (all removed, the run's room properties cleared). Else the level of that seed.
	IEnumerator LoadLevel(int _Level)
	{
		IsCurrentlyLoadingLevel = true;
		RemoveAll();
		_LevelSettings = null;
		_LevelSettings_Hash.Clear();
		PlayerStartPoints.Clear();
		IngameGui.LevelArray_Visited_Hash.Clear();
		IngameGui.LevelArray_SomeSecretTaken_Hash.Clear();
		IngameGui.SetVisitedLevels();

		if (_Level == -1)
		{
			if (PhotonNetwork.isMasterClient)
			{
				ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
				foreach (object Key in PhotonNetwork.room.CustomProperties.Keys)
				{
					// On reset, the master client removes every room property except those ending
					// in LocalPlayerCount, since a null value removes a key.
					if (!Key.ToString().EndsWith("LocalPlayerCount")) hash.Add(Key, null);
				}
				PhotonNetwork.room.SetCustomProperties(hash);
			}
			IsCurrentlyLoadingLevel = false;
			yield break;
		}

		Level_ID = _Level;
		// Read before the yield, so LevelIndex must already be an int room property.
		int _LevelIndex = (int)PhotonNetwork.room.CustomProperties["LevelIndex"];
		yield return null;
		ItemList.InitItemList();

		if (PhotonNetwork.isMasterClient && !PhotonNetwork.room.CustomProperties.ContainsKey("UnlockedMaxWorld"))
		{
			UnlockedMaxWorld = ES3.Load<int>("ProgressLevel", MainNetwork._ES3Settings);
			ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
			hash.Add("UnlockedMaxWorld", UnlockedMaxWorld);
			PhotonNetwork.room.SetCustomProperties(hash);
		}

		// the seed picks the rooms, their colours and glitches
		List<LevelData> Normal = new List<LevelData>();
		LevelData Hub = null, Boss = null, Final = null;
		// One file each is taken for Hub, Boss and Final4, and the last one found wins; every
		// other file, whatever its event, is a normal room.
		foreach (Object Level in Resources.LoadAll("Levels"))
		{
			LevelData Data = new LevelData(Level.name, ((TextAsset)Level).text);
			if (Data.Event == "Hub") Hub = Data;
			else if (Data.Event == "Boss") Boss = Data;
			else if (Data.Event == "Final4") Final = Data;
			else Normal.Add(Data);
		}

		// Every Random call up to the reseed follows this seed, so clients with the same seed get
		// the same rooms, hue, glitches and rewards. Adding or reordering Random calls in between
		// changes that outcome.
		Random.InitState(_Level);
		List<LevelData> Rooms = new List<LevelData>();
		// Index 0 is the hub and 6 the final room. Otherwise it takes min(2 + index, 6) normal
		// rooms, repeats allowed, then the boss: index 1 gives 3 rooms plus the boss, and index 4
		// or more gives 6 plus the boss.
		if (_LevelIndex == 0)
		{
			Rooms.Add(Hub);
		}
		else if (_LevelIndex == 6)
		{
			Rooms.Add(Final);
		}
		else
		{
			int RoomCount = Mathf.Min(2 + _LevelIndex, 6);
			for (int i = 0; i < RoomCount; i++) Rooms.Add(Normal[Random.Range(0, Normal.Count)]);
			Rooms.Add(Boss);
		}

		float Hue = Random.value;
		for (int i = 0; i < Rooms.Count; i++)
		{
			LevelSettings Settings = BuildRoom(Rooms[i], i, Hue);
			// From index 1 on, each normal room has a 30% chance of a glitch; special rooms get no
			// glitch and no random reward.
			if (_LevelIndex >= 1 && Settings.IsSpecialRoom == false && Random.value <= 0.3f)
			{
				Settings.Glitch = Glitches[Random.Range(0, Glitches.Length)];
				if (Settings.Glitch == "ExtraEnemyWave" && Settings.EnemyList.Count > 0)
				{
					// one wave more: a copy of its last wave
					List<Hashtable> ExtraWave = new List<Hashtable>();
					foreach (Hashtable EnemyHash in Settings.EnemyList[Settings.EnemyList.Count - 1])
					{
						// Clone is shallow and keeps EnemyID, so the extra wave repeats the last
						// wave's IDs.
						ExtraWave.Add((Hashtable)EnemyHash.Clone());
					}
					Settings.EnemyList.Add(ExtraWave);
				}
			}
			if (Settings.IsSpecialRoom == false && Random.value <= 0.5f)
			{
				Hashtable Reward = new Hashtable();
				Reward.Add("Item", true);
				Settings.RewardsList.Add(Reward);
			}
			// Room 0 becomes the current room, and its start point is where players spawn.
			if (i == 0)
			{
				_LevelSettings = Settings;
				_LevelData = Rooms[i];
			}
		}
		Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10));

		LevelIndex = _LevelIndex;
		string PlayerName = "P1";
		if (PhotonNetwork.playerName != string.Empty)
		{
			PlayerName = PhotonNetwork.playerName;
		}
		PhotonNetwork.Instantiate("Player", PlayerStartPoints[0], Quaternion.identity, 0, new object[] { PlayerPrefs.GetFloat("PlayerColor", MainNetwork.PlayerColor), PlayerName, 0 });
		for (int i = 1; i < MainNetwork.LocalPlayersEnabled.Length; i++)
		{
			if (MainNetwork.LocalPlayersEnabled[i])
			{
				// Extra local players stand 2 units apart and shift hue by 0.25 each, wrapped: a
				// hue of 0.9 becomes 0.15 for player 2.
				PhotonNetwork.Instantiate("Player", PlayerStartPoints[0] + Vector3.right * i * 2, Quaternion.identity, 0, new object[] { Mathf.Repeat(PlayerPrefs.GetFloat("PlayerColor", MainNetwork.PlayerColor) + i * 0.25f, 1), "P" + (i + 1).ToString(), i });
			}
		}
		MainNetwork.SetLevelObjectsActive();
		// The hub resets the game over stats; every other level counts as one level advanced.
		if (LevelIndex == 0)
		{
			MainNetwork.ResetGameOverStats();
		}
		else
		{
			MainNetwork.GameOverStats("LevelsAdvanced", 1);
		}

		IsCurrentlyLoadingLevel = false;
	}

	LevelSettings BuildRoom(LevelData Data, int Index, float Hue)
	{
		int Zpos = Index * 100;
		GameObject Room = new GameObject("Level_" + Index + "_" + Data.Name);
		Room.transform.parent = _Transform;
		Room.transform.position = new Vector3(0, 0, Zpos);
		LevelSettings Settings = Room.AddComponent<LevelSettings>();
		Settings.Zpos = Zpos;
		Settings.Level_Pos = new Vector2(Index, 0);
		Settings.Event = Data.Event;
		// Any room with an event is special: it gets no glitch and no random reward.
		Settings.IsSpecialRoom = Data.Event != string.Empty;
		Settings.Blocks_Color = Color.HSVToRGB(Hue, 0.6f, 0.8f);
		Settings.BG_Blocks_Color = Color.HSVToRGB(Hue, 0.5f, 0.3f);
		Settings.Lava_Blocks_Color = Color.HSVToRGB(Mathf.Repeat(Hue + 0.5f, 1), 1f, 1f);
		Settings.Cam_Color = Color.HSVToRGB(Hue, 0.6f, 0.12f);
		Settings.LevelBounds = new Bounds(new Vector3(Data.Size.x / 2, Data.Size.y / 2, Zpos), new Vector3(Data.Size.x, Data.Size.y, 1));
		_LevelSettings_Hash[Zpos] = Settings;

		Material[] Materials = new Material[] { Blocks, BG_Blocks, Lava_Blocks };
		for (int type = 0; type < 3; type++)
		{
			foreach (Mesh _Mesh in MyFunctions.MyFunctions.GenMesh(Data.Blocks, type, true))
			{
				GameObject MeshObject = AddMarker(Materials[type].name, Vector2.zero, Room.transform);
				if (type == 1)
				{
					MeshObject.transform.localPosition = Vector3.forward * 2;
				}
				MeshObject.AddComponent<MeshFilter>().sharedMesh = _Mesh;
				MeshObject.AddComponent<MeshRenderer>().sharedMaterial = Materials[type];
				if (type == 0) MyFunctions.MyFunctions.AddOutlines(MeshObject.GetComponent<Renderer>(), Settings.Blocks_Color);
				LocalLevelObjects.Add(MeshObject);
			}
		}
		AddColliders(Data, Room.transform);

		if (Index == 0)
		{
			PlayerStartPoints.Add(new Vector3(Data.PlayerStart.x, Data.PlayerStart.y, Zpos));
		}
		foreach (Vector2 Pos in Data.Portals)
		{
			// With several O marks each gets a Portal, but Settings.Portal keeps only the last.
			Settings.Portal = AddMarker("Portal", Pos, Room.transform).transform;
			Settings.Portal.gameObject.AddComponent<Portal>();
		}
		foreach (Vector2 Pos in Data.BossPortals)
		{
			Settings.Portal_Boss = AddMarker("Portal_Boss", Pos, Room.transform).transform;
			Settings.Portal_Boss.gameObject.AddComponent<Portal_Boss>();
		}

		int EnemyID = 0;
		foreach (KeyValuePair<char, Vector2> Enemy in Data.Enemies)
		{
			// Lowercase letters are wave 0 and uppercase wave 1; w or W is a worm and any other
			// letter a snake. Wave lists are added up to the needed index, so a room with only
			// uppercase enemies still has an empty wave 0.
			int Wave = 0;
			if (char.IsUpper(Enemy.Key))
			{
				Wave = 1;
			}
			while (Settings.EnemyList.Count <= Wave) Settings.EnemyList.Add(new List<Hashtable>());
			Hashtable EnemyHash = new Hashtable();
			if (char.ToLower(Enemy.Key) == 'w')
			{
				EnemyHash.Add("Name", "worm");
			}
			else
			{
				EnemyHash.Add("Name", "snake");
			}
			EnemyHash.Add("EnemyID", EnemyID++);
			EnemyHash.Add("Pos", new Vector3(Enemy.Value.x, Enemy.Value.y, Zpos));
			EnemyHash.Add("GameObject", null);
			Settings.EnemyList[Wave].Add(EnemyHash);
			// Every enemy position also serves as a spawn point for Twitch.AddMoreEnemies.
			Settings.EnemySpawnPoints.Add(Enemy.Value);
		}
		return Settings;
	}

	static GameObject AddMarker(string Name, Vector2 Pos, Transform Room)
	{
		GameObject Marker = new GameObject(Name);
		Marker.transform.parent = Room;
		Marker.transform.localPosition = new Vector3(Pos.x, Pos.y, 0);
		return Marker;
	}

	// One box collider a run of solid blocks in a row: blocks in layer Default, lava in Lava.
	static void AddColliders(LevelData Data, Transform Room)
	{
		Dictionary<Vector2, int> Grid = new Dictionary<Vector2, int>();
		foreach (Block _Block in Data.Blocks) Grid[_Block.pos] = _Block.type;
		for (int y = 0; y < Data.Size.y; y++)
		{
			for (int x = 0; x < Data.Size.x; x++)
			{
				int type;
				// Empty and background cells get no collider.
				if (!Grid.TryGetValue(new Vector2(x, y), out type) || type == 1) continue;
				// Extends the run while the next cell has the same type: the row ##~ gives one
				// 2-wide block box centred at x 0.5 and a separate lava box at x 2. x stays at the
				// run's end for the loop.
				int Start = x;
				int Next;
				while (Grid.TryGetValue(new Vector2(x + 1, y), out Next) && Next == type) x++;
				GameObject Collider = AddMarker("Collider", new Vector2((Start + x) / 2f, y), Room);
				if (type == 2)
				{
					Collider.name = "Lava";
					Collider.layer = LayerMask.NameToLayer("Lava");
				}
				Collider.AddComponent<BoxCollider>().size = new Vector3(x - Start + 1, 1, 10);
			}
		}
	}
}
