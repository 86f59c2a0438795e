using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest
{
	/// <summary>
	/// Rooms are the children of the level transform, in order.
	/// </summary>
	static List<string> RoomNames() { return LevelMaster._Transform.Cast<Transform>().Select(t => t.name).ToList(); }

	[Fact]
	public void J2_PlayOfflineLoadsTheHubWithMyPlayerAndLocalCoopPlayers()
	{
		PlayOffline();
		// Offline play uses a room named "Off", with the hub at index 0.
		Assert.Equal("Off", PhotonNetwork.room.Name);
		Assert.Equal(0, LevelMaster.LevelIndex);
		Assert.Equal("Hub", LevelMaster._LevelSettings.Event);
		Assert.Single(MainNetwork.PlayersComponents);
		Assert.Same(MainNetwork.MyPlayer, MainNetwork.PlayersComponents[0]._Transform);
		// Health lives in a room property keyed by view ID plus "Health" and starts at 3.
		Assert.Equal(3, (int)Property(MainNetwork.MyPlayerPhotonView.viewID + "Health"));

		MainNetwork.LocalPlayersEnabled[1] = true;
		Frames(2);
		Assert.Equal(2, MainNetwork.PlayersComponents.Length);
		Assert.Equal("P2", MainNetwork.PlayersComponents[1]._Transform.name);
		// The second local player's hue is offset by 0.25 from my colour and must keep that offset
		// after a new level.
		Assert.Equal(MainNetwork.PlayerColor + 0.25f, MainNetwork.PlayersComponents[1]._Player._HSV_Value, 4);
		MainNetwork.LocalPlayersEnabled[1] = false;
		Frames(2);
		Assert.Single(MainNetwork.PlayersComponents);
		MainNetwork.LocalPlayersEnabled[1] = true;
		NextLevel();
		Assert.Equal(MainNetwork.PlayerColor + 0.25f, MainNetwork.PlayersComponents.Single(p => p._Player.LocalPlayer == 1)._Player._HSV_Value, 4);
	}

	[Fact]
	public void J3_GenerateLevelPicksARandomOrTypedSeedTheNextIndexOrTheReset()
	{
		Frames(2);
		// "glitcx" followed by a backspace and "h " types "glitch ", one frame at a time.
		Input.inputString = "glitcx";
		Frames(1);
		Input.inputString = "\bh ";
		Frames(1);
		Assert.Equal("glitch ", MainNetwork.Seed);
		Assert.Contains(GUI.Drawn, d => d.text == "glitch ");
		Tap(KeyCode.DownArrow);
		Tap(KeyCode.Return);
		WaitForLevel();
		// The level property is the hash of the seed without its trailing space.
		Assert.Equal("glitch".GetHashCode(), (int)Property("Level"));
		Assert.Equal("glitch".GetHashCode(), MyFunctions.MyFunctions.Seed);

		// An empty seed picks a random level and moves the index on by one.
		MainNetwork.Seed = string.Empty;
		NextLevel();
		Assert.Equal(1, (int)Property("LevelIndex"));
		Assert.NotEqual("glitch".GetHashCode(), (int)Property("Level"));
		NextLevel();
		Assert.Equal(2, (int)Property("LevelIndex"));

		// The reset drops the level at once and records 2 levels advanced. After loading, both the
		// index and the record go back to 0.
		MainNetwork.GenerateLevel(false, true);
		Assert.Equal(-1, LevelMaster.Level_ID);
		Assert.Equal(2, PlayerPrefs.GetInt("LevelsAdvanced"));
		WaitForLevel();
		Assert.Equal(0, (int)Property("LevelIndex"));
		Assert.Equal(0, PlayerPrefs.GetInt("LevelsAdvanced"));
	}

	[Fact]
	public void J4_TheSameSeedBuildsTheSameRoomsAndLeavingTheRoomRemovesThem()
	{
		PlayOffline();
		MainNetwork.Seed = "same";
		NextLevel();
		List<string> first = RoomNames();
		Assert.Equal(1, LevelMaster.LevelIndex);
		// The seed "same" gives four rooms, a boss room at Zpos 300 and a first start point at (3,
		// 3, 0).
		Assert.Equal(4, first.Count);
		Assert.Equal("Boss", LevelMaster._LevelSettings_Hash.Values.Cast<LevelSettings>().Single(s => s.Zpos == 300).Event);
		Assert.Equal(new Vector3(3, 3, 0), LevelMaster.PlayerStartPoints[0]);
		Assert.Single(MainNetwork.PlayersComponents);

		// Going back to index 0 makes the next level index 1 again, so with the same seed it
		// repeats the rooms.
		SetProperty("LevelIndex", 0);
		NextLevel();
		Assert.Equal(first, RoomNames());

		PhotonNetwork.Disconnect();
		// Within 3 frames of disconnecting, the level, its rooms and the players are gone.
		Frames(3);
		Assert.Equal(-1, LevelMaster.Level_ID);
		Assert.Equal(0, LevelMaster._Transform.childCount);
		Assert.Empty(MainNetwork.PlayersComponents);
	}

	[Fact]
	public void J5_LevelLookFollowsTheRoomsColoursAndLevelSixCycles()
	{
		PlayOffline();
		Frames(1);
		Assert.Equal(LevelMaster._LevelSettings.Blocks_Color, LevelMaster.Blocks.GetColor("_MainColor"));
		Assert.Equal(LevelMaster._LevelSettings.Lava_Blocks_Color, LevelMaster.Lava_Blocks.GetColor("_MainColor"));
		Assert.Equal(LevelMaster._LevelSettings.Cam_Color, Cam._Camera.backgroundColor);

		// Both properties go in one call so level 6 loads with its own settings.
		PhotonNetwork.room.SetCustomProperties(new ExitGames.Client.Photon.Hashtable { { "LevelIndex", 6 }, { "Level", 6 } });
		WaitForLevel();
		Assert.Equal("Final4", LevelMaster._LevelSettings.Event);
		Color before = LevelMaster.Blocks.GetColor("_MainColor");
		// At level 6 the block colour changes over 50 frames, while the sky keeps every channel
		// above 0.05.
		Frames(50);
		Assert.NotEqual(before, LevelMaster.Blocks.GetColor("_MainColor"));
		Color sky = Cam._Camera.backgroundColor;
		Assert.True(Mathf.Min(sky.r, Mathf.Min(sky.g, sky.b)) > 0.05f);
	}

	[Fact]
	public void J16_VisitedRoomsAndSecretsMakeTheMap()
	{
		PlayOffline();
		Frames(1);
		Assert.Contains(Vector2.zero, IngameGui.LevelArray_Visited_Hash);
		// Room (1, 0) is sent both as visited and as a secret and shows as "$"; room 0 shows as
		// "O".
		MainNetwork._PhotonView.RPC("Send_LevelArray_Visited", PhotonTargets.All, PhotonNetwork.player.ID, new Vector2[] { new Vector2(1, 0) }, new Vector2[] { new Vector2(1, 0) });
		Assert.Equal("O$", IngameGui.VisitedLevelsMap);
		// Taking the secret in room 0 turns its mark into "$" as well.
		MainNetwork._PhotonView.RPC("Set_SomeSecretTaken", PhotonTargets.All, 0);
		Assert.Equal("$$", IngameGui.VisitedLevelsMap);
		// Visiting room (2, 0) appends an "O".
		MainNetwork._PhotonView.RPC("SetVisitedLevels", PhotonTargets.All, new Vector2(2, 0));
		Assert.Equal("$$O", IngameGui.VisitedLevelsMap);
	}

	[Fact]
	public void J22_OnlyTheLevelObjectsOfMyRoomAreActive()
	{
		PlayOffline();
		NextLevel();
		GameObject far = LevelMaster.LocalLevelObjects.First(g => g.transform.position.z > 50);
		GameObject near = LevelMaster.LocalLevelObjects.First(g => g.transform.position.z < 50);
		// Only the objects of my room, below z 50, are active.
		Assert.All(LevelMaster.LocalLevelObjects, g => Assert.Equal(g.transform.position.z < 50, g.activeSelf));

		Object.DestroyImmediate(near);
		int count = LevelMaster.LocalLevelObjects.Count;
		MainNetwork.MyPlayer.position = new Vector3(0, 0, 100);
		// With my player at z 100, the far object is switched on and the destroyed one is dropped
		// from the list.
		MainNetwork.SetLevelObjectsActive();
		Assert.True(far.activeSelf);
		Assert.Equal(count - 1, LevelMaster.LocalLevelObjects.Count);
	}
}

public class PlayerStatsTests : GameTest
{
	[Fact]
	public void J28_StatsFromTheRoomItemsAndModifiersWithTheStatsTexts()
	{
		PlayOffline();
		Seconds(6);
		Player me = MainNetwork.MyPlayerScript;
		PlayerStats stats = me._PlayerStats;
		int id = MainNetwork.MyPlayerPhotonView.viewID;
		short damageUp = (short)ItemList.ItemNameToID("DamageUp"), bigShots = (short)ItemList.ItemNameToID("BigShots");
		me.FuriousStacks = 2;
		SetProperty(id + "ItemList", new short[] { damageUp, bigShots, (short)ItemList.ItemNameToID("TutorialActiveItem") });

		// (1 + 0.15 + 0.1 + 0.5) × 2 = 3.5, shown as "3.5 (x2)". The new-stats line shows +2.5
		// over the base of 1.
		Assert.Equal((1 + 0.15f + 0.1f + 0.5f) * 2, stats.Damage, 4);
		Assert.Equal(0.5f, stats.FireRate, 4);
		Assert.True(stats.BigShots);
		Assert.True(stats.HomingShots);
		Assert.Equal(3, stats.ItemsCount);
		Assert.Equal("TutorialActiveItem", stats.CurrentActiveItem);
		Assert.Contains("Damage: 3.5 (x2)", stats.FullPlayerStats);
		Assert.Contains("<color=#00CC00FF> +2.5</color>", stats.FullPlayerStats_New);

		SetProperty(id + "Coins", -4);
		SetProperty(id + "Health", 9);
		// Coins below 0 read as 0, and health above 3 reads as 3.
		Assert.Equal(0, stats.Coins);
		Assert.Equal(3, stats.Health);
		stats.SetStats(true);
		Assert.Contains("+ BigShots", stats.FullPlayerStats);
		Assert.Contains("Coins: 0", stats.FullPlayerStats);
		// SetStats(true) leaves the panel width at -1, and the next frame draws the new text.
		Assert.Equal(-1f, IngameGui.PlayerStats_Rect.width);
		Frames(1);
		Assert.Contains(GUI.Drawn, d => d.text == stats.FullPlayerStats_New);

		// another player's name in its own colour
		MainNetwork.LocalPlayersEnabled[1] = true;
		Frames(2);
		MyFunctions.PlayerComponents other = MainNetwork.PlayersComponents[1];
		// Owner ID 2 makes P2 count as another player, listed under its own colour.
		other._PhotonView.owner = new PhotonPlayer { ID = 2 };
		stats.SetStats(true);
		Assert.Contains("<color=#" + ColorUtility.ToHtmlStringRGB(other._Player._Color) + ">P2: </color>", stats.FullPlayerStats);
	}
}
