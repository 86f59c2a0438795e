using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ItemTests : GameTest
{
	static int Id(string icon) { return ItemList.ItemNameToID(icon); }

	[Fact]
	public void J24_ItemListSortsByRarityAndLeavesOutLockedItemsInALevel()
	{
		// One frame lets the item lists be built.
		Frames(1);
		Assert.Contains(Id("DamageUp"), ItemList.Items_0);
		Assert.Contains(Id("PiercingShots"), ItemList.Items_2);
		Assert.Contains(Id("PlasmaGun"), ItemList.Items_20);
		Assert.DoesNotContain(Id("TutorialItem"), ItemList.Items_0);
		Assert.Contains(Id("Axe"), ItemList.Items_1);
		Assert.NotNull(ItemList.Items[Id("Axe")]["IconTex"]);
		Assert.Contains("Chap", ItemList.UnlockedChars);

		ItemList.Save_UnlockedItems(new List<int> { Id("CritGlasses") });
		ItemList.InitItemList();
		// Outside the hub (Level_ID 5) the pools leave out items that are not unlocked, such as
		// Axe, and keep CritGlasses.
		LevelMaster.Level_ID = 5;
		ItemList.InitItemList();
		Assert.DoesNotContain(Id("Axe"), ItemList.Items_1);
		Assert.Contains(Id("CritGlasses"), ItemList.Items_0);
		Assert.Equal(new[] { Id("CritGlasses") }, ItemList.UnlockedItems.ToArray());
	}

	[Fact]
	public void J25_StatTextShowsRarityNameStatsAbilitiesAndSynergy()
	{
		Frames(1);
		string text = ItemList.GetStatText(Id("DoubleShots"), 1, 0);
		Assert.Contains("Unique Item", text);
		Assert.Contains("I say double it!", text);
		// The rich-text markup is matched verbatim, so any change to tags, colour or size breaks
		// this.
		Assert.Contains("Damage: </size></color><color=#981515><size=25>-0.2", text);
		Assert.Contains("- DoubleShots -", text);
		Assert.DoesNotContain("DropChance", text);
		string drone = ItemList.GetStatText(Id("Drone_001"), 2, 0);
		Assert.Contains("Drone Synergy", drone);
		Assert.Contains("<size=50>", drone);
		Assert.Contains("Damage: X2", ItemList.GetStatText(Id("BigShots"), 1, 0));
		ItemList.GetStatText(Id("DamageUp"), 1, 1);
		Assert.Equal("#000000", ItemList.StatCol("#8E8E8EFF"));
	}

	[Fact]
	public void J26_ItemNamesToIdsInAnyCaseAndMinusOneForNoItem()
	{
		Frames(1);
		Assert.Equal(Id("damageup"), Id("DamageUp"));
		// Unknown names map to -1.
		Assert.Equal(-1, Id("NoSuchItem"));
	}

	[Fact]
	public void J27_CorruptItemsTakeTheirStatsFromTheRoomsSeed()
	{
		PlayOffline();
		// This room property seeds CorruptData_1's stats. CorruptData_2 has no seed and so gets no
		// Damage.
		SetProperty("CorruptData_1", 1234);
		ItemList.SetCorruptItems();
		Dictionary<string, object> item = ItemList.Items[Id("CorruptData_1")];
		float damage = (float)item["Damage"];
		Assert.Equal("- Corrupt Data -", item["Name"]);
		Assert.NotEqual(0f, damage);
		Assert.False(ItemList.Items[Id("CorruptData_2")].ContainsKey("Damage"));

		ItemList.InitItemList();
		SetProperty("UltimateCorruption", true);
		ItemList.SetCorruptItems();
		// UltimateCorruption keeps the same seeded damage but makes it non-negative.
		Assert.Equal(Mathf.Abs(damage), (float)ItemList.Items[Id("CorruptData_1")]["Damage"]);
	}

	[Fact]
	public void J29_RandomItemsByRarityAndSeed()
	{
		PlayOffline();
		int rarity = 1;
		Assert.Contains(MyFunctions.MyFunctions.GetRandomItem(ref rarity), ItemList.Items_1);

		// With the rarity 2 pool empty, the draw falls back to rarity 1 and reports that through
		// the ref.
		ItemList.Items_2.Clear();
		rarity = 2;
		Assert.Contains(MyFunctions.MyFunctions.GetRandomItem(ref rarity), ItemList.Items_1);
		Assert.Equal(1, rarity);

		// Every active item but the first is marked spawned, so only that one can be drawn. Once
		// it is spawned too, the draw falls to Items_1.
		foreach (int id in ItemList.Items_10.Skip(1)) SetProperty("ItemSpawned" + id, true);
		int only = ItemList.Items_10[0];
		rarity = 1;
		Assert.Equal(only, MyFunctions.MyFunctions.GetRandomItem_Active(ref rarity));
		SetProperty("ItemSpawned" + only, true);
		Assert.Contains(MyFunctions.MyFunctions.GetRandomItem_Active(ref rarity), ItemList.Items_1);

		MainNetwork.Seed = "abc";
		MyFunctions.MyFunctions.Seed = 7;
		rarity = 0;
		int first = MyFunctions.MyFunctions.GetRandomItem(ref rarity);
		// Resetting the seed before each draw must repeat the item.
		MyFunctions.MyFunctions.Seed = 7;
		Assert.Equal(first, MyFunctions.MyFunctions.GetRandomItem(ref rarity));
	}
}
