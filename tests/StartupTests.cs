/*
 * Checks startup and settings: the save file and its defaults written on the first frame, stored
 * prefs read when a scene loads, volume round-tripping through the audio mixer, game-over
 * counters, and how joining, leaving and quitting a room are recorded in PlayerPrefs.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

public class StartupTests : GameTest
{
	[Fact]
	public void J1_StartReadsSettingsAndWritesTheSaveFileDefaults()
	{
		Frames(1);
		Assert.Equal(36f, Cam.minOrthographicSize);
		Assert.True(File.Exists(Path.Combine(SaveFolder, "SaveData.glitch")));
		Assert.Equal(new List<string> { "Chap" }, ES3.Load<List<string>>("UnlockedChars_V2", MainNetwork._ES3Settings));
		Assert.NotEqual(string.Empty, PlayerPrefs.GetString("UserID"));
		// With no stored disconnect, startup leaves the default value in place.
		Assert.Equal(new System.DateTime(1111, 1, 1), MainNetwork.SuddenRoomDisconnect);
	}
}

public class SettingsTests : GameTest
{
	[Fact]
	public void J1_AnEarlierSuddenDisconnectIsReadAtStart()
	{
		// Prefs are written and saved before Scene.Load so the fresh start reads them: the stored
		// disconnect string is parsed, and the zoom becomes the camera's minimum size.
		PlayerPrefs.SetString("SuddenRoomDisconnect", "2026,12,10,13,5,9");
		PlayerPrefs.SetFloat("CameraZoom5", 40);
		PlayerPrefs.Save();
		Scene.Load(Path.Combine(SaveFolder, "data"));
		Frames(1);
		Assert.Equal(new System.DateTime(2026, 12, 10, 13, 5, 9), MainNetwork.SuddenRoomDisconnect);
		Assert.Equal(40f, Cam.minOrthographicSize);
	}

	[Fact]
	public void J19_VolumeSetIsTheVolumeRead()
	{
		Frames(1);
		Assert.Equal(0.5f, MainNetwork.GetVolume("Master"));
		MainNetwork.SetVolume("Music", 0.25f);
		float mixer;
		MainNetwork._AudioMixer.GetFloat("Music", out mixer);
		// The mixer holds -40 for a volume of 0.25, and GetVolume maps that back to 0.25.
		Assert.Equal(-40f, mixer);
		Assert.Equal(0.25f, MainNetwork.GetVolume("Music"));
	}

	[Fact]
	public void J20_GameOverStatsAddUpAndReset()
	{
		MainNetwork.GameOverStats("EnemiesDefeated", 2);
		MainNetwork.GameOverStats("EnemiesDefeated", 3);
		Assert.Equal(5, PlayerPrefs.GetInt("EnemiesDefeated"));
		MainNetwork.ResetGameOverStats();
		Assert.Equal(0, PlayerPrefs.GetInt("EnemiesDefeated"));
		// Reset zeroes the counters and stamps DeathTime with the same string as StartTime.
		Assert.Equal(PlayerPrefs.GetString("StartTime"), PlayerPrefs.GetString("DeathTime"));
	}

	[Fact]
	public void J21_JoiningLeavingAndASuddenDisconnectAreRecorded()
	{
		PhotonNetwork.offlineMode = true;
		Frames(2);
		Assert.Equal("Off", PlayerPrefs.GetString("ConnectedRoom"));
		Assert.Equal(1, (int)PhotonNetwork.room.CustomProperties[PhotonNetwork.player.ID + "LocalPlayerCount"]);

		// With the default player count, quitting stores no sudden disconnect; with 2 it stores a
		// timestamp that begins with the current year.
		Engine.Quit();
		Assert.Equal(string.Empty, PlayerPrefs.GetString("SuddenRoomDisconnect"));
		MainNetwork.SuddenRoomDisconnect_PlayerCount = 2;
		Engine.Quit();
		Assert.StartsWith(System.DateTime.Now.Year + ",", PlayerPrefs.GetString("SuddenRoomDisconnect"));

		// Leaving the room or disconnecting clears ConnectedRoom, which reads "Off" while in an
		// offline room.
		PhotonNetwork.LeaveRoom();
		Assert.Equal(string.Empty, PlayerPrefs.GetString("ConnectedRoom"));

		PhotonNetwork.offlineMode = true;
		Frames(2);
		Assert.Equal("Off", PlayerPrefs.GetString("ConnectedRoom"));
		PhotonNetwork.Disconnect();
		Assert.Equal(string.Empty, PlayerPrefs.GetString("ConnectedRoom"));
	}
}
