/*
 * These tests play through level rooms: waves, glitches, rewards, the boss room and revives. Rooms
 * are found in LevelMaster._LevelSettings_Hash by z position (0, 100 and 300 here), and Enemies
 * lists the live enemies of one room. KillAll waits 3.1 s, hits every enemy for 1000 and lets
 * three frames pass, and each call ends one wave. The seeds "wave2" and "wave3" fix the generated
 * levels the asserts rely on.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RoomTests : GameTest
{
	static LevelSettings Room(int zpos) { return (LevelSettings)LevelMaster._LevelSettings_Hash[zpos]; }
	static List<EnemyVars> Enemies(int zpos)
	{
		// The null check skips destroyed objects, which remain in LevelObjects as null entries.
		return LevelMaster.LevelObjects.Where(g => g != null && g.GetComponent<EnemyVars>() != null && g.GetComponent<EnemyVars>().Zpos == zpos).Select(g => g.GetComponent<EnemyVars>()).ToList();
	}
	static void KillAll(int zpos)
	{
		// The 3.1 s wait is longer than the spawn delays of 2 to 3 s checked in J6, so every enemy
		// of the wave has spawned before the damage.
		Seconds(3.1f);
		foreach (EnemyVars enemy in Enemies(zpos)) enemy.DealDamage(1000);
		Frames(3);
	}

	// A level with my player in its first room, and the first wave there; its rooms have no glitch.
	static void EnterLevel()
	{
		PlayOffline();
		MainNetwork.Seed = "wave3";
		NextLevel();
		Frames(2);
	}

	[Fact]
	public void J8_ARoomIsPlayedThroughWavesTimersClearedAndRewards()
	{
		EnterLevel();
		LevelSettings room = Room(0);
		room.RewardsList.Add(new Hashtable { { "Item", true } });
		// With a cooldown counted in rooms and a maximum of 3, one cleared room must leave the
		// cooldown at 1.
		MainNetwork.MyPlayerScript.ActiveItemCooldownType = "Rooms";
		MainNetwork.MyPlayerScript.ActiveItemCooldownMax = 3;
		SetProperty(MainNetwork.MyPlayerPhotonView.viewID + "ItemList", new short[] { (short)ItemList.ItemNameToID("TutorialActiveItem") });
		Assert.Equal(0, room.EnemyWave);
		Assert.Equal(room.EnemyList[0].Count, room.EnemyCount);
		Assert.All(room.EnemyList[0], e => Assert.NotNull(e["GameObject"] as GameObject));
		Assert.True(room.StartTimeSet);

		KillAll(0);
		Assert.Equal(1, room.EnemyWave);
		Assert.Equal(room.EnemyList[1].Count, room.EnemyCount);
		Frames(30);
		Assert.True(room.RoomTimer > 3);
		// WorldTimer is shown as "mm:ss"; 30 frames must take the room timer past 3 s, so it reads
		// 00:03 to 00:09.
		Assert.Matches("^00:0[3-9]$", MainNetwork.WorldTimer);
		Assert.False(room.RewardsSpawned);

		KillAll(0);
		Assert.Equal(2, room.EnemyWave);
		Assert.Equal(0, room.EnemyCount);
		Assert.True(room.EndTimeSet);
		Assert.True(room.RewardsSpawned);
		Assert.Equal(1, MainNetwork.RoomsCleared);
		Assert.Equal(1, ChallengesManager.States["RoomsCleared"]);
		Assert.Equal(1, MainNetwork.MyPlayerScript.ActiveItemCooldown);
		Assert.Contains(LevelMaster.LevelObjects, g => g == null);
		Assert.NotNull(new[] { "ChestSmall(Clone)", "ChestMedium(Clone)", "ChestLarge(Clone)" }.Select(GameObject.Find).FirstOrDefault(g => g != null));
		Assert.Contains(Vector2.zero, IngameGui.LevelArray_SomeSecretTaken_Hash);
		// After the clear the room timer stops; one more second leaves it unchanged. RoomClearTime
		// holds its floor, for example 4 for 4.7.
		float timer = room.RoomTimer;
		Seconds(1);
		Assert.Equal(timer, room.RoomTimer);
		Assert.Equal(Mathf.FloorToInt(timer), ChallengesManager.States["RoomClearTime"]);
		// EnemiesDefeated counts every enemy of every wave of the room.
		Assert.Equal(room.EnemyList.Sum(w => w.Count), PlayerPrefs.GetInt("EnemiesDefeated"));
	}

	[Fact]
	public void J6_WavesWithGlitchesGoldenEnemiesAndTwitchExtras()
	{
		PlayOffline();
		MainNetwork.Seed = "wave2";
		NextLevel();
		Frames(2);
		Assert.Equal(0, Room(0).EnemyWave);
		KillAll(0);

		LevelSettings next = Room(100);
		Assert.Equal("ExtraEnemyWave", next.Glitch);
		Assert.Equal(3, next.EnemyList.Count);
		// The extra wave repeats the positions of the room's second wave.
		Assert.Equal(next.EnemyList[1].Select(e => e["Pos"]), next.EnemyList[2].Select(e => e["Pos"]));
		Assert.Equal(2, Room(0).EnemyList.Count);
		next.Glitch = "StrongerEnemies";
		Twitch.IsActive = true;
		// Searches seeds 0 to 999 for the first one whose first four Random.value draws are each
		// at most 0.5, and starts the room with it. The asserts that follow need each wave 0 enemy
		// spawned twice, and at least one stronger enemy that is not a worm.
		int seed = Enumerable.Range(0, 1000).First(s => { Random.InitState(s); return Enumerable.Range(0, 4).All(i => Random.value <= 0.5f); });
		Random.InitState(seed);
		MainNetwork.MyPlayer.position = new Vector3(3, 3, 100);
		FramesInGermanCulture(3);
		List<EnemyVars> spawned = Enemies(100);
		Assert.Equal(next.EnemyList[0].Count * 2, spawned.Count);
		Assert.Equal(spawned.Count, next.EnemyCount);
		Assert.Contains(spawned, e => e.StrongerEnemy);
		Assert.DoesNotContain(spawned, e => e.StrongerEnemy && e.name.StartsWith("worm"));
		Assert.All(spawned, e => Assert.InRange(e.SpawnDelay, 2f, 3f));

		// The glitch is changed between waves, so each KillAll checks the effect of the glitch set
		// just before it.
		next.Glitch = "ExtraEnemyWave";
		KillAll(100);
		Assert.Equal(1, next.EnemyWave);
		Assert.NotNull(GameObject.Find("EnemyWaveGlitchParticles(Clone)"));

		next.Glitch = "PloppingEnemies";
		KillAll(100);
		Assert.Equal(2, next.EnemyWave);
		Assert.Equal(next.EnemyList[2].Count, next.EnemyCount);
		KillAll(100);
		Assert.Equal(3, next.EnemyWave);

		// This worm carries the golden amulet data and must drop a pile of 5 coins when killed,
		// leaving a single enemy in the room.
		GameObject golden = PhotonNetwork.InstantiateSceneObject("worm", new Vector3(10, 3, 100), Quaternion.identity, 0, new object[] { "GoldenAmulet_Timer:16", "PloppingEnemy" });
		golden.GetComponent<EnemyVars>().DealDamage(100);
		Frames(2);
		Assert.Equal(5, GameObject.Find("MultCoins(Clone)").GetComponent<MultCoins>().CoinCount);
		Assert.Single(Enemies(100));
	}

	[Fact]
	public void J7_TheBossRewardDependsOnTheClearTime()
	{
		EnterLevel();
		PickUp("GlitchChests");
		Assert.True((bool)Property("GlitchChests"));
		// Reaching the boss room at z 300 needs two cleared waves at z 0.
		SetProperty("UnlockedMaxWorld", 5);
		KillAll(0);
		KillAll(0);
		MainNetwork.MyPlayer.position = new Vector3(3, 3, 300);
		Frames(3);
		Assert.Equal("Boss", Room(300).Event);
		KillAll(300);
		KillAll(300);
		Assert.True(Room(300).RewardsSpawned);
		Transform chest = All<Transform>().Single(t => t.name == "ChestLarge(Clone)" && t.position.z == 300);
		// The boss chest is placed 17 units right of the boss portal at height 1, and a "total
		// clear time: " message is shown.
		Assert.Equal(Room(300).Portal_Boss.position.x + 17, chest.transform.position.x);
		Assert.Equal(1f, chest.transform.position.y);
		Assert.NotNull(GameObject.Find("ChatMsg(Clone)"));
		Assert.StartsWith("total clear time: ", GameObject.Find("ChatMsg(Clone)").GetComponent<TextMesh>().text);
	}

	[Fact]
	public void J9_DeadPlayersAreRevivedAtThePortalAndGameOverRestarts()
	{
		MainNetwork.LocalPlayersEnabled[1] = true;
		EnterLevel();
		MyFunctions.PlayerComponents second = MainNetwork.PlayersComponents.Single(p => p._Player.LocalPlayer == 1);
		// Health 0 marks the second player dead. Clearing the room revives it at the room portal
		// with 1 health.
		SetProperty(second._PhotonView.viewID + "Health", 0);
		Frames(1);
		Assert.True(second._Player.isDead);
		KillAll(0);
		KillAll(0);
		Assert.Equal(1, (int)Property(second._PhotonView.viewID + "Health"));
		Assert.Equal(Room(0).Portal.position, second._Transform.position);

		SetProperty(second._PhotonView.viewID + "Health", 0);
		SetProperty(MainNetwork.MyPlayerPhotonView.viewID + "Health", 0);
		Frames(1);
		Assert.True(MainNetwork.AllPlayersDead);
		// With all players dead, the game-over text appears after 2 s; Return restarts at level 0
		// with both players.
		Seconds(2.1f);
		Frames(1);
		Assert.Contains(GUI.Drawn, d => d.text != null && d.text.StartsWith("GAME OVER") && d.text.EndsWith("press confirm to restart"));
		Tap(KeyCode.Return);
		WaitForLevel();
		Assert.Equal(0, LevelMaster.LevelIndex);
		Assert.False(MainNetwork.AllPlayersDead);
		Assert.Equal(2, MainNetwork.PlayersComponents.Length);
	}
}
