/*
 * These tests cover the game shell: debug options, pause, fullscreen, room visibility and the
 * mobile joystick. J23 loads the scene with a debug.txt in the save folder to show the debug
 * settings, then checks the cursor, Alt+Return, pausing with Escape, and the Delete key that
 * clears a room's enemies. The others check that an online room is hidden once the run leaves the
 * hub, and that touches drive the mobile joystick.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class PlayTests : GameTest
{
	[Fact]
	public void J23_PauseFullScreenCursorEscapeHiddenRoomAndDebugDelete()
	{
		Directory.CreateDirectory(SaveFolder);
		File.WriteAllText(Path.Combine(SaveFolder, "debug.txt"), string.Empty);
		// dataPath points to the save folder only while the scene loads, so the debug.txt there is
		// seen; it is restored before the frames run.
		Application.dataPath = SaveFolder;
		Scene.Load(Path.Combine(SaveFolder, "data"));
		Application.dataPath = System.AppDomain.CurrentDomain.BaseDirectory;
		Frames(1);
		for (int i = 0; i < 3; i++) Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		// Three Downs reach Settings. Then the resolution entries plus three more lead to the
		// debug lines, where "Super Strong: Off" must be drawn.
		for (int i = 0; i < Screen.resolutions.Length + 3; i++) Tap(KeyCode.DownArrow);
		Assert.Contains(GUI.Drawn, d => d.text == "Super Strong: Off");
		Tap(KeyCode.Return);
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		Assert.True(MainNetwork.Debug);
		Assert.True(MainNetwork.DebugSuperStrong);
		Tap(KeyCode.Escape);

		GameObject cursor = MainNetwork._MouseCursor;
		Assert.True(cursor.activeSelf);
		PlayOffline();
		Frames(1);
		Assert.False(cursor.activeSelf);
		Assert.False(MainNetwork.GamePaused);

		Input.Press(KeyCode.LeftAlt);
		// Alt+Return switches to fullscreen at the last listed resolution.
		Tap(KeyCode.Return);
		Input.Release(KeyCode.LeftAlt);
		Assert.True(Screen.fullScreen);
		Assert.Equal(Screen.resolutions.Last().width, Screen.width);

		Tap(KeyCode.Escape);
		Assert.True(MainMenu.Open);
		Assert.True(MainNetwork.GamePaused);
		Assert.True(cursor.activeSelf);
		// Ten frames pass before the second Escape, which closes the menu; the pause ends one
		// frame later.
		Frames(10);
		Tap(KeyCode.Escape);
		Assert.False(MainMenu.Open);
		Frames(1);
		Assert.False(MainNetwork.GamePaused);

		NextLevel();
		Frames(3);
		LevelSettings room = MainNetwork.MyPlayerScript.Current_LevelSettings;
		Assert.True(room.EnemyCount > 0);
		// Delete must leave no enemies in the current room and set its wave to the number of
		// waves.
		Tap(KeyCode.Delete);
		Frames(1);
		Assert.Equal(0, room.EnemyCount);
		Assert.Equal(room.EnemyList.Count, room.EnemyWave);
	}

	[Fact]
	public void J23_AnOnlineRoomIsHiddenOnceTheRunLeavesTheHub()
	{
		Frames(1);
		PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, MainNetwork.GameVersion);
		Frames(1);
		PhotonNetwork.CreateRoom("Run", new RoomOptions { MaxPlayers = 4 }, TypedLobby.Default);
		Frames(1);
		// Generates the hub level; the room stays visible there and is hidden after NextLevel.
		MainNetwork.GenerateLevel(true, false);
		WaitForLevel();
		Frames(1);
		Assert.True(PhotonNetwork.room.IsVisible);
		NextLevel();
		Frames(1);
		Assert.False(PhotonNetwork.room.IsVisible);
	}

	[Fact]
	public void J39_MobileJoystickFollowsTheLeftTouchAndJumpsOnTheRight()
	{
		Frames(2);
		Assert.Null(GameObject.Find("MobileJoystick"));

		// The finally block resets the mobile flag even when an assert fails, so later tests run
		// as desktop.
		Application.isMobilePlatform = true;
		try
		{
			Scene.Load(System.IO.Path.Combine(SaveFolder, "data"));
			Frames(2);
			Assert.NotNull(GameObject.Find("MobileJoystick"));
			// A moving touch 200 px right of the joystick area on the left gives a full value of
			// 1. A new touch at the bottom right presses jump, and one frame later the move
			// direction is 1.
			Input.touches.Add(new Touch { position = new Vector2(Screen.width * 0.15f + 200, Screen.height * 0.2f), phase = TouchPhase.Moved });
			Input.touches.Add(new Touch { position = new Vector2(Screen.width - 10, 10), phase = TouchPhase.Began });
			Frames(1);
			Assert.Equal(1f, MobileJoystick.JoystickVal);
			Assert.True(MobileJoystick.Joystick_JumpDown);
			Frames(1);
			Assert.Equal(1f, MyInputManager.Input_MoveDir[0].x);
			Input.touches.Clear();
			Frames(1);
			Assert.Equal(0f, MobileJoystick.JoystickVal);
		}
		finally { Application.isMobilePlatform = false; }
	}
}
