/*
 * These tests drive the main menu with keys, mouse, gamepad and the fake Photon server, then read
 * the menu's private state by reflection. Menu finds the MainMenu component again on each access,
 * and Field<T> reads one of its non-public instance fields. Texts gathers the distinct strings in
 * GUI.Drawn so that labels can be checked for presence. GoOnline is shared by the online tests: it
 * opens the regions screen and runs the Europe connection coroutine until the room list is
 * reached.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
	static MainMenu Menu { get { return GameObject.Find("MainMenu").GetComponent<MainMenu>(); } }
	/// <summary>
	/// GetField returns null for an unknown name, so a wrong field name fails as a
	/// NullReferenceException, and a wrong T fails the cast as an InvalidCastException.
	/// </summary>
	static T Field<T>(string name) { return (T)typeof(MainMenu).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(Menu); }
	static string CurrentMenu { get { return Field<string>("CurrentMenu"); } }
	static string Highlighted { get { return Field<string>("CurrentButtonName"); } }
	/// <summary>
	/// Entries without text are dropped and duplicates are removed, so a label drawn several times
	/// counts once and Contains checks do not depend on draw counts.
	/// </summary>
	static List<string> Texts() { return GUI.Drawn.Where(d => d.text != null).Select(d => d.text).Distinct().ToList(); }

	[Fact]
	public void J40_KeysMoveThroughTheMenusWithTheClickSoundAndEscapeGoesBack()
	{
		Frames(2);
		Assert.True(MainMenu.Open);
		Assert.Contains("Play Online", Texts());
		// From the opening state the first Down lands on "Play", and two more pass "Play Online"
		// to reach "Settings", so these asserts fix the order of the main buttons.
		Tap(KeyCode.DownArrow);
		Assert.Equal("Play", Highlighted);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.DownArrow);
		Assert.Equal("Settings", Highlighted);
		Tap(KeyCode.Return);
		Assert.Equal("Settings", CurrentMenu);
		// The Return that opens Settings must play the click sound exactly once.
		Assert.Equal(1, MainNetwork.ButtonClick.playCount);
		// The labels are checked one frame later because Texts reads what the GUI drew, and the
		// new menu draws on the next frame.
		Frames(1);
		Assert.Contains("Master Volume: 50%", Texts());
		// No debug entries appear here; PlayTests J23 shows them only after a debug.txt is placed
		// in the data folder and the scene is loaded again.
		Assert.DoesNotContain("Debug: Off", Texts());

		// Settings opens on the first resolution entry, and one Down per entry in
		// Screen.resolutions moves past the whole list to the volume line.
		Assert.Equal("1280x720 16/9", Highlighted);
		for (int i = 0; i < Screen.resolutions.Length; i++) Tap(KeyCode.DownArrow);
		Assert.Equal("Master Volume: 50%", Highlighted);
		// One Right step raises the volume by ten points, 50% to 60%, and the same value is saved
		// as the fraction 0.6.
		Tap(KeyCode.RightArrow);
		Frames(1);
		Assert.Contains("Master Volume: 60%", Texts());
		Assert.Equal(0.6f, PlayerPrefs.GetFloat("GlobalVolume_v4"));

		Tap(KeyCode.Escape);
		Assert.Equal("Main", CurrentMenu);

		// Input.mousePosition counts from the bottom of the screen, so Screen.height - 430 is 430
		// pixels from the top; at x 960 that point clicks the button leading to "Regions".
		Input.mousePosition = new Vector3(960, Screen.height - 430, 0);
		Tap(KeyCode.Mouse0);
		Assert.Equal("Regions", CurrentMenu);

		// Europe while a region is still pinged, then Back: the next pings do not end in the lobby
		Input.mousePosition = new Vector3(960, Screen.height - 330, 0);
		// One frame passes with the pointer over the button before the click.
		Frames(1);
		Tap(KeyCode.Mouse0);
		Assert.Equal("Connecting", CurrentMenu);
		// Escape from "Connecting" must go back to "Main" and leave the pending pings with no
		// target to connect to.
		Tap(KeyCode.Escape);
		Assert.Equal("Main", CurrentMenu);
		Input.mousePosition = new Vector3(960, Screen.height - 430, 0);
		Tap(KeyCode.Mouse0);
		// Twenty frames let the new round of pings finish; the menu must stay on "Regions" and the
		// client must end disconnected (PeerCreated) rather than in a lobby.
		Frames(20);
		Assert.False(Field<bool>("IsPingingServers"));
		Assert.Equal("Regions", CurrentMenu);
		Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
	}

	/// <summary>
	/// Skips the menu navigation by calling the private DoSwitchMenu and starting the private
	/// ConnectToRegion coroutine for Europe directly. Six frames then let the connection settle,
	/// and J43 asserts that this lands on "Room List".
	/// </summary>
	static void GoOnline()
	{
		Frames(2);
		typeof(MainMenu).GetMethod("DoSwitchMenu", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Menu, new object[] { "Regions" });
		Menu.StartCoroutine((System.Collections.IEnumerator)typeof(MainMenu).GetMethod("ConnectToRegion", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(Menu, new object[] { CloudRegionCode.eu }));
		Frames(6);
	}

	[Fact]
	public void J41_GamepadMovesAlongTheColumnAndKeepsToItsDirection()
	{
		// Sets player 0's input type to 1, which puts the menu into the gamepad mode this test
		// checks.
		MyInputManager.PlayerInputType[0] = 1;
		Frames(2);
		Assert.Equal("Play", Highlighted);
		// Up on the top button must not wrap around, and Right must not leave the single column.
		Tap(KeyCode.UpArrow);
		Assert.Equal("Play", Highlighted);
		Tap(KeyCode.DownArrow);
		Assert.Equal("Play Online", Highlighted);
		Tap(KeyCode.RightArrow);
		Assert.Equal("Play Online", Highlighted);
		// With the direction restriction set to "X", vertical moves are ignored, so the Down that
		// follows keeps the same highlight.
		typeof(MainMenu).GetField("GamepadButtonRestrictToDir", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(Menu, "X");
		Tap(KeyCode.DownArrow);
		Assert.Equal("Play Online", Highlighted);
		// The gamepad back button on the main screen must leave the menu on "Main".
		Input.Press(KeyCode.JoystickButton1);
		Frames(1);
		Assert.Equal("Main", CurrentMenu);
	}

	[Fact]
	public void J42_RegionsArePingedOneAfterTheOther()
	{
		// One room of four slots holding two players; the later asserts read this count as 2 for
		// both the US and Japan entries.
		PhotonServer.AddRoom("Busy", 4, 2);
		Frames(2);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.DownArrow);
		// Return is held across a frame, unlike a Tap, and the menu must already react to the
		// press.
		Input.Press(KeyCode.Return);
		Frames(1);
		Input.Release(KeyCode.Return);
		Assert.Equal("Regions", CurrentMenu);
		Assert.True(Field<bool>("IsPingingServers"));
		// Europe's connection fails: the other regions are pinged, and Europe at the next Play Online
		PhotonNetwork.Disconnect();
		Frames(12);
		Assert.False(Field<bool>("IsPingingServers"));
		// EU_Ping holds 999 after Europe's connection fails. After a later successful round it
		// must hold a value from 0 to 998.
		Assert.Equal(999, Field<int>("EU_Ping"));
		Tap(KeyCode.Escape);
		Input.mousePosition = new Vector3(960, Screen.height - 430, 0);
		Tap(KeyCode.Mouse0);
		Frames(12);
		Assert.False(Field<bool>("IsPingingServers"));
		Assert.InRange(Field<int>("EU_Ping"), 0, 998);
		Assert.InRange(Field<int>("JP_Ping"), 0, 998);
		Assert.Equal(2, Field<int>("US_PlayerCount"));
		Assert.Equal(ClientState.PeerCreated, PhotonNetwork.connectionStateDetailed);
		Frames(1);
		// The region label format is "Japan  (<ms> ms, 2 players)", with two spaces before the
		// parenthesis.
		Assert.Contains(Texts(), t => t.StartsWith("Japan  (") && t.EndsWith(" ms, 2 players)"));
	}

	[Fact]
	public void J43_RoomListCreateJoinTheJoinErrorsAndRejoin()
	{
		GoOnline();
		Assert.Equal("Room List", CurrentMenu);
		PhotonServer.AddRoom("Full", 2, 2);
		// The fourth argument is the local UserID, which makes "Left" a room this user can rejoin;
		// DoRejoin is asserted after joining it.
		PhotonServer.AddRoom("Left", 4, 1, PlayerPrefs.GetString("UserID"));
		PhotonNetwork.JoinLobby();
		Frames(2);
		Assert.Equal(new[] { "Full", "Left" }, Field<RoomInfo[]>("RoomList").Select(r => r.Name).OrderBy(n => n));
		Frames(1);
		Assert.Contains("Full  (2/2)", Texts());

		PhotonNetwork.JoinRoom("Full");
		Frames(2);
		// Each RoomError_ field holds a time in the future, until which the matching error stays
		// shown; a value above Time.time means the error is active.
		Assert.True(Field<float>("RoomError_IsFull") > Time.time);
		Assert.Contains("that room is full!", Texts());
		PhotonNetwork.JoinRoom("Gone");
		Frames(2);
		Assert.True(Field<float>("RoomError_DoesNotExist") > Time.time);
		PhotonNetwork.CreateRoom("Full", new RoomOptions(), TypedLobby.Default);
		Frames(2);
		Assert.True(Field<float>("RoomError_AlreadyExists") > Time.time);
		// With "Left" closed and "Full" full, no room is open, so JoinRandomRoom must fail.
		PhotonServer.Rooms["Left"].IsOpen = false;
		PhotonNetwork.JoinRandomRoom();
		Frames(2);
		Assert.True(Field<float>("RoomError_RandomFail") > Time.time);
		PhotonServer.Rooms["Left"].IsOpen = true;

		PhotonNetwork.JoinRoom("Left");
		Frames(4);
		Assert.True(MainNetwork.DoRejoin);
		Assert.Equal("Left", PhotonNetwork.room.Name);
		Assert.Equal("OnlineLobby", CurrentMenu);

		PhotonNetwork.LeaveRoom();
		Frames(4);
		Assert.Equal("Room List", CurrentMenu);
		// Leaving a room returns to the list with "Refresh List" highlighted; five frames pass
		// before Up moves to "Create Room".
		Assert.Equal("Refresh List", Highlighted);
		Frames(5);
		Tap(KeyCode.UpArrow);
		Assert.Equal("Create Room", Highlighted);
		Tap(KeyCode.Return);
		Frames(2);
		// Create Room generates a name starting with "Room-".
		Assert.StartsWith("Room-", PhotonNetwork.room.Name);
		Assert.Equal("OnlineLobby", CurrentMenu);
	}

	[Fact]
	public void J44_TheLobbyRefreshesWhenPlayersComeAndTheMenuOpensAndCloses()
	{
		GoOnline();
		PhotonNetwork.CreateRoom("Lobby", new RoomOptions { MaxPlayers = 4 }, TypedLobby.Default);
		Frames(3);
		Assert.Equal("OnlineLobby", CurrentMenu);
		Tap(KeyCode.DownArrow);
		Assert.Equal("Start Game", Highlighted);
		// A player joining makes the lobby refresh, and FindCurrentButton must keep the highlight
		// on "Start Game" instead of resetting it.
		Engine.Broadcast("OnPhotonPlayerConnected", new PhotonPlayer { ID = 2, NickName = "Friend" });
		Frames(1);
		Assert.Equal("Start Game", Field<string>("FindCurrentButton"));
		Assert.Equal("Start Game", Highlighted);

		Tap(KeyCode.Return);
		// Starting the game must close the menu, turn off the camera blur and load level index 0.
		// Escape then reopens the menu on "Main", and the blur comes back one frame later.
		WaitForLevel();
		Assert.False(MainMenu.Open);
		Assert.False(Cam._Blur.enabled);
		Assert.Equal(0, LevelMaster.LevelIndex);
		Tap(KeyCode.Escape);
		Assert.True(MainMenu.Open);
		Assert.Equal("Main", CurrentMenu);
		Frames(1);
		Assert.True(Cam._Blur.enabled);
	}
}
