/*
 * Persistent game controller that holds run-wide static state and drives the networked session
 * through Photon. Awake reads settings from PlayerPrefs and adds any missing keys to the encrypted
 * ES3 save file. Start applies volumes and the Photon user ID, and Update runs the per-frame
 * rules: menu and cursor, room-clear detection, split-screen spawning, room timers, wipe and
 * revive handling, following the master between rooms, and coin drops. The master advances a run
 * by writing "LevelIndex" and "Level" into room custom properties, and any property change sets
 * Do_SpawnLevelEnemys, which the next Update turns into a SpawnLevelEnemys pass. The RPCs below
 * copy wave, timer and reward state onto every client's LevelSettings, finding each room by its z
 * position rounded to a multiple of 100.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using MyFunctions;
using UnityEngine;
using System.IO;
using System.IO.Compression;
using ExitGames.Client.Photon;
using UnityEngine.Audio;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MainNetwork : MonoBehaviour
{
	public static string GameVersion = "v1.02 'Release Update' (with Seeds!)";
	/// <summary>
	/// Passed as the AES key when Awake builds _ES3Settings, so the save file can only be read back
	/// with the same value.
	/// </summary>
	public static string ESKey = "ES3_ENCRYPTION_KEY_PLACEHOLDER";
	/// <summary>
	/// Built once in Awake. Every ES3 call in this class passes it, so a save or load made before
	/// Awake runs would see null.
	/// </summary>
	public static ES3Settings _ES3Settings = null;
	/// <summary>
	/// Update clears this every frame unless the menu is open and the room holds a single Photon
	/// player, so a pause only lasts in solo play with the menu showing. While it is set, the
	/// master's room timer stops advancing.
	/// </summary>
	public static bool GamePaused = false;
	/// <summary>
	/// Incremented by RoomCleared each time a room with enemies finishes. Nothing in this class
	/// resets it.
	/// </summary>
	public static int RoomsCleared = 0;

	public static AudioMixer _AudioMixer;
	public static bool AllowDebug = false;
	/// <summary>
	/// Gates the Delete-key enemy wipe at the end of Update. Awake sets only AllowDebug, not this
	/// flag.
	/// </summary>
	public static bool Debug = false;
	public static bool DebugSuperStrong = false;
	public static bool BypassSteamVerification = false;
	public static bool DoRejoin = false;
	float MakeRoomVisibleDelayed;
	public float bla;

	/// <summary>
	/// This object's PhotonView, through which every RPC in this class is sent and received.
	/// </summary>
	public static PhotonView _PhotonView;
	public static bool IsVillainScene = false;
	public static bool IsEndingScene = false;
	public static bool IsEndingSceneAlsoPlayersDownTakeDmg = false;
	/// <summary>
	/// Recomputed by each Update while joined and in a level. It is true when no active player has
	/// a positive "Health" room property.
	/// </summary>
	public static bool AllPlayersDead = false;
	public static Transform DoCustomize = null;
	public static string DoCustomizeWhat = string.Empty;
	/// <summary>
	/// Sum of every room's floored RoomTimer, refreshed by Set_WorldTimer. Update adds the current
	/// room's running timer to it for the live display.
	/// </summary>
	public static int WorldTimerAll = 0;
	/// <summary>
	/// "mm:ss" text written by Update and by Set_WorldTimer.
	/// </summary>
	public static string WorldTimer = string.Empty;
	/// <summary>
	/// Countdown in seconds. When it reaches zero the master broadcasts Set_RoomCurrentTime and
	/// resets it to 1, so clients get the running time about once per second.
	/// </summary>
	float TimerToSendCurrentRoomTime;
	/// <summary>
	/// Latch that lets Update stamp "DeathTime" only once per change from some players alive to all
	/// players dead.
	/// </summary>
	bool SetDeathTime;

	public static bool Do_SetLevelObjectsActive = false;
	/// <summary>
	/// Raised by OnPhotonCustomRoomPropertiesChanged and consumed by the next Update, which runs
	/// SpawnLevelEnemys on the master only.
	/// </summary>
	public static bool Do_SpawnLevelEnemys = false;

	public static int PlayerMaxItems = -1;

	public Transform MainCamera_Transform;
	Camera MainCamera_Camera;
	public static Transform MyPlayer = null;
	public static Player MyPlayerScript = null;
	public static PhotonView MyPlayerPhotonView = null;

	public static Transform MasterClientPlayer = null;
	public static Player MasterClientPlayerScript = null;

	public static AudioSource ButtonClick;

	/// <summary>
	/// Starts empty. Update, SpawnLevelEnemys and several RPCs scan it to reach each player's
	/// PhotonView, Player script and Transform.
	/// </summary>
	public static PlayerComponents[] PlayersComponents = new PlayerComponents[0];

	public static Transform _Players;

	public static int DoDropItem = 0;
	public static int DoChat = 0;

	public static string _Level_Name = "-0";
	public static Transform _Level_Transform;

	public Material Blocks;
	public Material BG_Blocks;
	public Material Lava_Blocks;

	LevelMaster _LevelMaster;

	public static GameObject _MainMenu;
	public static MyInputManager _MyInputManager;

	public static GameObject _MouseCursor;

	public GameObject ZoneUnlockMsg;
	public static GameObject _ZoneUnlockMsg;

	public static ChallengesManager _ChallengesManager;

	public static System.Collections.Hashtable PickupsThatCouldNotBeDropped = new System.Collections.Hashtable();

	/// <summary>
	/// When it is non-blank after trimming, GenerateLevel uses the hash of the text as the level
	/// value instead of a random one.
	/// </summary>
	public static string Seed = "";

	/// <summary>
	/// One flag per local split-screen slot. Slot 0 is the main player, slots 1 to 3 are spawned or
	/// destroyed by Update in the hub, and OnJoinedRoom publishes how many flags are true.
	/// </summary>
	public static bool[] LocalPlayersEnabled = new bool[] { true, false, false, false };
	public static bool SimpleEnemyColors = false;
	public static bool ExtraEnemyOutline = true;
	public static bool ExtraPlayerOutline = false;
	public static int ImageQuality = 0;
	public Resolution[] Resolutions;

	/// <summary>
	/// Fallback hue when no "PlayerColor" preference exists. Update offsets each extra local player
	/// by a quarter of the hue circle.
	/// </summary>
	public static float PlayerColor = 0.53f;
	public static bool DmgNumbers = false;

	public static bool FreeRoam = false;
	float LevelSlider = 0f;
	/// <summary>
	/// Filled from Resources "Levels" in Awake, which also sets LevelToLoad to the first entry's
	/// name.
	/// </summary>
	UnityEngine.Object[] Levels;
	public static string LevelToLoad = string.Empty;

	Vector2 StartScreenSize;

	public Texture whitePixel;
	public Texture Gamepad_Guide;
	int PlayerInputToEdit = 0;

	/// <summary>
	/// Counts down by frame time in Update and is clamped to the range 0 to 99.
	/// </summary>
	float WaitDelayBeforeGameStart = 0f;

	/// <summary>
	/// Mirrors the room's player count while joined and drops to 0 once the client is back at the
	/// master server. A value above 1 makes OnApplicationQuit and OnConnectionFail stamp
	/// SuddenRoomDisconnect.
	/// </summary>
	public static int SuddenRoomDisconnect_PlayerCount = 0;
	/// <summary>
	/// Parsed in Awake from the comma-separated stamp that OnApplicationQuit or OnConnectionFail
	/// stored in PlayerPrefs.
	/// </summary>
	public static DateTime SuddenRoomDisconnect;
	/// <summary>
	/// Reset to 60 by Update whenever an online client is not joined to a room.
	/// </summary>
	public static float PublicRoomCloseTimer = 0f;

	/// <summary>
	/// "Room-" plus an integer from 0 to 9998, because Random.Range with int arguments excludes its
	/// upper bound.
	/// </summary>
	public string RoomName = string.Empty;
	int[] CoinDrop = new int[4];
	float[] CoinDropTime = new float[4];
	/// <summary>
	/// Raised by DoExplodeNew before each cluster-bomb RPC. DoClusterBomb uses it both as the
	/// random seed and as a name suffix.
	/// </summary>
	int ClusterBombID = 1;

	// Awake is called before OnEnable()
	void Awake()
	{
		// Only allow Debug Mode on the Unity editor or if there is file next to the .exe called "debug.txt" or "debug"
		if (Application.isEditor || File.Exists(Application.dataPath + "/debug.txt") || File.Exists(Application.dataPath + "/debug"))
		{
			AllowDebug = true;
		}
		// File called "BypassSteamVerification.txt" next to the .exe will make the game be playable as steam user even when they account is not verified
		// intended to be used for offline play
		if (File.Exists(Application.dataPath + "/BypassSteamVerification.txt"))
		{
			BypassSteamVerification = true;
		}

		// Keeps this object across scene loads, so the static references set below keep pointing
		// at one live instance.
		DontDestroyOnLoad(this.gameObject);

		StartScreenSize = new Vector2(Screen.width, Screen.height);

		Resolutions = Screen.resolutions;
		_AudioMixer = Resources.Load<AudioMixer>("Audio/GlobalMixer");
		_PhotonView = GetComponent<PhotonView>();
		// Each Find needs the named object to be active in the scene at Awake. If one is absent,
		// the chained GetComponent throws and the rest of Awake does not run.
		_LevelMaster = GameObject.Find("LoadedLevels").GetComponent<LevelMaster>();
		_MainMenu = GameObject.Find("MainMenu");
		_MouseCursor = GameObject.Find("MouseCursor");
		_MyInputManager = GameObject.Find("InputManager").GetComponent<MyInputManager>();
		_ZoneUnlockMsg = ZoneUnlockMsg;
		_ChallengesManager = GameObject.Find("ChallengesManager").GetComponent<ChallengesManager>();
		ButtonClick = GameObject.Find("Audio_ButtonClick").GetComponent<AudioSource>();

		MainCamera_Camera = MainCamera_Transform.GetComponent<Camera>();

		// Iterating a Transform visits only its direct children. If two children share a name, the
		// later one wins.
		foreach (Transform GO in transform)
		{
			if (GO.gameObject.name == "Players")
			{
				_Players = GO;
			}

			if (GO.gameObject.name == "LoadedLevels")
			{
				_Level_Transform = GO;
			}
		}

		// Levels[0] needs at least one asset in Resources/Levels; with an empty folder this index
		// throws.
		Levels = Resources.LoadAll("Levels");
		LevelToLoad = Levels[0].name;

		// The second argument of each PlayerPrefs getter below is the value used on a first
		// launch, when no preference has been stored yet.
		Cam.minOrthographicSize = PlayerPrefs.GetFloat("CameraZoom5", 36);

		IngameGui.GuiScale = PlayerPrefs.GetFloat("GuiScale", 1);

		// The stored "VSync" integer is applied as a quality level index, not as a vSyncCount.
		QualitySettings.SetQualityLevel(PlayerPrefs.GetInt("VSync", 0), true);
		Application.targetFrameRate = PlayerPrefs.GetInt("MaxFps2", 120);
		IngameGui.ShowFps = PlayerPrefs.GetInt("ShowFps", 0) == 1;
		SimpleEnemyColors = PlayerPrefs.GetInt("SimpleEnemyColors", 0) == 1;
		// With no stored key this yields false, which replaces the field initializer of true.
		ExtraEnemyOutline = PlayerPrefs.GetInt("ExtraEnemyOutline", 0) == 1;
		ExtraPlayerOutline = PlayerPrefs.GetInt("ExtraPlayerOutline", 0) == 1;
		ImageQuality = PlayerPrefs.GetInt("ImageQuality", 0);
		GameObject.Find("MainCamera").GetComponent<Camera>().allowMSAA = PlayerPrefs.GetInt("Antialiasing", 1) == 1;

		RoomName = "Room-" + UnityEngine.Random.Range(0, 9999).ToString();

		// The stored text holds six comma-separated integers (year, month, day, hour, minute,
		// second) in the order OnApplicationQuit and OnConnectionFail write them. ","[0] is the
		// comma character passed to Split.
		if (PlayerPrefs.GetString("SuddenRoomDisconnect", string.Empty) != string.Empty)
		{
			SuddenRoomDisconnect = new DateTime(
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[0]),
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[1]),
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[2]),
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[3]),
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[4]),
				int.Parse(PlayerPrefs.GetString("SuddenRoomDisconnect").Split(","[0])[5])
				);
		}
		else
		{
			SuddenRoomDisconnect = new DateTime(1111, 1, 1);
		}

		// Uses AES with ESKey. The location, the directory and the relative path
		// "../SaveData.glitch" together decide where the file lives, resolved against Unity's
		// persistent data directory.
		_ES3Settings = new ES3Settings(ES3.EncryptionType.AES, MainNetwork.ESKey);
		_ES3Settings.location = ES3.Location.File;
		_ES3Settings.directory = ES3.Directory.PersistentDataPath;
		_ES3Settings.path = "../SaveData.glitch";
		// Writing this key first makes sure the file exists before the KeyExists checks below read
		// it.
		ES3.Save<int>("CreateFile", 1, MainNetwork._ES3Settings);

		// Each block writes its default only when the key is absent, so existing progress is never
		// overwritten. "Chap" is the single starting character and "Default" the starting skin.
		if (!ES3.KeyExists("UnlockedItems_V2", MainNetwork._ES3Settings))
		{
			ES3.Save<List<string>>("UnlockedItems_V2", new List<string>(), MainNetwork._ES3Settings);
		}

		if (!ES3.KeyExists("UnlockedChars_V2", MainNetwork._ES3Settings))
		{
			ES3.Save<List<string>>("UnlockedChars_V2", new List<string> { "Chap" }, MainNetwork._ES3Settings);
		}

		// "ProgressLevel" is seeded together with "Progress", and only when "Progress" is missing.
		// The two WinStreak keys are handled the same way below.
		if (!ES3.KeyExists("Progress", MainNetwork._ES3Settings))
		{
			ES3.Save<int>("Progress", 0, MainNetwork._ES3Settings);
			ES3.Save<int>("ProgressLevel", 0, MainNetwork._ES3Settings);
		}

		if (!ES3.KeyExists("UnlockedSkins", MainNetwork._ES3Settings))
		{
			ES3.Save<List<string>>("UnlockedSkins", new List<string> { "Default" }, MainNetwork._ES3Settings);
		}

		if (!ES3.KeyExists("UnlockedMaxDifficulty", MainNetwork._ES3Settings))
		{
			ES3.Save<int>("UnlockedMaxDifficulty", 0, MainNetwork._ES3Settings);
		}

		if (!ES3.KeyExists("VillainProgress_0", MainNetwork._ES3Settings))
		{
			ES3.Save<int>("VillainProgress_0", 0, MainNetwork._ES3Settings);
		}

		if (!ES3.KeyExists("WinStreak", MainNetwork._ES3Settings))
		{
			ES3.Save<int>("WinStreak", 0, MainNetwork._ES3Settings);
			ES3.Save<bool>("WinStreak_CurrentlyInGame", false, MainNetwork._ES3Settings);
		}

		// Loads every asset under Resources once at startup and prints how many real-time seconds
		// it took.
		var StartTime = Time.realtimeSinceStartup;
		Resources.LoadAll(string.Empty);
		print("PreloadResources Time: " + (Time.realtimeSinceStartup - StartTime).ToString());

		// Initialize Twitch
		string[] CommandLineArguments = System.Environment.GetCommandLineArgs();
		// Any argument that contains "Twitch" as a case-sensitive substring switches the
		// integration on. One match is enough, so the loop breaks there.
		for (int i = 0; i < CommandLineArguments.Length; i++)
		{
			if (CommandLineArguments[i].Contains("Twitch"))
			{
				Twitch.IsActive = true;
				break;
			}
		}
	}

	// Start is called before the first frame update
	void Start()
	{
		// Stored volumes are linear values from 0 to 1, and SetVolume maps them to mixer decibels.
		SetVolume("Master", PlayerPrefs.GetFloat("GlobalVolume_v4", 0.5f));
		SetVolume("Music", PlayerPrefs.GetFloat("MusicVolume_v4", 1f));
		SetVolume("Sound", PlayerPrefs.GetFloat("SoundVolume_v4", 1f));

		// Observed PhotonViews are serialized 15 times per second.
		PhotonNetwork.sendRateOnSerialize = 15;
		// With this off, networked objects a player instantiated are not destroyed when that
		// player leaves the room.
		PhotonNetwork.autoCleanUpPlayerObjects = false;

		// GetString returns an empty string for a missing key. The first launch therefore creates
		// a random ID from 0 to 9999998, and every later launch reuses it as the Photon user ID.
		if (PlayerPrefs.GetString("UserID") == string.Empty)
		{
			PlayerPrefs.SetString("UserID", UnityEngine.Random.Range(0, 9999999).ToString());
		}
		PhotonNetwork.AuthValues = new AuthenticationValues(PlayerPrefs.GetString("UserID"));
	}

	// Update is called once per frame
	void Update()
	{
		if (MainMenu.Open == false || PhotonNetwork.playerList.Length > 1)
		{
			GamePaused = false;
		}

		// Alt+Enter toggles between fullscreen at the last entry of Screen.resolutions and a
		// window at half that size. For example, 1920x1080 becomes a 960x540 window.
		if (Input.GetKey(KeyCode.LeftAlt) && Input.GetKeyDown(KeyCode.Return))
		{
			if (Screen.fullScreen == false)
			{
				Screen.SetResolution(Resolutions[Resolutions.Length - 1].width, Resolutions[Resolutions.Length - 1].height, true);
			}
			else
			{
				Screen.SetResolution(Resolutions[Resolutions.Length - 1].width / 2, Resolutions[Resolutions.Length - 1].height / 2, false);
			}
		}

		// The system cursor always stays hidden. The in-game _MouseCursor object is shown only
		// while no level is loaded, chat is open or the menu is open, and only when local player 0
		// uses input type 0.
		Cursor.visible = false;
		if (LevelMaster.Level_ID == -1 || DoChat > 0 || MainMenu.Open)
		{
			if (MyInputManager.PlayerInputType[0] == 0)
			{
				if (_MouseCursor.activeSelf == false)
				{
					_MouseCursor.SetActive(true);
				}
			}
			else
			{
				if (_MouseCursor.activeSelf == true)
				{
					_MouseCursor.SetActive(false);
				}
			}
		}
		else
		{
			if (_MouseCursor.activeSelf == true)
			{
				_MouseCursor.SetActive(false);
			}
		}

		// This only opens the menu. It is blocked during a portal transition and until
		// MainMenu.EnableAgainDelay has passed, and opening the menu pushes that delay 0.1 s
		// ahead.
		if (Input.GetKeyDown(KeyCode.Escape) || MyInputManager.Input_Menu)
		{
			if (Portal.PlayerIsPorting == false && MainMenu.EnableAgainDelay < Time.time)
			{
				if (_MainMenu.activeSelf == false)
				{
					_MainMenu.SetActive(true);
					MainMenu.EnableAgainDelay = Time.time + 0.1f;
				}
			}
		}

		// With no level loaded, the menu is forced open every frame.
		if (LevelMaster.Level_ID == -1 && _MainMenu.activeSelf == false)
		{
			_MainMenu.SetActive(true);
		}

		// Per-client room-clear tracking keyed by the room's Zpos. A room enters RoomsClearedHash
		// as "Start" once it has enemies, and flips to "End" when its enemies are gone and every
		// wave has spawned, so RoomCleared runs once per room. For example, 0 enemies with
		// EnemyWave 2 on a 2-wave list satisfies 2 >= 2. Outside levels (LevelIndex below 1) the
		// table is emptied. MyPlayerScript must be set whenever LevelIndex is 1 or more.
		if (LevelMaster.LevelIndex >= 1)
		{
			if (MyPlayerScript.Current_LevelSettings != null)
			{
				if (MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && RoomsClearedHash.Contains(MyPlayerScript.Current_LevelSettings.Zpos) == false)
				{
					RoomsClearedHash.Add(MyPlayerScript.Current_LevelSettings.Zpos, "Start");
				}

				// if no enemies left and enemy list is over
				if (MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MyPlayerScript.Current_LevelSettings.EnemyWave >= MyPlayerScript.Current_LevelSettings.EnemyList.Count && RoomsClearedHash.Contains(MyPlayerScript.Current_LevelSettings.Zpos) && (string)RoomsClearedHash[MyPlayerScript.Current_LevelSettings.Zpos] == "Start")
				{
					RoomsClearedHash[MyPlayerScript.Current_LevelSettings.Zpos] = "End";
					RoomCleared();
				}
			}
		}
		else if (RoomsClearedHash.Count > 0)
		{
			RoomsClearedHash.Clear();
		}

		// In the hub (LevelIndex 0), keeps local slots 1 to 3 in step with LocalPlayersEnabled. An
		// enabled slot without a player is instantiated at the main player and teleported up to 3
		// units sideways, and a disabled slot that has a player is destroyed. The instantiation
		// data is hue, name ("P2" to "P4") and slot. The hue wraps with Repeat: 0.53 + 3 × 0.25 =
		// 1.28 becomes 0.28.
		if (LevelMaster.LevelIndex == 0)
		{
			for (int i = 1; i < LocalPlayersEnabled.Length; i++)
			{
				Transform GO = null;
				foreach (var player in PlayersComponents)
				{
					if (player._Player.LocalPlayer == i)
					{
						GO = player._Transform;
						break;
					}
				}

				if (LocalPlayersEnabled[i] && GO == null)
				{
					PhotonNetwork.Instantiate("Player", MyPlayer.position, Quaternion.identity, 0, new object[] { Mathf.Repeat(PlayerPrefs.GetFloat("PlayerColor", PlayerColor) + i * 0.25f, 1), "P" + (i + 1).ToString(), i }).GetComponent<PhotonView>().RPC("DoTeleportTo", PhotonTargets.All, MyPlayer.position + Vector3.right * UnityEngine.Random.Range(-3f, 3f));
				}

				if (!LocalPlayersEnabled[i] && GO != null)
				{
					PhotonNetwork.Destroy(GO.gameObject);
				}
			}
		}

		// Online, the master hides the room from lobby listings once play has reached a real
		// level: not the hub, not the tutorial, and not while a level is loading.
		if (PhotonNetwork.offlineMode == false)
		{
			if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
			{
				if (LevelMaster.Level_ID != -1 && PhotonNetwork.room.IsVisible == true && LevelMaster.IsCurrentlyLoadingLevel == false && MyPlayerScript.Current_LevelSettings != null && MyPlayerScript.Current_LevelSettings.Event != "Hub" && MyPlayerScript.Current_LevelSettings.Event != "Tutorial")
				{
					if (PhotonNetwork.isMasterClient == true)
					{
						PhotonNetwork.room.IsVisible = false;
					}
				}
			}
			else
			{
				// These resets repeat every frame while the client is online but not joined to a
				// room.
				MakeRoomVisibleDelayed = 0f;
				PublicRoomCloseTimer = 60;
			}
		}

		// Offline mode still goes through a local Photon room. Once connected, a four-player room
		// "Off" is created: PlayerTtl 120000 ms keeps an inactive player's slot for two minutes,
		// and EmptyRoomTtl 0 drops the room as soon as it is empty. Once joined with no level
		// loaded, the first level is requested.
		if (PhotonNetwork.offlineMode)
		{
			if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
			{
				PhotonNetwork.CreateRoom("Off", new RoomOptions() { MaxPlayers = 4, PlayerTtl = 120000, EmptyRoomTtl = 0 }, TypedLobby.Default);
			}
			if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
			{
				if (LevelMaster.Level_ID == -1)
				{
					GenerateLevel(true, false);
				}
			}
		}

		// Remembered so OnApplicationQuit and OnConnectionFail know whether other players were
		// present when the client left.
		if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
		{
			SuddenRoomDisconnect_PlayerCount = PhotonNetwork.room.PlayerCount;
		}
		else if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
		{
			SuddenRoomDisconnect_PlayerCount = 0;
		}

		WaitDelayBeforeGameStart = Mathf.Clamp(WaitDelayBeforeGameStart - Time.deltaTime, 0, 99);

		// Room timers are driven by the master. It starts a room's timer through a buffered RPC
		// once enemies exist, reopens the timer if enemies reappear after an end was recorded, and
		// ends it with the final time once all waves are cleared. In between, it advances
		// RoomTimer unless the game is paused. Buffered RPCs replay for clients who join later.
		if (PhotonNetwork.connectionStateDetailed == ClientState.Joined && LevelMaster.Level_ID != -1)
		{
			if (MyPlayer != null && MyPlayerScript.Current_LevelSettings != null)
			{
				if (PhotonNetwork.isMasterClient == true)
				{
					if (MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && MyPlayerScript.Current_LevelSettings.StartTimeSet == false)
					{
						// Once this RPC has set StartTimeSet for the room, the branch no longer
						// fires for that room.
						_PhotonView.RPC("Set_RoomTimeStart", PhotonTargets.AllBuffered, MyPlayerScript.Current_LevelSettings.Zpos);
						print("Set_RoomTime Start");
					}

					if (MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && MyPlayerScript.Current_LevelSettings.StartTimeSet == true && MyPlayerScript.Current_LevelSettings.EndTimeSet == true)
					{
						MyPlayerScript.Current_LevelSettings.EndTimeSet = false;
						print("EndTimeSet = false");
					}

					if (MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MyPlayerScript.Current_LevelSettings.EnemyWave >= MyPlayerScript.Current_LevelSettings.EnemyList.Count && MyPlayerScript.Current_LevelSettings.StartTimeSet == true && MyPlayerScript.Current_LevelSettings.EndTimeSet == false)
					{
						_PhotonView.RPC("Set_RoomTimeEnd", PhotonTargets.AllBuffered, MyPlayerScript.Current_LevelSettings.Zpos, MyPlayerScript.Current_LevelSettings.RoomTimer);
						print("Set_RoomTime End");
					}

					if (MyPlayerScript.Current_LevelSettings.EnemyCount > 0 && MyPlayerScript.Current_LevelSettings.StartTimeSet == true && MyPlayerScript.Current_LevelSettings.EndTimeSet == false && GamePaused == false)
					{
						MyPlayerScript.Current_LevelSettings.RoomTimer += Time.deltaTime;

						// Sent without buffering, so only clients present at the time get these
						// updates. Later joiners receive the final value through the buffered
						// Set_RoomTimeEnd.
						TimerToSendCurrentRoomTime -= Time.deltaTime;
						if (TimerToSendCurrentRoomTime <= 0)
						{
							TimerToSendCurrentRoomTime = 1;
							_PhotonView.RPC("Set_RoomCurrentTime", PhotonTargets.All, MyPlayerScript.Current_LevelSettings.Zpos, MyPlayerScript.Current_LevelSettings.RoomTimer);
						}
					}
				}

				if (MyPlayerScript.Current_LevelSettings.StartTimeSet == true && MyPlayerScript.Current_LevelSettings.EndTimeSet == false && MyPlayerScript.Current_LevelSettings.EnemyCount > 0)
				{
					// Live display value. For example, WorldTimerAll 120 plus RoomTimer 5.7 floors
					// to 125, which formats as 02:05.
					int TimeToDisplay = Mathf.FloorToInt(WorldTimerAll + MyPlayerScript.Current_LevelSettings.RoomTimer);

					int minutes = Mathf.FloorToInt(TimeToDisplay / 60f);
					int seconds = TimeToDisplay - (minutes * 60);

					WorldTimer = string.Format("{0:D2}:{1:D2}", minutes, seconds);
				}
			}

			if (MyPlayer != null && LevelMaster.Level_ID != -1)
			{
				// Starts true and is cleared by the first active player whose "Health" property is
				// above 0. Players whose owner is inactive are skipped, and a player without that
				// key does not count as alive.
				AllPlayersDead = true;
				foreach (PlayerComponents PlayerComponents in PlayersComponents)
				{
					if (PlayerComponents._PhotonView.owner.IsInactive)
						continue;

					if (PhotonNetwork.room.CustomProperties.ContainsKey(PlayerComponents._PhotonView.viewID + "Health"))
					{
						if ((int)PhotonNetwork.room.CustomProperties[PlayerComponents._PhotonView.viewID + "Health"] > 0)
						{
							AllPlayersDead = false;
							break;
						}
					}
				}

				if (AllPlayersDead == false)
				{
					SetDeathTime = true;
				}

				// DeathTime uses the same six-integer comma format that ResetGameOverStats writes
				// for StartTime.
				if (AllPlayersDead == true && SetDeathTime == true)
				{
					SetDeathTime = false;
					PlayerPrefs.SetString("DeathTime",
						DateTime.Now.Year.ToString() + "," +
						DateTime.Now.Month.ToString() + "," +
						DateTime.Now.Day.ToString() + "," +
						DateTime.Now.Hour.ToString() + "," +
						DateTime.Now.Minute.ToString() + "," +
						DateTime.Now.Second.ToString()
						);
				}
			}
			else
			{
				AllPlayersDead = false;
			}

			// After a non-villain room is cleared with at least one survivor, the master revives
			// every player at 0 health or less. It sets their health to 1 and teleports them to
			// the room's portal, and it expects every player to have a "Health" key.
			if (AllPlayersDead == false && PhotonNetwork.isMasterClient == true && MyPlayer != null && MyPlayerScript.Current_LevelSettings != null && IsVillainScene == false && MyPlayerScript.Current_LevelSettings.EnemyCount <= 0 && MyPlayerScript.Current_LevelSettings.EnemyWave >= MyPlayerScript.Current_LevelSettings.EnemyList.Count)
			{
				foreach (PlayerComponents player in PlayersComponents)
				{
					if ((int)PhotonNetwork.room.CustomProperties[player._PhotonView.viewID + "Health"] <= 0)
					{
						Hashtable hash = new Hashtable();
						hash.Add(player._PhotonView.viewID + "Health", 1);
						PhotonNetwork.room.SetCustomProperties(hash);

						player._PhotonView.RPC("DoTeleportTo", PhotonTargets.All, MyPlayerScript.Current_LevelSettings.Portal.position);
					}
				}
			}

			// Restart after a wipe. Only the master's local player 0 can confirm, and only once
			// IngameGui.GameOverFade has passed 2. GenerateLevel(false, true) then writes Level
			// -1.
			if (AllPlayersDead == true && IngameGui.GameOverFade > 2 && PhotonNetwork.isMasterClient == true && MyInputManager.Input_ConfirmDown[0])
			{
				GenerateLevel(false, true);
			}

			if (Do_SpawnLevelEnemys == true)
			{
				// The flag is cleared on every client, but only the master spawns.
				Do_SpawnLevelEnemys = false;

				if (PhotonNetwork.isMasterClient == true)
				{
					SpawnLevelEnemys();
				}
			}

			if (FreeRoam == false)
			{
				// A non-master client whose player is more than 5 units of z away from the
				// master's player is pulled after the master with a camera fade. Rooms are looked
				// up by rounding z to the nearest 100: z 203 gives 2.03, which rounds to 2, so
				// room 200. The fade points from the client's room to the master's room when both
				// are known; otherwise it fades to the master room's portal or to the master's
				// position. PlayerIsPorting_Fade stops the fade from being started again on later
				// frames.
				if (PhotonNetwork.isMasterClient == false && MyPlayer != null && MasterClientPlayer != null)
				{
					if (LevelMaster.IsCurrentlyLoadingLevel == false && Mathf.Abs(MyPlayer.position.z - MasterClientPlayer.position.z) > 5 && Portal.PlayerIsPorting_Fade == false)
					{
						LevelSettings CurrentLevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MyPlayer.position.z / 100) * 100];
						LevelSettings MasterClientLevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MasterClientPlayer.position.z / 100) * 100];

						if (CurrentLevelSettings != null && MasterClientLevelSettings != null && MasterClientLevelSettings.Portal != null)
						{
							Portal.PlayerIsPorting_Fade = true;
							Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(MasterClientPlayer.position, MasterClientLevelSettings.Cam_Color, (MasterClientLevelSettings.Level_Pos - CurrentLevelSettings.Level_Pos).normalized));
						}
						else if (MasterClientLevelSettings != null && MasterClientLevelSettings.Portal != null)
						{
							Portal.PlayerIsPorting_Fade = true;
							Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(MasterClientLevelSettings.Portal.position, MasterClientLevelSettings.Cam_Color, Vector3.zero));
						}
						else if (MasterClientLevelSettings != null)
						{
							Portal.PlayerIsPorting_Fade = true;
							Cam._Cam_Script.StartCoroutine(Cam._Cam_Script.CamFade(MasterClientPlayer.position, MasterClientLevelSettings.Cam_Color, Vector3.zero));
						}
					}
				}
			}

			if (MyPlayer != null)
			{
				// Coin drop for each local slot 0 to 3. It needs the slot's drop input with no
				// horizontal movement, acts only on that slot's own living player, and stops at
				// the first match.
				for (int i = 0; i < 4; i++)
				{
					if (MyInputManager.Input_DropCoinsDown[i] == true && LocalPlayersEnabled[i] && MyInputManager.Input_MoveDir[i].x == 0)
					{
						foreach (PlayerComponents PlayerComponent in PlayersComponents)
						{
							if (PlayerComponent._PhotonView.isMine && PlayerComponent._Player.LocalPlayer == i && PlayerComponent._Player.isDead == false)
							{
								// The cast expects a "Coins" key for the player. At 0 coins, a "no
								// coins!" message is shown instead of a drop.
								if ((int)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "Coins"] <= 0)
								{
									_PhotonView.RPC("SendMsg", PhotonTargets.All, PlayerComponent._PhotonView.viewID, "no coins!", 1f, false);
									break;
								}

								// Searches a box with half-extents 10, 15, 10 on the ItemPushColl
								// layer for a pile this player dropped that nobody has picked up
								// yet, so repeated drops stack onto one pile.
								Collider[] Colliders = Physics.OverlapBox(PlayerComponent._Transform.position, new Vector3(10, 15, 10), Quaternion.identity, LayerMask.GetMask("ItemPushColl"));
								Transform FoundMultCoinsTransform = null;
								foreach (Collider Collider in Colliders)
								{
									if (Collider.gameObject.name.Contains("MultCoins") && Collider.GetComponent<MultCoins>().DroppedByPlayerID == PlayerComponent._PhotonView.viewID && Collider.GetComponent<MultCoins>().IsPickedUp == false)
									{
										FoundMultCoinsTransform = Collider.transform;
										break;
									}
								}

								// Without such a pile, the master is asked to create one holding 1
								// coin. With a pile, it gains 1 coin and a flying-coin animation
								// plays. Either way the player's "Coins" room property drops by 1.
								if (FoundMultCoinsTransform == null)
								{
									_PhotonView.RPC("DropCoinsB", PhotonTargets.MasterClient, PlayerComponent._PhotonView.viewID, PlayerComponent._Transform.position, 1);
									PlayerComponent._PhotonView.RPC("DoSqueeze", PhotonTargets.All, 2f);
									{ Hashtable hash = new Hashtable(); hash.Add(PlayerComponent._PhotonView.viewID + "Coins", (int)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "Coins"] - 1); PhotonNetwork.room.SetCustomProperties(hash); }
								}
								else
								{
									FoundMultCoinsTransform.GetComponent<PhotonView>().RPC("AddCoins", PhotonTargets.All, 1);
									PlayerComponent._PhotonView.RPC("DoSqueeze", PhotonTargets.All, 2f);
									{ Hashtable hash = new Hashtable(); hash.Add(PlayerComponent._PhotonView.viewID + "Coins", (int)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "Coins"] - 1); PhotonNetwork.room.SetCustomProperties(hash); }
									_PhotonView.RPC("MultCoins_DropAnim", PhotonTargets.All, PlayerComponent._Transform.position, FoundMultCoinsTransform.position);
								}
								break;
							}
						}
					}
				}
			}

			if (Debug == true)
			{
				// Debug wipe, master only. It destroys enemies within 5 units of z from the player
				// and marks every wave as spawned, so the room-clear logic above finishes the room
				// on a later frame.
				if (Input.GetKeyDown(KeyCode.Delete) && PhotonNetwork.isMasterClient)
				{
					foreach (GameObject LevelObject in LevelMaster.LevelObjects)
					{
						if (LevelObject != null && LevelObject.GetComponent<EnemyVars>() && Mathf.Abs(LevelObject.transform.position.z - MyPlayer.position.z) < 5)
						{
							PhotonNetwork.Destroy(LevelObject);
						}
					}

					LevelSettings _LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(MyPlayer.position.z / 100) * 100];
					_LevelSettings.EnemyWave = _LevelSettings.EnemyList.Count;
				}
			}
		}
	}

	/// <summary>
	/// Master only. Builds one property set and sends it in a single SetCustomProperties call,
	/// which then fires OnPhotonCustomRoomPropertiesChanged. LoadNextLevel and ResetGame are
	/// independent, so both can apply in one call.
	/// </summary>
	public static void GenerateLevel(bool LoadNextLevel, bool ResetGame) //load nextlevel OR reset (cus checkpoint or player die/finish game)
	{ 
		if  (PhotonNetwork.isMasterClient)
		{
			Hashtable hash = new Hashtable();
			if (LoadNextLevel == true)
			{
				// The first call of a run starts LevelIndex at 0 and sums every Photon player's
				// "LocalPlayerCount". For example, two clients with 2 and 1 local players give
				// PlayerCount 3. Each client must already have published that key in OnJoinedRoom.
				if (!PhotonNetwork.room.CustomProperties.ContainsKey("LevelIndex"))
				{
					hash.Add("LevelIndex", 0);

					int PlayerCount = 0;
					foreach (PhotonPlayer player in PhotonNetwork.playerList)
					{
						PlayerCount += (int)PhotonNetwork.room.CustomProperties[player.ID + "LocalPlayerCount"];
					}
					hash.Add("PlayerCount", PlayerCount);
				}
				else
				{
					// Later calls advance the index by one.
					hash.Add("LevelIndex", ((int)PhotonNetwork.room.CustomProperties["LevelIndex"] + 1));
				}
			}

			if (ResetGame == false)
			{
				// Without a seed, the level value mixes a random 0 to 99998 with hundredths of a
				// second since startup. With a seed, both the level value and
				// MyFunctions.MyFunctions.Seed take the hash of the trimmed text.
				if (Seed.Trim().Equals(""))
				{
					hash.Add("Level", UnityEngine.Random.Range(0, 99999) + Mathf.RoundToInt(Time.realtimeSinceStartup * 100));
				}
				else
				{
					MyFunctions.MyFunctions.Seed = Seed.Trim().GetHashCode();
					hash.Add("Level", Seed.Trim().GetHashCode());
				}
			}
			else
			{
				// A reset writes -1 as the level value.
				hash.Add("Level", -1);
			}
			PhotonNetwork.room.SetCustomProperties(hash);
		}
	}

	public static void GameOverStats(string stat, int val)
	{
		// Adds val to a running PlayerPrefs counter, starting from 0 when the key is missing.
		PlayerPrefs.SetInt(stat, PlayerPrefs.GetInt(stat, 0) + val);
	}

	public static void ResetGameOverStats()
	{
		// StartTime uses the six-integer comma format. DeathTime is copied from it so the two
		// stamps agree until a death is recorded, and then the listed counters are zeroed.
		PlayerPrefs.SetString("StartTime",
						DateTime.Now.Year.ToString() + "," +
						DateTime.Now.Month.ToString() + "," +
						DateTime.Now.Day.ToString() + "," +
						DateTime.Now.Hour.ToString() + "," +
						DateTime.Now.Minute.ToString() + "," +
						DateTime.Now.Second.ToString()
						);

		PlayerPrefs.SetString("DeathTime",
			PlayerPrefs.GetString("StartTime")
			);

		PlayerPrefs.SetInt("LevelsAdvanced", 0);
		PlayerPrefs.SetInt("EnemiesDefeated", 0);
		PlayerPrefs.SetInt("ItemsAquired", 0);
		PlayerPrefs.SetInt("CoinsCollected", 0);
		PlayerPrefs.SetInt("HeartsRegained", 0);
		PlayerPrefs.SetInt("BombsUsed", 0);
		PlayerPrefs.SetInt("Jumps", 0);
		PlayerPrefs.SetInt("LavaBaths", 0);
		PlayerPrefs.SetInt("TimesRevived", 0);
		PlayerPrefs.SetInt("ShotsFired", 0);
		PlayerPrefs.SetInt("DamageDealt", 0);
	}

	void OnJoinedRoom()
	{
		// Counts the enabled local slots, so {true, true, false, false} gives 2. The result is
		// published under the actor number plus "LocalPlayerCount" for GenerateLevel to sum.
		int LocalPlayerCount = 0;
		foreach (bool SplitPlayer in LocalPlayersEnabled)
		{
			if (SplitPlayer == true)
			{
				LocalPlayerCount++;
			}
		}
		Hashtable hash = new Hashtable();
		hash.Add(PhotonNetwork.player.ID + "LocalPlayerCount", LocalPlayerCount);
		PhotonNetwork.room.SetCustomProperties(hash);

		// Stores the room name; OnLeftRoom clears it again.
		PlayerPrefs.SetString("ConnectedRoom", PhotonNetwork.room.Name);
	}

	void OnLeftRoom()
	{
		PlayerPrefs.SetString("ConnectedRoom", string.Empty);
	}

	void OnApplicationQuit()
	{
		// Stamps only when another player shared the room. The six-integer comma format is what
		// Awake parses back, and PlayerPrefs.Save writes it to disk at once.
		if (SuddenRoomDisconnect_PlayerCount > 1)
		{
			PlayerPrefs.SetString("SuddenRoomDisconnect",
				DateTime.Now.Year.ToString() + "," +
				DateTime.Now.Month.ToString() + "," +
				DateTime.Now.Day.ToString() + "," +
				DateTime.Now.Hour.ToString() + "," +
				DateTime.Now.Minute.ToString() + "," +
				DateTime.Now.Second.ToString()
				);
				PlayerPrefs.Save();
		}
	}

	void OnConnectionFail()
	{
		// Same stamping as in OnApplicationQuit, here for a dropped connection.
		if (SuddenRoomDisconnect_PlayerCount > 1)
		{
			PlayerPrefs.SetString("SuddenRoomDisconnect",
				DateTime.Now.Year.ToString() + "," +
				DateTime.Now.Month.ToString() + "," +
				DateTime.Now.Day.ToString() + "," +
				DateTime.Now.Hour.ToString() + "," +
				DateTime.Now.Minute.ToString() + "," +
				DateTime.Now.Second.ToString()
				);
			PlayerPrefs.Save();
		}
	}

	void OnPhotonPlayerConnected(PhotonPlayer newPlayer)
	{
	}

	/// <summary>
	/// Any room property change on the master schedules a spawn pass for the next Update.
	/// SpawnLevelEnemys then decides for each room whether a wave or a reward is due.
	/// </summary>
	void OnPhotonCustomRoomPropertiesChanged()
	{
		if (PhotonNetwork.isMasterClient)
		{
			{ Do_SpawnLevelEnemys = true; }
		}
	}

	/// <summary>
	/// Maps a linear volume to decibels with (1 - sqrt(v)) × -80. A value of 1 gives 0 dB, 0.25
	/// gives -40 dB and 0 gives -80 dB.
	/// </summary>
	public static void SetVolume(string _group, float _vol)
	{
		_vol = (1 - Mathf.Sqrt(_vol)) * -80f;
		_AudioMixer.SetFloat(_group, _vol);
	}

	/// <summary>
	/// Inverts SetVolume. For example, -40 dB divided by -80 is 0.5; subtracting 1 and negating
	/// gives 0.5, which squares to 0.25. The result is rounded to two decimals.
	/// </summary>
	public static float GetVolume(string _group)
	{
		float V = 0;
		_AudioMixer.GetFloat(_group, out V);
		V = Mathf.Pow(-(V / -80f - 1), 2);
		V = Mathf.Round(V * 100) / 100;

		return V;
	}

	/// <summary>
	/// Keeps active only the local level objects in the player's room: an object's z, rounded to
	/// the nearest 100, must lie within 5 of the player's z. An object at 198 rounds to 200 and
	/// stays active for a player at 200. Destroyed entries are removed in place, and lowering Count
	/// and i keeps the loop from skipping the element that slides into the freed slot.
	/// </summary>
	public static void SetLevelObjectsActive()
	{
		int Count = LevelMaster.LocalLevelObjects.Count;
		float Zpos = MyPlayer.transform.position.z;
		for (int i = 0; i < Count; i++)
		{
			if (LevelMaster.LocalLevelObjects[i] != null)
			{
				if (Mathf.Abs(Mathf.Round(LevelMaster.LocalLevelObjects[i].transform.position.z / 100) * 100 - Zpos) < 5)
				{
					LevelMaster.LocalLevelObjects[i].SetActive(true);
				}
				else
				{
					LevelMaster.LocalLevelObjects[i].SetActive(false);
				}
			}
			else
			{
				LevelMaster.LocalLevelObjects.RemoveAt(i);
				Count--;
				i--;
			}
		}
	}

	/// <summary>
	/// Master-side pass over every room occupied by at least one player. It spawns the next enemy
	/// wave once the current wave is gone, spawns chest and coin rewards once a room is fully
	/// cleared, and broadcasts buffered RPCs so all clients record the new wave and reward state.
	/// </summary>
	void SpawnLevelEnemys()
	{
		bool HasGoldenObject = false;
		{
			// Collects the distinct "CurrentLevel" room positions of all players. Only the player
			// whose entry first adds a room is checked for GoldenAmulet.
			List<Vector2> CurrentLevels = new List<Vector2>();
			foreach (PlayerComponents PlayerComponent in PlayersComponents)
			{
				if (PhotonNetwork.room.CustomProperties.ContainsKey(PlayerComponent._PhotonView.viewID + "CurrentLevel"))
				{
					if (!CurrentLevels.Contains((Vector2)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "CurrentLevel"]))
					{
						CurrentLevels.Add((Vector2)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "CurrentLevel"]);

						if (PlayerComponent._Player._PlayerStats.GoldenAmulet)
						{
							HasGoldenObject = true;
						}
					}
				}
			}

			foreach (Transform Trans in LevelMaster._Transform)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
				// Rooms come from LevelMaster's children. A room flagged DontAutoSpawnEnemies is
				// never advanced here.
				if (CurrentLevels.Contains(_LevelSettings.Level_Pos) && _LevelSettings.DontAutoSpawnEnemies == false)
				{
					// A wave counts as alive while any of its entries keeps a non-null GameObject.
					// Unity's null check also treats destroyed objects as null.
					bool HasEnemies_Disabled = false;
					if (_LevelSettings.EnemyWave >= 0 && _LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count)
					{
						foreach (System.Collections.Hashtable EnemyHash in _LevelSettings.EnemyList[_LevelSettings.EnemyWave])
						{
							if ((GameObject)EnemyHash["GameObject"] != null)
							{
								HasEnemies_Disabled = true;
							}
						}
					}

					// EnemyWave -1 means no wave has started, so the first advance lands on wave
					// 0. DoSpawnNextWave 1 forces the next wave even while enemies remain, and it
					// is moved to 2 so that happens only once.
					if (_LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count || _LevelSettings.EnemyWave == -1)
					{
						if (HasEnemies_Disabled == false || _LevelSettings.DoSpawnNextWave == 1)
						{
							if (_LevelSettings.DoSpawnNextWave == 1)
							{
								_LevelSettings.DoSpawnNextWave = 2;
							}

							_LevelSettings.EnemyWave = _LevelSettings.EnemyWave + 1;

							// spawn enemies
							if (_LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count)
							{
								foreach (System.Collections.Hashtable EnemyHash in _LevelSettings.EnemyList[_LevelSettings.EnemyWave])
								{
									// Enemy options travel as "Key:Value" strings in the
									// instantiation data. Wave 0 spawns after 2.1 s and later
									// waves after 3 s.
									List<object> InstantiationData = new List<object>();
									InstantiationData.Add("EnemyID:" + EnemyHash["EnemyID"]);

									if (_LevelSettings.EnemyWave == 0)
									{
										InstantiationData.Add("SpawnDelay:2.1");
									}
									else
									{
										InstantiationData.Add("SpawnDelay:3");
									}

									// With a golden amulet, each enemy has a 1% chance of the
									// GoldenAmulet timer, except lavabeast and snake (compared
									// case-insensitively). The StrongerEnemies and PloppingEnemies
									// glitches each affect about half of the enemies, and
									// runningbombdude and worm are never made stronger.
									if (HasGoldenObject == true)
									{
										if (UnityEngine.Random.value <= 0.01f)
										{
											if (((string)EnemyHash["Name"]).ToLower() != "lavabeast" && ((string)EnemyHash["Name"]).ToLower() != "snake")
											{
												InstantiationData.Add("GoldenAmulet_Timer:16");
											}
										}
									}

									if (_LevelSettings.Glitch == "StrongerEnemies" && UnityEngine.Random.value <= 0.5f)
									{
										if ((string)EnemyHash["Name"] != "runningbombdude" && (string)EnemyHash["Name"] != "worm")
										{
											InstantiationData.Add("StrongerEnemy");
										}
									}

									if (_LevelSettings.Glitch == "PloppingEnemies" && UnityEngine.Random.value <= 0.5f)
									{
										InstantiationData.Add("PloppingEnemy");
									}

									// Wave 0 spawns every entry. Later waves skip any entry within
									// 15 units, measured in x and y only, of the master's player
									// or of its last stable position. Skipped entries are not
									// created.
									if (_LevelSettings.EnemyWave == 0 || (Vector2.Distance(MyPlayer.position, (Vector3)EnemyHash["Pos"]) > 15 && Vector2.Distance(MyPlayerScript.LastStablePos, (Vector3)EnemyHash["Pos"]) > 15))
										PhotonNetwork.InstantiateSceneObject((string)EnemyHash["Name"], (Vector3)EnemyHash["Pos"], Quaternion.identity, 0, InstantiationData.ToArray());
								}
							}

							// For waves after the first, a room with the ExtraEnemyWave glitch
							// plays its particle burst on every client.
							if (_LevelSettings.Glitch == "ExtraEnemyWave" && _LevelSettings.EnemyWave > 0 && _LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count)
							{
								_PhotonView.RPC("DoExtraEnemyWaveParticles", PhotonTargets.All, Mathf.RoundToInt(Trans.position.z));
							}
							
							// Other clients identify the room by its rounded z position.
							_PhotonView.RPC("SpawnLevelEnemys_SetEnemyWave", PhotonTargets.AllBuffered, Mathf.RoundToInt(Trans.position.z), _LevelSettings.EnemyWave);

							if (Twitch.IsActive == true)
							{
								// Twitch extra enemies are added only for wave 0 of a room that
								// has a wave list.
								if (_LevelSettings.EnemyWave == 0 && _LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count)
								{
									Twitch.AddMoreEnemies(_LevelSettings.Zpos);
								}
							}
						}
					}

					// Rewards are spawned once per room, after every wave has spawned and no enemy
					// is left. RewardsSpawned is set through the buffered RPC further down.
					if (_LevelSettings.EnemyWave >= _LevelSettings.EnemyList.Count && _LevelSettings.EnemyCount <= 0 && _LevelSettings.RewardsSpawned == false)
					{
						if (_LevelSettings.IsSpecialRoom == false)
						{
							List<Vector2> ReservedEnemySpawnPos = new List<Vector2>();
							// Each reward claims the unreserved enemy spawn point nearest the
							// portal (in x and y), so chests sit near the exit without sharing a
							// point.
							foreach (System.Collections.Hashtable RewardsHash in _LevelSettings.RewardsList)
							{
								Vector2 NearestSpawnpoint = new Vector2(9999, 9999);
								foreach (Vector2 EnemySpawnPoint in _LevelSettings.EnemySpawnPoints)
								{
									if (Vector2.Distance(_LevelSettings.Portal.position, EnemySpawnPoint) < Vector2.Distance(_LevelSettings.Portal.position, NearestSpawnpoint) && !ReservedEnemySpawnPos.Contains(EnemySpawnPoint))
									{
										NearestSpawnpoint = EnemySpawnPoint;
									}
								}
								ReservedEnemySpawnPos.Add(NearestSpawnpoint);

								if (RewardsHash.ContainsKey("Item"))
								{
									List<object> InstantiationData = new List<object>();

									// Chest tier by roll. Up to LevelIndex 3, 90% of rolls give a
									// small chest, and later 60%. Rolls up to 0.99 give a medium
									// chest and the last 1% a large one. For example, LevelIndex 5
									// with rnd 0.75 gives a medium chest costing 25. Small chests
									// cost 20 (70%) or 15, and a "GlitchChests" room property
									// turns 35% of them into glitch chests.
									float rnd = UnityEngine.Random.value;

									if ((LevelMaster.LevelIndex <= 3 && rnd <= 0.9f) || (LevelMaster.LevelIndex > 3 && rnd <= 0.6f))
									{
										if (UnityEngine.Random.value <= 0.7f)
										{
											InstantiationData.Add("Cost:20");
										}
										else
										{
											InstantiationData.Add("Cost:15");
										}

										if (PhotonNetwork.room.CustomProperties.ContainsKey("GlitchChests") && UnityEngine.Random.value <= 0.35f)
										{
											InstantiationData.Add("GlitchChests");
										}

										PhotonNetwork.InstantiateSceneObject("ChestSmall", new Vector3(NearestSpawnpoint.x, NearestSpawnpoint.y, Mathf.RoundToInt(Trans.position.z)), Quaternion.identity, 0, InstantiationData.ToArray());
									}
									else if (rnd <= 0.99f)
									{
										InstantiationData.Add("Cost:25");

										PhotonNetwork.InstantiateSceneObject("ChestMedium", new Vector3(NearestSpawnpoint.x, NearestSpawnpoint.y, Mathf.RoundToInt(Trans.position.z)), Quaternion.identity, 0, InstantiationData.ToArray());
									}
									else
									{
										InstantiationData.Add("Cost:40");

										PhotonNetwork.InstantiateSceneObject("ChestLarge", new Vector3(NearestSpawnpoint.x, NearestSpawnpoint.y, Mathf.RoundToInt(Trans.position.z)), Quaternion.identity, 0, InstantiationData.ToArray());
									}
								}
							}

							// Coin piles appear only up to LevelIndex 5, checked for each player
							// in this room. An unhurt player gets one with 0.15 + 0.85 × 0.2 = 32%
							// chance, a hurt player with 15%. Each pile holds 2 to 7 coins (upper
							// bound excluded) and is marked for that player only.
							if (LevelMaster.LevelIndex <= 5)
							{
								foreach (PlayerComponents PlayerComponent in PlayersComponents)
								{
									if ((Vector2)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "CurrentLevel"] == _LevelSettings.Level_Pos)
									{
										bool GetCoins_Run = false;
										if (UnityEngine.Random.value < 0.15f)
										{
											GetCoins_Run = true;
										}

										if (PlayerComponent._Player.HasTakenDamage == false || GetCoins_Run == true)
										{
											// These points are picked after the chests and are not
											// reserved, so several players' piles may share one. A
											// y of 9999 means no free point was found.
											Vector2 NearestSpawnpoint = new Vector2(9999, 9999);
											foreach (Vector2 EnemySpawnPoint in _LevelSettings.EnemySpawnPoints)
											{
												if (!ReservedEnemySpawnPos.Contains(EnemySpawnPoint) && Vector2.Distance(_LevelSettings.Portal.position, EnemySpawnPoint) < Vector2.Distance(_LevelSettings.Portal.position, NearestSpawnpoint))
												{
													NearestSpawnpoint = EnemySpawnPoint;
												}
											}

											if (NearestSpawnpoint.y < 9999)
											{
												if (UnityEngine.Random.value <= 0.2f || GetCoins_Run == true)
												{
													List<object> InstantiationData = new List<object>();
													InstantiationData.Add("CoinCount:" + UnityEngine.Random.Range(2, 8));

													InstantiationData.Add("OnlyForPlayerID:" + PlayerComponent._PhotonView.viewID);

													PhotonNetwork.InstantiateSceneObject("MultCoins", new Vector3(NearestSpawnpoint.x, NearestSpawnpoint.y, Mathf.RoundToInt(Trans.position.z)), Quaternion.identity, 0, InstantiationData.ToArray());
												}
											}
										}
									}
								}
							}
							// Both RPCs are buffered, so clients who join later replay them.
							_PhotonView.RPC("SpawnLevelEnemys_SetRewardsSpawned", PhotonTargets.AllBuffered, Mathf.RoundToInt(Trans.position.z));

							// Set IngameGui.LevelArray_SomeSecretTaken_Hash
							_PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.AllBuffered, Mathf.RoundToInt(Trans.position.z));
						}

						if (_LevelSettings.IsSpecialRoom == true)
						{
							if (_LevelSettings.Event == "Boss")
							{
								// A boss room in a world at or beyond the room's
								// "UnlockedMaxWorld" gets no reward and stays unmarked, so later
								// passes check it again.
								if (LevelMaster.LevelIndex >= (int)PhotonNetwork.room.CustomProperties["UnlockedMaxWorld"])
								{
									continue;
								}

								// Grounds the boss chest. It casts down up to 30 units from the
								// boss portal and shifts the hit 17 right and 0.5 up. It then
								// casts again from 100 above over 200 units to land on whatever
								// floor lies there.
								Vector3 SpawnPos = _LevelSettings.Portal_Boss.position;
								RaycastHit hit;
								if (Physics.Raycast(_LevelSettings.Portal_Boss.position, Vector3.down, out hit, 30, LayerMask.GetMask("Default")))
								{
									SpawnPos = hit.point + Vector3.up * 0.5f + Vector3.right * 17;
								}
								if (Physics.Raycast(SpawnPos + Vector3.up * 100, Vector3.down, out hit, 200, LayerMask.GetMask("Default")))
								{
									SpawnPos = hit.point + Vector3.up * 0.5f;
								}

								// Total run time: the floored timers of every ordinary room with
								// both start and end set, plus this boss room's timer once it has
								// started. Otherwise the total is 99999, so the time checks below
								// cannot pass.
								int TimeNeededToReachAndBeatBoss = 0;
								foreach (Transform GO_LevelSettings in LevelMaster._Transform)
								{
									LevelSettings __LevelSettings = GO_LevelSettings.GetComponent<LevelSettings>();
									if (__LevelSettings.IsSpecialRoom == false && __LevelSettings.StartTimeSet == true && __LevelSettings.EndTimeSet == true)
									{
										TimeNeededToReachAndBeatBoss += Mathf.FloorToInt(__LevelSettings.RoomTimer);
									}
								}
								if (_LevelSettings.StartTimeSet == true)
								{
									TimeNeededToReachAndBeatBoss += Mathf.FloorToInt(_LevelSettings.RoomTimer);
									print("TimeNeededToReachAndBeatBoss " + TimeNeededToReachAndBeatBoss);
									_PhotonView.RPC("SendMsg", PhotonTargets.All, MyPlayerPhotonView.viewID, "total clear time: " + TimeNeededToReachAndBeatBoss.ToString() + " seconds!", 1f, false);
								}
								else
								{
									TimeNeededToReachAndBeatBoss = 99999;
								}

								// Boss chest tier by roll. A total of 150 s or less always gives
								// the large chest. Up to 300 s, a roll above 0.3 has a 50% chance
								// of being pulled down to 0.4, which gives medium. An "EvilBat"
								// room property also forces large. Rolls up to 0.3 give large, up
								// to 0.7 medium, and higher rolls two small chests 3 units to
								// either side. Example: 240 s, roll 0.85, second roll below 0.5,
								// so 0.4 and medium.
								float Rnd = UnityEngine.Random.value;

								if (TimeNeededToReachAndBeatBoss <= 60 * 2.5f)
								{
									Rnd = 0.0f;
								}
								if (Rnd > 0.3f && TimeNeededToReachAndBeatBoss <= 60 * 5 && UnityEngine.Random.value <= 0.5f)
								{
									Rnd = 0.4f;
								}

								if (PhotonNetwork.room.CustomProperties.ContainsKey("EvilBat"))
								{
									Rnd = 0;
								}

								if (Rnd <= 0.3f)
								{
									List<object> InstantiationData = new List<object>();
									PhotonNetwork.InstantiateSceneObject("ChestLarge", SpawnPos, Quaternion.identity, 0, InstantiationData.ToArray());
								}
								else if (Rnd <= 0.7f)
								{
									List<object> InstantiationData = new List<object>();
									PhotonNetwork.InstantiateSceneObject("ChestMedium", SpawnPos, Quaternion.identity, 0, InstantiationData.ToArray());
								}
								else
								{
									List<object> InstantiationData = new List<object>();
									PhotonNetwork.InstantiateSceneObject("ChestSmall", SpawnPos + Vector3.right * 3, Quaternion.identity, 0, InstantiationData.ToArray());
									PhotonNetwork.InstantiateSceneObject("ChestSmall", SpawnPos - Vector3.right * 3, Quaternion.identity, 0, InstantiationData.ToArray());
								}

								_PhotonView.RPC("SpawnLevelEnemys_SetRewardsSpawned", PhotonTargets.AllBuffered, Mathf.RoundToInt(Trans.position.z));

								// Set IngameGui.LevelArray_SomeSecretTaken_Hash
								_PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.AllBuffered, Mathf.RoundToInt(Trans.position.z));
							}
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Buffered wave update sent by SpawnLevelEnemys. It applies to any room whose z lies within 5
	/// of Zpos.
	/// </summary>
	[PunRPC]
	void SpawnLevelEnemys_SetEnemyWave(int Zpos, int EnemyWave)
	{
		foreach (Transform Trans in LevelMaster._Transform)
		{
			if (Mathf.Abs(Trans.position.z - Zpos) < 5)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
				_LevelSettings.EnemyWave = EnemyWave;
			}
		}
	}

	/// <summary>
	/// Marks the room's rewards as spawned on every client, so a later SpawnLevelEnemys pass skips
	/// the room even if another client has become master.
	/// </summary>
	[PunRPC]
	void SpawnLevelEnemys_SetRewardsSpawned(int Zpos)
	{
		foreach (Transform Trans in LevelMaster._Transform)
		{
			if (Mathf.Abs(Trans.position.z - Zpos) < 5)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
				_LevelSettings.RewardsSpawned = true;
			}
		}
	}

	/// <summary>
	/// Adds the matching room's position to IngameGui's secret-taken set, then refreshes the
	/// visited-level display.
	/// </summary>
	[PunRPC]
	void Set_SomeSecretTaken(int Zpos)
	{
		foreach (Transform Trans in LevelMaster._Transform)
		{
			if (Mathf.Abs(Trans.position.z - Zpos) < 5)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();

				IngameGui.LevelArray_SomeSecretTaken_Hash.Add(_LevelSettings.Level_Pos);
			}
		}
		IngameGui.SetVisitedLevels();
	}

	/// <summary>
	/// Called locally from Update once per cleared room. For each locally owned player whose active
	/// item recharges per room, it adds one charge up to the maximum and publishes the current and
	/// maximum charge keyed by item ID.
	/// </summary>
	[PunRPC]
	void RoomCleared()
	{
		RoomsCleared += 1;
		ChallengesManager.AddState("RoomsCleared", 1);

		foreach (PlayerComponents PlayerComponents in PlayersComponents)
		{
			if (PlayerComponents._PhotonView.isMine)
			{
				if (PlayerComponents._Player._PlayerStats.CurrentActiveItem != string.Empty)
				{
					if (PlayerComponents._Player.ActiveItemCooldownType == "Rooms")
					{
						if (PlayerComponents._Player.ActiveItemCooldown < PlayerComponents._Player.ActiveItemCooldownMax)
						{
							PlayerComponents._Player.ActiveItemCooldown += 1;
							Hashtable hash = new Hashtable();
							hash.Add("ActiveItemCD" + PlayerComponents._Player._PlayerStats.CurrentActiveItemID, PlayerComponents._Player.ActiveItemCooldown);
							hash.Add("ActiveItemCDMax" + PlayerComponents._Player._PlayerStats.CurrentActiveItemID, PlayerComponents._Player.ActiveItemCooldownMax);
							PhotonNetwork.room.SetCustomProperties(hash);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Maps Zpos to "Start" or "End"; see the room-clear block in Update.
	/// </summary>
	System.Collections.Hashtable RoomsClearedHash = new System.Collections.Hashtable();

	/// <summary>
	/// Runs as a coroutine. 0.6 s after a room's end is recorded, it stores the floored clear time
	/// as a challenge state if the local player's room is still empty.
	/// </summary>
	[PunRPC]
	IEnumerator Set_RoomTime_RoomClearedMsg(int _Seconds)
	{
		yield return new WaitForSeconds(0.6f);
		if (MyPlayer != null && MyPlayerScript.Current_LevelSettings.EnemyCount <= 0)
		{
			print("Room FinishTime in Seconds: " + _Seconds);
			ChallengesManager.SetState("RoomClearTime", _Seconds);
		}
	}

	/// <summary>
	/// Sets StartTimeSet for the room at Zpos and recomputes the world timer.
	/// </summary>
	[PunRPC]
	void Set_RoomTimeStart(int Zpos)
	{
		foreach (Transform Trans in LevelMaster._Transform)
		{
			if (Mathf.Abs(Trans.position.z - Zpos) < 5)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
				_LevelSettings.StartTimeSet = true;
			}
		}

		Set_WorldTimer();
	}

	/// <summary>
	/// Stores the master's final RoomTimer on each client. Only the master then sends the floored
	/// seconds for the clear message.
	/// </summary>
	[PunRPC]
	void Set_RoomTimeEnd(int Zpos, float _Timer)
	{
		foreach (Transform Trans in LevelMaster._Transform)
		{
			if (Mathf.Abs(Trans.position.z - Zpos) < 5)
			{
				LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
				_LevelSettings.EndTimeSet = true;
				_LevelSettings.RoomTimer = _Timer;

				if (PhotonNetwork.isMasterClient)
				{
					_PhotonView.RPC("Set_RoomTime_RoomClearedMsg", PhotonTargets.All, Mathf.FloorToInt(_Timer));
				}
			}
		}

		Set_WorldTimer();
	}

	/// <summary>
	/// Sums each room's floored RoomTimer. For example, 61.9 and 30.5 give 61 + 30 = 91, shown as
	/// 01:31.
	/// </summary>
	void Set_WorldTimer()
	{
		WorldTimerAll = 0;

		foreach (Transform Trans in LevelMaster._Transform)
		{
			LevelSettings _LevelSettings = Trans.GetComponent<LevelSettings>();
			WorldTimerAll += Mathf.FloorToInt(_LevelSettings.RoomTimer);
		}

		int minutes = Mathf.RoundToInt(Mathf.Floor(WorldTimerAll / 60f));
		int seconds = WorldTimerAll - (minutes * 60);

		WorldTimer = string.Format("{0:D2}:{1:D2}", minutes, seconds);
	}

	/// <summary>
	/// Zpos / 100 is integer division before rounding, so 250 selects the room at 200, not 300.
	/// </summary>
	[PunRPC]
	void Set_RoomCurrentTime(int Zpos, float _Timer)
	{
		LevelSettings _LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(Zpos / 100) * 100];
		_LevelSettings.RoomTimer = _Timer;
	}

	/// <summary>
	/// Snaps an object's transform to the given pose when its view exists on this client.
	/// </summary>
	[PunRPC]
	void UpdateEnemyPositionToNewPlayers(int _viewID, Vector3 _pos, Quaternion _rot)
	{
		if (PhotonView.Find(_viewID) != null)
		{
			PhotonView.Find(_viewID).transform.position = _pos;
			PhotonView.Find(_viewID).transform.rotation = _rot;
		}
	}

	/// <summary>
	/// Sent to everyone but applied only on the client whose actor number matches PlayerID. It
	/// copies the visited and item-taken rooms into that client's map.
	/// </summary>
	[PunRPC]
	void Send_LevelArray_Visited(int PlayerID, Vector2[] LevelArray_Visited, Vector2[] LevelArray_ItemTaken)
	{
		if(PhotonNetwork.player.ID == PlayerID)
		{
			foreach(Vector2 a in LevelArray_Visited)
			{
				IngameGui.LevelArray_Visited_Hash.Add(a);
			}

			foreach (Vector2 a in LevelArray_ItemTaken)
			{
				IngameGui.LevelArray_SomeSecretTaken_Hash.Add(a);
			}
			IngameGui.SetVisitedLevels();
		}
	}

	// To Player
	[PunRPC]
	void DropItem(int PlayerID, int ItemID, string ItemName)
	{
		// A non-empty ItemName replaces ItemID with the index of the first item whose Icon
		// matches; if none matches, ItemID is kept. The item spawns as a scene object up to 5
		// units left or right of the player, whose view must exist on this client.
		if(ItemName != string.Empty)
		{
			foreach (var item in ItemList.Items)
			{
				if ((string)item["Icon"] == ItemName)
				{
					ItemID = ItemList.Items.IndexOf(item);
					break;
				}
			}
		}

		{
			List<object> InstantiationData = new List<object>();
			InstantiationData.Add("ItemID:" + ItemID.ToString());
			PhotonNetwork.InstantiateSceneObject("ItemNew", PhotonView.Find(PlayerID).transform.position + new Vector3(UnityEngine.Random.Range(-5f, 5f), 0, 0), Quaternion.identity, 0, InstantiationData.ToArray());
		}
	}

	
	// To Player
	[PunRPC]
	void DropItemForPlayerOnly(int PlayerID, int ItemID, string ItemName)
	{
		// Same lookup as DropItem, but the item lands within 1 unit of the player and carries
		// OnlyForPlayerID so it belongs to that player alone.
		if (ItemName != string.Empty)
		{
			foreach (var item in ItemList.Items)
			{
				if ((string)item["Icon"] == ItemName)
				{
					ItemID = ItemList.Items.IndexOf(item);
					break;
				}
			}
		}

		List<object> InstantiationData = new List<object>();
		InstantiationData.Add("ItemID:" + ItemID.ToString());
		InstantiationData.Add("OnlyForPlayerID:" + PlayerID.ToString());
		PhotonNetwork.InstantiateSceneObject("ItemNew", PhotonView.Find(PlayerID).transform.position + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0), Quaternion.identity, 0, InstantiationData.ToArray());
	}

	/// <summary>
	/// Local-only visual of a coin flying from the player to the pile.
	/// </summary>
	[PunRPC]
	void MultCoins_DropAnim(Vector3 _Pos, Vector3 _Target)
	{
		GameObject GO = Instantiate(Resources.Load("MultCoins_DropAnim"), _Pos, Quaternion.identity) as GameObject;
		GO.GetComponent<MultCoins_DropAnim>().Target = _Target;
	}

	/// <summary>
	/// Sent to the master by Update. DroppedByPlayerID lets that player's later drops find this
	/// pile and stack onto it. PhotonNetwork.Instantiate makes the client running this RPC the
	/// owner of the pile.
	/// </summary>
	[PunRPC]
	void DropCoinsB(int PlayerID, Vector3 Pos, int CoinCount)
	{
		List<object> InstantiationData = new List<object>();
		InstantiationData.Add("CoinCount:" + CoinCount.ToString());
		InstantiationData.Add("DroppedByPlayerID:" + PlayerID.ToString());
		PhotonNetwork.Instantiate("MultCoins", Pos + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0), Quaternion.identity, 0, InstantiationData.ToArray());
	}

	/// <summary>
	/// Creates a pile without DroppedByPlayerID, which no player's drop search in Update will
	/// match.
	/// </summary>
	[PunRPC]
	void DropCoins(Vector3 Pos, int CoinCount)
	{
		List<object> InstantiationData = new List<object>();
		InstantiationData.Add("CoinCount:" + CoinCount.ToString());
		PhotonNetwork.Instantiate("MultCoins", Pos + new Vector3(UnityEngine.Random.Range(-1f, 1f), 0, 0), Quaternion.identity, 0, InstantiationData.ToArray());
	}

	/// <summary>
	/// Shows text floating above the player, or above its ghost when one exists, in the player's
	/// colour. With AddToFullChat it is also appended to the chat log on a new line, sets ChatFade
	/// to 8 and plays the chat sound. Unknown player IDs are ignored.
	/// </summary>
	[PunRPC]
	void SendMsg(int PlayerID, string text, float PushUp, bool AddToFullChat)
	{
		if (PhotonView.Find(PlayerID) != null)
		{
			if (AddToFullChat)
			{
				if (IngameGui.FullChat != string.Empty) { IngameGui.FullChat += "\n"; }
				IngameGui.FullChat += PhotonView.Find(PlayerID).gameObject.name + ": " + text;
				IngameGui.ChatFade = 8;
				PhotonView.Find(PlayerID).GetComponent<Player>().Audio_Chat.Play();
			}

			Player _Player = PhotonView.Find(PlayerID).GetComponent<Player>();
			GameObject _ChatMsg = Instantiate(Resources.Load("ChatMsg"), _Player.transform.position, Quaternion.identity) as GameObject;
			if (_Player.GhostPlayer != null)
			{
				_ChatMsg.transform.position = _Player.GhostPlayer.transform.position;
			}
			_ChatMsg.GetComponent<TextMesh>().text = text;
			_ChatMsg.GetComponent<TextMesh>().color = Color.white;
			_ChatMsg.GetComponent<TextMesh>().color = _Player._Color;
			_ChatMsg.GetComponent<ChatMsg>().PushUp = PushUp;
		}
	}

	/// <summary>
	/// Floating text at a fixed position in the player's colour; it is not added to the chat log.
	/// </summary>
	[PunRPC]
	void SendMsgAtPos(Vector3 Pos, int PlayerID, string text)
	{
		if (PhotonView.Find(PlayerID) != null)
		{
			Player _Player = PhotonView.Find(PlayerID).GetComponent<Player>();
			GameObject _ChatMsg = Instantiate(Resources.Load("ChatMsg"), Pos, Quaternion.identity) as GameObject;
			_ChatMsg.GetComponent<TextMesh>().text = text;
			_ChatMsg.GetComponent<TextMesh>().color = Color.white;
			_ChatMsg.GetComponent<TextMesh>().color = _Player._Color;
		}
	}

	/// <summary>
	/// Like SendMsg, but the text takes the colour passed in.
	/// </summary>
	[PunRPC]
	void SendMsgColor(int PlayerID, string text, Color _Color, float PushUp, bool AddToFullChat)
	{
		if (PhotonView.Find(PlayerID) != null)
		{
			if (AddToFullChat)
			{
				if (IngameGui.FullChat != string.Empty) { IngameGui.FullChat += "\n"; }
				IngameGui.FullChat += PhotonView.Find(PlayerID).gameObject.name + ": " + text;
				IngameGui.ChatFade = 8;
				PhotonView.Find(PlayerID).GetComponent<Player>().Audio_Chat.Play();
			}

			Player _Player = PhotonView.Find(PlayerID).GetComponent<Player>();
			GameObject _ChatMsg = Instantiate(Resources.Load("ChatMsg"), _Player.transform.position, Quaternion.identity) as GameObject;
			if (_Player.GhostPlayer != null)
			{
				_ChatMsg.transform.position = _Player.GhostPlayer.transform.position;
			}
			_ChatMsg.GetComponent<TextMesh>().text = text;
			_ChatMsg.GetComponent<TextMesh>().color = _Color;
			_ChatMsg.GetComponent<ChatMsg>().PushUp = PushUp;
		}
	}

	/// <summary>
	/// Marks one room as visited and refreshes the map.
	/// </summary>
	[PunRPC]
	void SetVisitedLevels(Vector2 _Level)
	{
		IngameGui.LevelArray_Visited_Hash.Add(_Level);
		IngameGui.SetVisitedLevels();
	}

	/// <summary>
	/// Older explosion call with explicit parameters. isMine is set only when the owner's view
	/// exists. An "ExplosiveLove" room property removes the explosion's DmgRange object at once.
	/// </summary>
	[PunRPC]
	void DoExplode(int _Owner, Vector3 _Pos, float _Size, float _Dmg, float ColorR, float ColorG, float ColorB, bool _PlaySound, float _AudioPitch)
	{
		Explosion _Explosion = (Instantiate(Resources.Load("Explosion"), _Pos, Quaternion.identity) as GameObject).GetComponent<Explosion>();
		_Explosion.Size = _Size;
		_Explosion._Color = new Color(ColorR, ColorG, ColorB);
		_Explosion.Dmg = _Dmg;
		_Explosion.PlaySound = _PlaySound;
		_Explosion.AudioPitch = _AudioPitch;
		if (PhotonView.Find(_Owner) != null)
		{
			_Explosion.isMine = PhotonView.Find(_Owner).isMine;
		}

		if (PhotonNetwork.room.CustomProperties.ContainsKey("ExplosiveLove"))
		{
			DestroyImmediate(_Explosion.DmgRange);
		}
	}

	/// <summary>
	/// Options are "Key:Value" strings matched by substring and parsed with the invariant culture,
	/// so "3.5" reads the same in every locale. "Color:h" gives a fully saturated hue and
	/// "Color:r:g:b" an RGB colour. "ClusterBombsChance:p" sets DontDoClusterBombs when a roll
	/// lands at or below p.
	/// </summary>
	[PunRPC]
	void DoExplodeNew(int PlayerID, Vector3 _Pos, string[] _options)
	{
		float _Size = 1;
		float _Dmg = 1;
		Color _Color = Color.white;
		bool _PlaySound = true;
		float _AudioPitch = 1;
		bool DontDoClusterBombs = false;
		if (_options != null && _options.Length > 0)
		{
			foreach (var item in _options)
			{
				if (item.Contains("Size"))
				{
					_Size = float.Parse(item.Split(":"[0])[1], CultureInfo.InvariantCulture);
				}

				if (item.Contains("Dmg"))
				{
					_Dmg = float.Parse(item.Split(":"[0])[1], CultureInfo.InvariantCulture);
				}

				if (item.Contains("Color"))
				{
					string[] CommandSplitted = item.Split(":"[0]);
					if (CommandSplitted.Length == 2)
					{
						_Color = Color.HSVToRGB(float.Parse(CommandSplitted[1], CultureInfo.InvariantCulture), 1f, 1f);
					}
					else if (CommandSplitted.Length == 4)
					{
						_Color = new Color(float.Parse(CommandSplitted[1], CultureInfo.InvariantCulture), float.Parse(CommandSplitted[2], CultureInfo.InvariantCulture), float.Parse(CommandSplitted[3], CultureInfo.InvariantCulture));
					}
				}

				if (item.Contains("DontPlaySound"))
				{
					_PlaySound = false;
				}

				if (item.Contains("AudioPitch"))
				{
					_AudioPitch = float.Parse(item.Split(":"[0])[1], CultureInfo.InvariantCulture);
				}

				if (item.Contains("DontDoClusterBombs"))
				{
					DontDoClusterBombs = true;
				}

				if (item.Contains("ClusterBombsChance"))
				{
					if (UnityEngine.Random.value <= float.Parse(item.Split(":"[0])[1], CultureInfo.InvariantCulture))
						DontDoClusterBombs = true;
				}
			}
		}

		Explosion _Explosion = (Instantiate(Resources.Load("Explosion"), _Pos, Quaternion.identity) as GameObject).GetComponent<Explosion>();
		_Explosion.Size = _Size;
		_Explosion._Color = _Color;
		_Explosion.Dmg = _Dmg;
		_Explosion.PlaySound = _PlaySound;
		_Explosion.AudioPitch = _AudioPitch;

		// When the owner's view exists, the owner's ExplosiveLove stat raises damage by half, so 2
		// becomes 3. Only the owning client starts cluster bombs, each with a fresh ClusterBombID,
		// so the RPC goes out once per explosion rather than once per client.
		if (PhotonView.Find(PlayerID) != null)
		{
			_Explosion.isMine = PhotonView.Find(PlayerID).isMine;

			Player FoundPlayer = PhotonView.Find(PlayerID).GetComponent<Player>();

			if (FoundPlayer._PlayerStats.ExplosiveLove)
			{
				_Explosion.Dmg *= 1.5f;
			}

			if (FoundPlayer._PlayerStats.ClusterBombs && DontDoClusterBombs == false && _Explosion.isMine)
			{
				ClusterBombID += 1;
				_PhotonView.RPC("DoClusterBomb", PhotonTargets.All, _Pos, PlayerID, ClusterBombID);
			}
		}

		if (PhotonNetwork.room.CustomProperties.ContainsKey("ExplosiveLove"))
		{
			DestroyImmediate(_Explosion.DmgRange);
		}

		Cam.Shake_Timer = 0.2f;
		Cam.Shake_Intensity = 0.2f;
	}

	/// <summary>
	/// Seeding Unity's random generator with the shared ID makes every client create the same 1 to
	/// 3 bombs, with the same speeds (6 ± 3) and directions within 90° of up. Names are
	/// "ClusterBomb" plus ID plus count. The generator is reseeded from real time afterwards.
	/// </summary>
	[PunRPC]
	void DoClusterBomb(Vector3 _pos, int PlayerID, int _rnd)
	{
		UnityEngine.Random.InitState(_rnd);
		int BombCount = UnityEngine.Random.Range(1, 4);
		while (BombCount > 0)
		{
			GameObject NewClusterBomb = (GameObject)Instantiate(Resources.Load("ClusterBomb"), _pos, Quaternion.identity);
			NewClusterBomb.name = "ClusterBomb" + (_rnd + BombCount).ToString();
			ClusterBomb _ClusterBombScript = NewClusterBomb.GetComponent<ClusterBomb>();
			_ClusterBombScript.PlayerID = PlayerID;
			_ClusterBombScript.isMine = PhotonView.Find(PlayerID).isMine;
			_ClusterBombScript.Speed = 6 + UnityEngine.Random.Range(-1, 1f) * 3;
			_ClusterBombScript.Gravity = 15;
			_ClusterBombScript.Dir = (Quaternion.Euler(0, 0, UnityEngine.Random.Range(-90f, 90f)) * Vector3.up).normalized;
			_ClusterBombScript.Size = 1;
			_ClusterBombScript.Damage = 2;

			BombCount--;
		}
		UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10));
	}

	/// <summary>
	/// If no collider on layer mask 1 blocks the line from the player to the centre of the enemy's
	/// combined renderer bounds (moved to the enemy's Zpos), the enemy is replaced. A
	/// JumpyMagicStick carrying its HP is spawned, the effect plays, and the enemy's death effect
	/// is turned off before it is destroyed.
	/// </summary>
	[PunRPC]
	void DoMagicStick(int EnemyID, int PlayerID)
	{
		if (PhotonView.Find(EnemyID) != null)
		{
			if (PhotonView.Find(PlayerID))
			{
				EnemyVars _EnemyVars = PhotonView.Find(EnemyID).GetComponent<EnemyVars>();
				Bounds TotalSize_Bounds = _EnemyVars._Renderer[0].bounds;

				foreach (Renderer _Renderer in _EnemyVars._Renderer)
				{
					TotalSize_Bounds.Encapsulate(_Renderer.bounds);
				}
				TotalSize_Bounds.center = new Vector3(TotalSize_Bounds.center.x, TotalSize_Bounds.center.y, _EnemyVars.Zpos);

				Transform Player = PhotonView.Find(PlayerID).transform;
				RaycastHit hit;
				if (!Physics.Raycast(Player.position, TotalSize_Bounds.center - Player.position, out hit, Vector3.Distance(Player.position, TotalSize_Bounds.center), 1))
				{
					List<object> InstantiationData = new List<object>();
					InstantiationData.Add("HP:" + _EnemyVars.HP);
					PhotonNetwork.InstantiateSceneObject("JumpyMagicStick", TotalSize_Bounds.center, Quaternion.identity, 0, InstantiationData.ToArray());

					_PhotonView.RPC("DoMagicStickEffect", PhotonTargets.All, TotalSize_Bounds.center, PlayerID);

					_PhotonView.RPC("EnemyDisableDeathEffect", PhotonTargets.All, EnemyID);
					PhotonNetwork.Destroy(PhotonView.Find(EnemyID));
				}
			}
		}
	}

	/// <summary>
	/// Plays the effect at _pos and aims it at the player's current position; the player's view
	/// must exist here.
	/// </summary>
	[PunRPC]
	void DoMagicStickEffect(Vector3 _pos, int PlayerID)
	{
		MagicStickEffect MagicStickEffect = ((GameObject)Instantiate(Resources.Load("MagicStickEffect"), _pos, Quaternion.identity)).GetComponent<MagicStickEffect>();
		MagicStickEffect._To = PhotonView.Find(PlayerID).transform.position;
	}

	/// <summary>
	/// Seeded so each client builds the same three missiles. Each aims within 50° of up; if a
	/// 6-unit ray hits Default or Lava, it rerolls to any direction, up to 30 times. Enemies needs
	/// at least three entries: -1 leaves a missile unguided, and any other ID makes it home on that
	/// enemy's first hitbox after 0.4 to 1 s.
	/// </summary>
	[PunRPC]
	void DoDarkMissiles(Vector3 _pos, int[] Enemies, int rnd)
	{
		UnityEngine.Random.InitState(rnd);
		for (int i = 0; i < 3; i++)
		{
			Missile _Missile = ((GameObject)Instantiate(Resources.Load("Missile"), _pos, Quaternion.identity)).GetComponent<Missile>();
			_Missile.isMine = _PhotonView.isMine;
			_Missile._Color = new Color(0.5f, 0, 0.5f);
			_Missile.DefaultSize = new Vector3(0.9f, 0.6f, 1) * 2;
			_Missile.ShotSpeed = 0.6f;
			_Missile.Damage = 1.5f;
			_Missile.Range = 60;
			_Missile.TargetDir = Quaternion.Euler(0, 0, UnityEngine.Random.Range(-50f, 50f)) * Vector3.up;

			int TriesLeft = 30;
			while(TriesLeft > 0)
			{
				RaycastHit hit;
				if (Physics.Raycast(_pos, _Missile.TargetDir, out hit, 6, LayerMask.GetMask("Default", "Lava")))
				{
					_Missile.TargetDir = Quaternion.Euler(0, 0, 360 * UnityEngine.Random.value) * Vector3.up;
					TriesLeft--;
				}
				else
				{
					break;
				}
			}

			if (Enemies[i] != -1 && PhotonView.Find(Enemies[i]) != null)
			{
				_Missile.Target = PhotonView.Find(Enemies[i]).GetComponent<EnemyVars>().HitBox_List[0];
				_Missile.HomingShots = true;
				_Missile.HomingShots_Delayed = UnityEngine.Random.Range(0.4f, 1f);
			}
		}
		UnityEngine.Random.InitState(Mathf.RoundToInt(Time.realtimeSinceStartup * 10));
	}

	/// <summary>
	/// Finds the object by name; nothing happens when no object has that name.
	/// </summary>
	[PunRPC]
	void DoDestroyObject(string Name)
	{
		GameObject _GameObject = GameObject.Find(Name);
		if(_GameObject != null)
		{
			DestroyImmediate(_GameObject);
		}
	}

	/// <summary>
	/// Stops the enemy's death effect from playing when it is destroyed; ignored if the view is
	/// gone.
	/// </summary>
	[PunRPC]
	void EnemyDisableDeathEffect(int EnemyID)
	{
		if (PhotonView.Find(EnemyID) != null)
		{
			PhotonView.Find(EnemyID).GetComponent<EnemyVars>().DisableDeathEffect = true;
		}
	}

	[PunRPC]
	void PlayMusicTrack(int Track)
	{
		Music.PlayTrack = Track;
	}

	/// <summary>
	/// Coroutine. After 0.2 s, for each locally owned player, it rebuilds the item list and clears
	/// CorruptItem_ResetStats on items lying in the level. It then strips every item whose icon
	/// contains "CorruptData" from the player's "ItemList" property and asks the master to drop
	/// each one; i-- keeps the loop on the index that RemoveAt shifted.
	/// </summary>
	[PunRPC]
	IEnumerator DoUltimateCorruption()
	{
		yield return new WaitForSeconds(0.2f);
		foreach (PlayerComponents PlayerComponents in PlayersComponents)
		{
			if (PlayerComponents._PhotonView.isMine)
			{
				ItemList.InitItemList();

				foreach (GameObject g in LevelMaster.LevelObjects)
				{
					if (g != null && g.name.Contains("ItemNew"))
					{
						g.GetComponent<ItemNew>().CorruptItem_ResetStats = false;
					}
				}

				Hashtable hash = new Hashtable();
				List<short> PlayerItems = new List<short>();

				if (PhotonNetwork.room.CustomProperties.ContainsKey(PlayerComponents._PhotonView.viewID + "ItemList"))
				{
					PlayerItems = new List<short>((short[])PhotonNetwork.room.CustomProperties[PlayerComponents._PhotonView.viewID + "ItemList"]);
				}
				for (int i = 0; i < PlayerItems.Count; i++)
				{
					if (((string)ItemList.Items[PlayerItems[i]]["Icon"]).Contains("CorruptData"))
					{
						_PhotonView.RPC("DropItem", PhotonTargets.MasterClient, PlayerComponents._PhotonView.viewID, (int)PlayerItems[i], string.Empty);
						PlayerItems.RemoveAt(i);
						i--;
					}
				}
				hash.Add(PlayerComponents._PhotonView.viewID + "ItemList", PlayerItems.ToArray());
				PhotonNetwork.room.SetCustomProperties(hash);
			}
		}
	}

	/// <summary>
	/// Spawns a networked TNT 3 units above the matching player's animation transform, carrying the
	/// direction and the player ID.
	/// </summary>
	[PunRPC]
	void DoTNT(int _PlayerID, Vector3 _Dir)
	{
		if (PhotonView.Find(_PlayerID) != null)
		{
			foreach (PlayerComponents player in PlayersComponents)
			{
				if (player._PhotonView.viewID == _PlayerID)
				{
					PhotonNetwork.Instantiate("TNT", player._Player._Animation.transform.position + Vector3.up * 3, Quaternion.identity, 0, new object[] { _Dir, _PlayerID });
					break;
				}
			}
		}
	}

	/// <summary>
	/// Coroutine that fires five rings, at most one every 0.1 s. Ring k has radius 3k and holds 6,
	/// 10, 14, 18 then 22 evenly spaced explosions, 70 in all, in the player's hue. Each explosion
	/// skips cluster bombs with 90% chance.
	/// </summary>
	[PunRPC]
	IEnumerator DoTNTExplosion(Vector3 _Pos, int _PlayerID)
	{
		if (PhotonView.Find(_PlayerID) != null)
		{
			Player FoundPlayer = PhotonView.Find(_PlayerID).GetComponent<Player>();
			int Countdown = 6;
			int ExplodeCount = 0;
			float TimeToNextExplode = 0;
			while (ExplodeCount < 5)
			{
				TimeToNextExplode -= Time.deltaTime;

				if (TimeToNextExplode <= 0)
				{
					TimeToNextExplode = 0.1f;

					ExplodeCount++;

					for (int i = 0; i < Countdown; i++)
					{
						List<string> SendData = new List<string>();
						SendData.Add("Size:4");
						SendData.Add("Dmg:2");
						SendData.Add("Color:" + FoundPlayer._HSV_Value.ToString(CultureInfo.InvariantCulture));
						SendData.Add("AudioPitch:0.8");
						if (UnityEngine.Random.value <= 0.9f)
							SendData.Add("DontDoClusterBombs");

						_PhotonView.RPC("DoExplodeNew", PhotonTargets.All, _PlayerID, _Pos + Quaternion.Euler(0, 0, 360 * (i / (float)Countdown)) * Vector3.up * ExplodeCount * 3, SendData.ToArray());
					}
					Countdown += 4;
				}
				yield return new WaitForEndOfFrame();
			}
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Every client plays the particles for 2 s. After 0.8 s the master broadcasts a centre blast,
	/// plus one blast at radius 5 and one at radius 8 at each of 45°, 135°, 225° and 315°. Colours
	/// travel as "Color:r:g:b", and only the radius-8 blasts may start cluster bombs.
	/// </summary>
	[PunRPC]
	IEnumerator ExplodeOnKill(Vector3 _Pos, float _Color, int PlayerID)
	{
		Color _RGB = Color.HSVToRGB(_Color, 1f, 1f);
		GameObject GO = Instantiate(Resources.Load("ExplodeOnKillParticles"), _Pos - Vector3.forward * 15, Quaternion.identity) as GameObject;
		GO.transform.localEulerAngles = new Vector3(0, 180, 0);
		GO.GetComponent<ParticleSystem>().startColor = Color.Lerp(Color.white, _RGB, 0.5f);
		GO.GetComponent<ParticleSystem>().Play();
		Destroy(GO, 2);

		if (PhotonNetwork.isMasterClient)
		{
			yield return new WaitForSeconds(0.8f);

			List<string> SendData = new List<string>();
			SendData.Add("Size:4");
			SendData.Add("Dmg:6");
			SendData.Add("Color:" + _RGB.r.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.g.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.b.ToString(CultureInfo.InvariantCulture));
			SendData.Add("DontDoClusterBombs");

			List<string> SendDataB = new List<string>();
			SendDataB.Add("Size:3.5");
			SendDataB.Add("Dmg:6");
			SendDataB.Add("Color:" + _RGB.r.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.g.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.b.ToString(CultureInfo.InvariantCulture));
			SendDataB.Add("DontPlaySound");
			SendDataB.Add("DontDoClusterBombs");
			
			List<string> SendDataC = new List<string>();
			SendDataC.Add("Size:3");
			SendDataC.Add("Dmg:6");
			SendDataC.Add("Color:" + _RGB.r.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.g.ToString(CultureInfo.InvariantCulture) + ":" + _RGB.b.ToString(CultureInfo.InvariantCulture));
			SendDataC.Add("DontPlaySound");

			_PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, _Pos, SendData.ToArray());

			float rnd = 0;
			for (int i = 0; i < 4; i++)
			{
				_PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, _Pos + Quaternion.Euler(0, 0, rnd + 45 + (90 * i)) * Vector3.up * 5, SendDataB.ToArray());
				_PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, _Pos + Quaternion.Euler(0, 0, rnd + 45 + (90 * i)) * Vector3.up * 8, SendDataC.ToArray());
			}
		}
		yield return new WaitForEndOfFrame();
	}

	/// <summary>
	/// Spawns the electric effect only while the target enemy still exists. It needs the player's
	/// view to set isMine.
	/// </summary>
	[PunRPC]
	void DoElectricShots(Vector3 pos, float hsv, int PlayerID, int EnemyID)
	{
		if (PhotonView.Find(EnemyID) != null)
		{
			ElectricShots _ElectricShots = ((GameObject)Instantiate(Resources.Load("ElectricShots"), pos, Quaternion.identity)).GetComponent<ElectricShots>();
			_ElectricShots.EnemyID = EnemyID;
			_ElectricShots.isMine = PhotonView.Find(PlayerID).isMine;
			_ElectricShots.HSV = hsv;
		}
	}

	/// <summary>
	/// Spawns a poison shot moving along dir; the player's view must exist to set isMine.
	/// </summary>
	[PunRPC]
	void DoPoisonShots(Vector3 pos, Vector3 dir, int PlayerID)
	{
		PoisonShots _PoisonShots = ((GameObject)Instantiate(Resources.Load("PoisonShots"), pos, Quaternion.identity)).GetComponent<PoisonShots>();
		_PoisonShots.Dir = dir;

		_PoisonShots.isMine = PhotonView.Find(PlayerID).isMine;
	}

	/// <summary>
	/// Covers the room with glitch particles 20 units in front of it, scaled to twice its bounds.
	/// The burst count equals the doubled area: 40 × 30 bounds give 80 × 60 = 4800 particles, cast
	/// to short. Zpos picks the room by integer division, as in Set_RoomCurrentTime.
	/// </summary>
	[PunRPC]
	void DoExtraEnemyWaveParticles(int Zpos)
	{
		LevelSettings _LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(Zpos / 100) * 100];

		GameObject GO = Instantiate(Resources.Load("EnemyWaveGlitchParticles"), Vector3.zero, Quaternion.identity) as GameObject;
		GO.transform.position = new Vector3(_LevelSettings.LevelBounds.center.x, _LevelSettings.LevelBounds.center.y, Zpos - 20);
		GO.transform.localScale = new Vector3(_LevelSettings.LevelBounds.size.x * 2, _LevelSettings.LevelBounds.size.y * 2, 1);
		GO.GetComponent<ParticleSystem>().emission.SetBursts(new ParticleSystem.Burst[] { new ParticleSystem.Burst(0, (short)Mathf.RoundToInt(_LevelSettings.LevelBounds.size.x * 2 * (_LevelSettings.LevelBounds.size.y * 2))) });
		GO.GetComponent<ParticleSystem>().Play();
		Destroy(GO, 10);
		Destroy(Instantiate(Resources.Load("Audio/Audio_ExtraEnemyWave"), MyPlayer.position, Quaternion.identity) as GameObject, 6);
	}

	/// <summary>
	/// Sets the static flag that marks the ending scene as active.
	/// </summary>
	[PunRPC]
	void DoEndingScene()
	{
		IsEndingScene = true;
	}

	/// <summary>
	/// Passes the challenge name to the ChallengesManager found in Awake.
	/// </summary>
	[PunRPC]
	void DoUnlockChallenge(string _ChallengeName)
	{
		_ChallengesManager.DoUnlock(_ChallengeName);
	}
}
