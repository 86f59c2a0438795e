/*
 * Draws the menu with immediate-mode GUI and moves through its pages: main, region choice with
 * pings, connecting, room list, online lobby and settings. Update turns the first player's move
 * direction and confirm input into edge-triggered navigation flags. OnGUI then draws the backdrop
 * and the current page, whose Button and Title calls go through MyButton, and clears those flags
 * at the end of each pass so a press acts once. A SwitchMenuState of 1 makes the next OnGUI pass
 * empty the collected buttons and the selection. While a level is loaded the menu keeps the game
 * paused and the camera blurred.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public partial class MainMenu : MonoBehaviour
{
	public static bool Open = false;
	/// <summary>
	/// This holds a Time.time value. "Back to Game" closes the menu only after that time has
	/// passed.
	/// </summary>
	public static float EnableAgainDelay = 0;

	public Texture whitePixel;
	public Texture BoxShadow;
	public Texture BoxShadowB;

	List<Vector2> AllButtons = new List<Vector2>();
	Vector2 CurrentButton = -Vector2.one;
	Vector2 LastButton;
	Rect CurrentButtonRect;
	string CurrentButtonName = string.Empty;
	string FindCurrentButton = string.Empty;
	int FindCurrentButtonAgainFix = 0;
	bool GamepadJustPressed = false;
	bool GamepadButtonForward = false;
	bool GamepadButtonBackward = false;
	bool GamepadButtonLeft = false;
	bool GamepadButtonRight = false;
	string GamepadButtonFix = string.Empty;
	string GamepadButtonRestrictToDir = string.Empty;
	int KeyboardInput = 0;
	Vector2 LastMoveDir = Vector2.zero;
	bool MouseClicked = false;
	float MapPlayerAnimScale = 0;
	float ry = 1;

	string CurrentMenu = "Main";
	string SwitchMenu = "Main";
	int SwitchMenuState = 0;
	bool StartedWithoutLevel = false;

	bool IsPingingServers = false;
	bool StopPingingServers = false;
	/// <summary>
	/// A ping of 999 counts as unknown; PingText shows "(...)" for any value of 999 or more.
	/// </summary>
	int EU_Ping = 999, US_Ping = 999, JP_Ping = 999;
	int EU_PlayerCount = 0, US_PlayerCount = 0, JP_PlayerCount = 0;

	RoomInfo[] RoomList = new RoomInfo[0];
	string SelectedRoom = string.Empty;
	float RoomError_AlreadyExists = 0;
	float RoomError_IsFull = 0;
	float RoomError_DoesNotExist = 0;
	float RoomError_RandomFail = 0;

	static Vector2[] Center = new Vector2[] { new Vector2(-0.5f, 0) };
	/// <summary>
	/// There is one offset per text passed to MyButton. CenterArrows has three, for a volume label
	/// and its "&lt;" and "&gt;" arrows.
	/// </summary>
	static Vector2[] CenterArrows = new Vector2[] { new Vector2(-0.5f, 0), new Vector2(-1, 0), new Vector2(1, 0) };

	void Update()
	{
		// This is the screen height relative to a 1080-line layout; a 720-high screen gives 0.667.
		// The menu is laid out in 1920x1080 units centred on x 960, so the box from 560, 800 wide,
		// is centred.
		ry = Screen.height / 1080f;

		// Level_ID -1 means no level is loaded. The flag remembers that this menu was opened
		// without one, so it closes itself once a level has finished loading.
		if (LevelMaster.Level_ID == -1)
		{
			StartedWithoutLevel = true;
		}
		else if (StartedWithoutLevel && !LevelMaster.IsCurrentlyLoadingLevel)
		{
			// the level that this menu started is there: back to the game
			StartedWithoutLevel = false;
			gameObject.SetActive(false);
			return;
		}

		if (LevelMaster.Level_ID != -1)
		{
			// Pause and blur are applied again every frame while a level exists, not just once on
			// opening.
			MainNetwork.GamePaused = true;
			Cam._Blur.enabled = true;
		}

		Vector2 MoveDir = MyInputManager.Input_MoveDir[0];
		if (MoveDir != LastMoveDir)
		{
			// Only the frame on which an axis crosses from rest to pushed counts. A stick moved
			// from y 0 to 1 and held there moves the selection once, not every frame.
			if (MoveDir.y > 0 && LastMoveDir.y <= 0) GamepadMoveButton(Vector2.up);
			if (MoveDir.y < 0 && LastMoveDir.y >= 0) GamepadMoveButton(Vector2.down);
			// Left and right are only flagged here; OnGUI consumes them after the page has drawn.
			if (MoveDir.x < 0 && LastMoveDir.x >= 0) GamepadButtonLeft = true;
			if (MoveDir.x > 0 && LastMoveDir.x <= 0) GamepadButtonRight = true;
			KeyboardInput = 1;
		}
		LastMoveDir = MoveDir;

		if (MyInputManager.Input_ConfirmDown[0])
		{
			GamepadButtonForward = true;
			KeyboardInput = 1;
		}
		if (Input.GetKeyDown(KeyCode.JoystickButton1))
		{
			GamepadButtonBackward = true;
		}
	}

	void OnGUI()
	{
		// This state is reset first, so the button list is rebuilt from what the new page draws.
		if (SwitchMenuState == 1)
		{
			SwitchMenuState = 0;
			AllButtons.Clear();
			CurrentButton = -Vector2.one;
		}
		MouseClicked = false;
		GUI.skin.label.fontSize = 40;

		MyBox(new Rect(560, 100, 800, 880), new Color(0.1f, 0.1f, 0.1f, 0.8f));

		if (CurrentMenu == "Main") Menu_Main();
		else if (CurrentMenu == "Regions") Menu_Regions();
		else if (CurrentMenu == "Room List") Menu_RoomList();
		else if (CurrentMenu == "OnlineLobby") Menu_OnlineLobby();
		else if (CurrentMenu == "Settings") Menu_Settings();
		else if (CurrentMenu == "Connecting") Menu_Connecting();

		// a left or right press that no button took moves between buttons
		if (GamepadButtonLeft) { GamepadButtonLeft = false; GamepadMoveButton(Vector2.left); }
		if (GamepadButtonRight) { GamepadButtonRight = false; GamepadMoveButton(Vector2.right); }
		GamepadButtonForward = false;
		GamepadButtonBackward = false;
		GamepadJustPressed = false;
	}

	bool Button(float y, string text)
	{
		return MyButton(new Vector2[] { new Vector2(960, y) }, new string[] { text }, 50, Color.white, Center, true) == 0;
	}

	void Title(float y, string text, int size)
	{
		MyButton(new Vector2[] { new Vector2(960, y) }, new string[] { text }, size, new Color(0.7f, 0.7f, 0.7f, 1), Center, false);
	}

	void Menu_Main()
	{
		Title(150, MainNetwork.GameVersion, 30);
		if (LevelMaster.Level_ID != -1)
		{
			// Both conditions must hold: the button is clicked and EnableAgainDelay has passed.
			if (Button(300, "Back to Game") && EnableAgainDelay < Time.time) gameObject.SetActive(false);
			if (Button(400, "Settings")) DoSwitchMenu("Settings");
			if (Button(500, "Leave Game"))
			{
				PhotonNetwork.Disconnect();
				DoSwitchMenu("Main");
			}
			return;
		}

		if (Button(300, "Play"))
		{
			// Play only switches Photon to offline mode here; the page stays on Main.
			PhotonNetwork.offlineMode = true;
		}
		if (Button(400, "Play Online"))
		{
			PhotonNetwork.offlineMode = false;
			DoSwitchMenu("Regions");
			StartCoroutine(PingRegions());
		}
		if (Button(500, "Settings")) DoSwitchMenu("Settings");
		if (Button(600, "Quit")) Application.Quit();

		// a typed seed (MainNetwork.Seed) builds the same levels every time
		Title(720, "Seed (empty for a random one)", 30);
		MyBox(new Rect(760, 770, 400, 60), new Color(0, 0, 0, 0.5f));
		GUI.color = Color.white;
		// TextField returns the edited text on every pass, and that text is written back into
		// Seed.
		MainNetwork.Seed = GUI.TextField(new Rect(770, 775, 380, 50), MainNetwork.Seed);
	}

	void Menu_Regions()
	{
		if (IsPingingServers)
		{
			Title(150, "Pinging servers...", 30);
		}
		else
		{
			Title(150, "Choose a region", 30);
		}
		if (Button(300, "Europe  " + PingText(EU_Ping, EU_PlayerCount))) StartCoroutine(ConnectToRegion(CloudRegionCode.eu));
		if (Button(400, "USA  " + PingText(US_Ping, US_PlayerCount))) StartCoroutine(ConnectToRegion(CloudRegionCode.us));
		if (Button(500, "Japan  " + PingText(JP_Ping, JP_PlayerCount))) StartCoroutine(ConnectToRegion(CloudRegionCode.jp));
		if (Button(700, "Back"))
		{
			// Setting this flag asks the ping coroutine to end; ConnectToRegion also waits on
			// IsPingingServers for the same reason.
			StopPingingServers = true;
			PhotonNetwork.Disconnect();
			DoSwitchMenu("Main");
		}
	}

	static string PingText(int Ping, int PlayerCount)
	{
		if (Ping >= 999)
		{
			// A ping of 45 with 3 players gives "(45 ms, 3 players)".
			return "(...)";
		}
		return "(" + Ping + " ms, " + PlayerCount + " players)";
	}

	IEnumerator ConnectToRegion(CloudRegionCode Region)
	{
		StopPingingServers = true;
		DoSwitchMenu("Connecting");
		while (IsPingingServers) yield return new WaitForEndOfFrame();
		while (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			PhotonNetwork.Disconnect();
			yield return new WaitForEndOfFrame();
		}
		PhotonNetwork.ConnectToRegion(Region, MainNetwork.GameVersion);
		while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
			yield return new WaitForEndOfFrame();
		PhotonNetwork.JoinLobby();
	}

	void Menu_Connecting()
	{
		Title(400, "Connecting...", 40);
		if (Button(700, "Back"))
		{
			StopAllCoroutines();
			PhotonNetwork.Disconnect();
			DoSwitchMenu("Main");
		}
	}

	void Menu_RoomList()
	{
		Title(150, "Rooms", 30);
		// Rooms are listed from y 250, 70 apart. When the list is empty, "no rooms yet" takes the
		// first row's place.
		float y = 250;
		foreach (RoomInfo Room in RoomList)
		{
			if (Button(y, Room.Name + "  (" + Room.PlayerCount + "/" + Room.MaxPlayers + ")"))
			{
				SelectedRoom = Room.Name;
				PhotonNetwork.JoinRoom(Room.Name);
			}
			y += 70;
		}
		if (RoomList.Length == 0) Title(y, "no rooms yet", 30);

		if (Button(600, "Create Room"))
		{
			// Photon keeps a player who drops out in the room for 120000 ms, two minutes. With
			// EmptyRoomTtl 0 the room is closed as soon as it is empty.
			PhotonNetwork.CreateRoom(GameObject.Find("MainNetwork").GetComponent<MainNetwork>().RoomName, new RoomOptions() { MaxPlayers = 4, PlayerTtl = 120000, EmptyRoomTtl = 0 }, TypedLobby.Default);
		}
		if (Button(680, "Refresh List")) PhotonNetwork.JoinLobby();
		if (Button(800, "Back"))
		{
			PhotonNetwork.Disconnect();
			DoSwitchMenu("Main");
		}

		// Each error field holds the Time.time until which its message shows. All of these
		// messages share y 900.
		if (RoomError_AlreadyExists > Time.time) Title(900, "a room with that name already exists!", 30);
		if (RoomError_IsFull > Time.time) Title(900, "that room is full!", 30);
		if (RoomError_DoesNotExist > Time.time) Title(900, "that room does not exist anymore!", 30);
		if (RoomError_RandomFail > Time.time) Title(900, "no room found!", 30);
	}

	void Menu_OnlineLobby()
	{
		if (PhotonNetwork.room != null)
		{
			Title(150, PhotonNetwork.room.Name, 30);
		}
		float y = 250;
		foreach (PhotonPlayer _PhotonPlayer in PhotonNetwork.playerList)
		{
			if (_PhotonPlayer.NickName == string.Empty)
			{
				// A player with an empty nickname is shown by ID, for example "Player 2".
				Title(y, "Player " + _PhotonPlayer.ID, 40);
			}
			else
			{
				Title(y, _PhotonPlayer.NickName, 40);
			}
			y += 60;
		}
		// Because of the short-circuit, only the master client draws the Start Game button at all.
		if (PhotonNetwork.isMasterClient && Button(650, "Start Game"))
		{
			MainNetwork.GenerateLevel(true, false);
		}
		if (Button(800, "Back"))
		{
			// Leaving the room returns to the Connecting page; OnLeftRoom then rejoins the lobby
			// when the client is online.
			PhotonNetwork.LeaveRoom();
			DoSwitchMenu("Connecting");
		}
	}

	void Menu_Settings()
	{
		Title(150, "Settings", 30);
		float y = 250;
		foreach (Resolution _Resolution in Screen.resolutions)
		{
			string Text = _Resolution.width + "x" + _Resolution.height + " " + GetAspectRatio(_Resolution);
			// The resolution that matches the current screen size is marked with " *".
			if (_Resolution.width == Screen.width && _Resolution.height == Screen.height) Text += " *";
			if (Button(y, Text)) Screen.SetResolution(_Resolution.width, _Resolution.height, Screen.fullScreen);
			y += 60;
		}
		y += 40;
		VolumeButton(y, "Master", "GlobalVolume_v4");
		VolumeButton(y + 70, "Music", "MusicVolume_v4");
		VolumeButton(y + 140, "Sound", "SoundVolume_v4");
		if (MainNetwork.AllowDebug)
		{
			// The debug toggles are drawn only when AllowDebug is set.
			if (Button(y + 230, "Debug: " + OnOff(MainNetwork.Debug))) MainNetwork.Debug = !MainNetwork.Debug;
			if (Button(y + 300, "Super Strong: " + OnOff(MainNetwork.DebugSuperStrong))) MainNetwork.DebugSuperStrong = !MainNetwork.DebugSuperStrong;
		}
		if (Button(900, "Back")) DoSwitchMenu("Main");
	}

	static string OnOff(bool Value)
	{
		if (Value) return "On";
		return "Off";
	}

	void VolumeButton(float y, string Group, string PrefsKey)
	{
		float Volume = MainNetwork.GetVolume(Group);
		int Clicked = MyButton(new Vector2[] { new Vector2(960, y) }, new string[] { Group + " Volume: " + Mathf.RoundToInt(Volume * 100) + "%", "<", ">" }, 45, Color.white, CenterArrows, true);
		// MyButton returns 1 for "<" and 2 for ">". Clicks on the label itself change nothing.
		if (Clicked == 1 || Clicked == 2)
		{
			if (Clicked == 1)
			{
				Volume -= 0.1f;
			}
			else
			{
				Volume += 0.1f;
			}
			// The volume is rounded to tenths and clamped to 0..1. For example, 0.3 − 0.1 gives
			// 0.2, and "<" at 0 gives −0.1, which is clamped back to 0. The new value is applied
			// and also saved under PrefsKey.
			Volume = Mathf.Clamp01(Mathf.Round(Volume * 10) / 10);
			MainNetwork.SetVolume(Group, Volume);
			PlayerPrefs.SetFloat(PrefsKey, Volume);
		}
	}

	/// <summary>
	/// Photon callback. Offline play skips the lobby page.
	/// </summary>
	void OnJoinedRoom()
	{
		if (!PhotonNetwork.offlineMode)
		{
			DoSwitchMenu("OnlineLobby");
		}
	}

	void OnLeftRoom()
	{
		// No rejoin happens after a full Disconnect, which leaves the client at PeerCreated.
		if (!PhotonNetwork.offlineMode && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			PhotonNetwork.JoinLobby();
		}
	}
}
