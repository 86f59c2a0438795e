/*
 * These tests drop and collect coins and items with local and networked calls and check player
 * properties and saved counters. Pile returns the first coin pile found or null, and Coins reads
 * the "<viewID>Coins" property. Each test starts a local game, places players by setting their
 * positions and lets a few frames pass for pickups to trigger, which also keeps a second local
 * player away from drops meant for the first.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class PickupTests : GameTest
{
	static MultCoins Pile() { GameObject g = GameObject.Find("MultCoins(Clone)"); return g == null ? null : g.GetComponent<MultCoins>(); }
	static int Coins(int viewID) { return (int)Property(viewID + "Coins"); }

	[Fact]
	public void J11_DroppingCoinsMakesAPileThenAddsToItAndSaysNoCoins()
	{
		PlayOffline();
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		SetProperty(me + "Coins", 2);
		// With two coins, one Down tap drops one coin into a new pile tagged with this player's
		// view id.
		Tap(KeyCode.DownArrow);
		MultCoins pile = Pile();
		Assert.Equal(1, pile.CoinCount);
		Assert.Equal(me, pile.DroppedByPlayerID);
		Assert.Equal(1, Coins(me));

		// Holding Down over a frame shows the drop animation. On release the second coin joins the
		// same pile instead of making a new one.
		Input.Press(KeyCode.DownArrow);
		Frames(1);
		Assert.NotNull(GameObject.Find("MultCoins_DropAnim(Clone)"));
		Input.Release(KeyCode.DownArrow);
		Frames(1);
		Assert.Equal(2, pile.CoinCount);
		Assert.Equal(0, Coins(me));
		// With zero coins a Down tap only shows "no coins!" and leaves the pile at 2.
		Tap(KeyCode.DownArrow);
		Assert.Equal("no coins!", GameObject.Find("ChatMsg(Clone)").GetComponent<TextMesh>().text);
		Assert.Equal(2, pile.CoinCount);

		// Enabling local player 1 adds a second player after two frames; moving it onto the pile
		// picks up all 2 coins and adds 2 to the saved CoinsCollected.
		MainNetwork.LocalPlayersEnabled[1] = true;
		Frames(2);
		MyFunctions.PlayerComponents friend = MainNetwork.PlayersComponents.Single(p => p._Player.LocalPlayer == 1);
		friend._Transform.position = pile.transform.position;
		Frames(2);
		Assert.Null(Pile());
		Assert.Equal(2, Coins(friend._PhotonView.viewID));
		Assert.Equal(2, PlayerPrefs.GetInt("CoinsCollected"));
	}

	[Fact]
	public void J13_ItemsDroppedByIdOrIconForAllOrOnePlayerArePickedUp()
	{
		MainNetwork.LocalPlayersEnabled[1] = true;
		PlayOffline();
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		MyFunctions.PlayerComponents friend = MainNetwork.PlayersComponents.Single(p => p._Player.LocalPlayer == 1);
		// The friend is moved away so that only my player touches the first drop.
		friend._Transform.position = new Vector3(-50, 0, 0);
		int axe = ItemList.ItemNameToID("Axe");

		// DropItem is sent to the master with a name and no id (0), and the dropped item must
		// carry the id found by name, with its ItemSpawned<id> flag set.
		MainNetwork._PhotonView.RPC("DropItem", PhotonTargets.MasterClient, me, 0, "Axe");
		GameObject item = GameObject.Find("ItemNew(Clone)");
		Assert.Equal(axe, item.GetComponent<ItemNew>().ItemID);
		Assert.True((bool)Property("ItemSpawned" + axe));
		MainNetwork.MyPlayer.position = item.transform.position;
		Frames(2);
		Assert.Null(GameObject.Find("ItemNew(Clone)"));
		Assert.Equal(new short[] { (short)axe }, (short[])Property(me + "ItemList"));
		// Picking up the Axe leaves Damage at 1.35, compared to 4 decimals.
		Assert.Equal(0.35f, MainNetwork.MyPlayerScript._PlayerStats.Damage - 1, 4);

		int damageUp = ItemList.ItemNameToID("DamageUp");
		MainNetwork.MyPlayer.position = new Vector3(50, 0, 0);
		// DropItemForPlayerOnly names the friend's view id, so my player standing on it must not
		// take it, while the friend does a moment later.
		MainNetwork._PhotonView.RPC("DropItemForPlayerOnly", PhotonTargets.MasterClient, friend._PhotonView.viewID, damageUp, string.Empty);
		GameObject onlyForFriend = GameObject.Find("ItemNew(Clone)");
		friend._Transform.position = new Vector3(200, 0, 0);
		MainNetwork.MyPlayer.position = onlyForFriend.transform.position;
		Frames(2);
		Assert.NotNull(GameObject.Find("ItemNew(Clone)"));
		friend._Transform.position = onlyForFriend.transform.position;
		Frames(2);
		Assert.Null(GameObject.Find("ItemNew(Clone)"));
		Assert.Equal(new short[] { (short)damageUp }, (short[])Property(friend._PhotonView.viewID + "ItemList"));
		// Both pickups count toward ItemsAquired: one by me, one by the friend.
		Assert.Equal(2, PlayerPrefs.GetInt("ItemsAquired"));
	}

	[Fact]
	public void J17_UltimateCorruptionDropsCorruptItemsAndKeepsTheirStats()
	{
		PlayOffline();
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		short corrupt = (short)ItemList.ItemNameToID("CorruptData_2"), damageUp = (short)ItemList.ItemNameToID("DamageUp");
		// Starts with one corrupt item and DamageUp in the list and sets the CorruptData_2
		// property to 99, so the end can show that picking the item up again keeps that value.
		SetProperty(me + "ItemList", new short[] { corrupt, damageUp });
		SetProperty("CorruptData_2", 99);
		MainNetwork.MyPlayer.position = new Vector3(100, 0, 0);
		// DropItem is given the id and an empty name here. The dropped item is marked for a stat
		// reset, then renamed and moved away so that later Finds of "ItemNew(Clone)" return only
		// the next drop.
		MainNetwork._PhotonView.RPC("DropItem", PhotonTargets.MasterClient, me, (int)corrupt, string.Empty);
		ItemNew lying = GameObject.Find("ItemNew(Clone)").GetComponent<ItemNew>();
		lying.name = "ItemNew";
		lying.transform.position = new Vector3(-100, 0, 0);
		Assert.True(lying.CorruptItem_ResetStats);

		short ultimate = (short)ItemList.ItemNameToID("UltimateCorruption");
		PickUp("UltimateCorruption");
		Assert.True((bool)Property("UltimateCorruption"));
		// Right after pickup the list holds 3 items. After 0.3 s the corrupt one is removed and
		// dropped, leaving DamageUp followed by UltimateCorruption.
		Assert.Equal(3, ((short[])Property(me + "ItemList")).Length);
		Seconds(0.3f);
		// The pickup also clears the reset mark on the item already lying in the level.
		Assert.False(lying.CorruptItem_ResetStats);
		Assert.Equal(new short[] { damageUp, ultimate }, (short[])Property(me + "ItemList"));
		GameObject dropped = GameObject.Find("ItemNew(Clone)");
		Assert.Equal(corrupt, dropped.GetComponent<ItemNew>().ItemID);

		lying.transform.position = MainNetwork.MyPlayer.position;
		Frames(2);
		Assert.Equal(99, (int)Property("CorruptData_2"));
	}

	[Fact]
	public void J18_DestroyDeathEffectMusicEndingUnlockEnemyPositionAndWaveParticles()
	{
		// Each RPC is sent to all on the network view of a local game, and the result is asserted
		// at once.
		PlayOffline();
		PhotonView net = MainNetwork._PhotonView;
		new GameObject("Doomed");
		net.RPC("DoDestroyObject", PhotonTargets.All, "Doomed");
		Assert.Null(GameObject.Find("Doomed"));

		GameObject enemy = Enemy(new Vector3(5, 3, 0)).gameObject;
		int enemyID = enemy.GetComponent<PhotonView>().viewID;
		net.RPC("UpdateEnemyPositionToNewPlayers", PhotonTargets.All, enemyID, new Vector3(8, 4, 0), Quaternion.Euler(0, 0, 90));
		Assert.Equal(new Vector3(8, 4, 0), enemy.transform.position);
		// The enemy's rotation is compared to 3 decimals, since the Euler angle read back may
		// differ slightly.
		Assert.Equal(90f, enemy.transform.eulerAngles.z, 3);
		net.RPC("EnemyDisableDeathEffect", PhotonTargets.All, enemyID);
		// After EnemyDisableDeathEffect the kill must not create the explosion effect.
		enemy.GetComponent<EnemyVars>().DealDamage(100);
		Frames(1);
		Assert.Null(GameObject.Find("Missile_Explosion(Clone)"));

		net.RPC("PlayMusicTrack", PhotonTargets.All, 2);
		Frames(1);
		AudioSource[] tracks = GameObject.Find("Music").GetComponent<Music>().Tracks;
		Assert.True(tracks[2].isPlaying);
		Assert.False(tracks[0].isPlaying);

		net.RPC("DoEndingScene", PhotonTargets.All);
		Assert.True(MainNetwork.IsEndingScene);

		net.RPC("DoUnlockChallenge", PhotonTargets.All, "Axe");
		Assert.Contains(ItemList.ItemNameToID("Axe"), ItemList.UnlockedItems);
		Assert.Contains("Axe", ES3.Load<System.Collections.Generic.List<string>>("UnlockedItems_V2", MainNetwork._ES3Settings));

		net.RPC("DoExtraEnemyWaveParticles", PhotonTargets.All, 0);
		GameObject particles = GameObject.Find("EnemyWaveGlitchParticles(Clone)");
		Bounds bounds = LevelMaster._LevelSettings.LevelBounds;
		// The wave particles are scaled to twice the level bounds in x and y, with z at 1.
		Assert.Equal(new Vector3(bounds.size.x * 2, bounds.size.y * 2, 1), particles.transform.localScale);
		Assert.True(particles.GetComponent<ParticleSystem>().isPlaying);
		Assert.NotNull(GameObject.Find("Audio_ExtraEnemyWave(Clone)"));
	}
}
