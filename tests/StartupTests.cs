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
		Assert.Equal(new System.DateTime(1111, 1, 1), MainNetwork.SuddenRoomDisconnect);
	}
}
