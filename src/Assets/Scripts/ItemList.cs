/*
 * Builds and serves a static table of item definitions. Each entry is a string-keyed dictionary of
 * stats and flags, and its position in the list is the item ID. InitItemList fills the table,
 * sorts droppable IDs into per-rarity pools, attaches icon textures, builds a lowercase icon-name
 * lookup and restores unlocked items and characters from Easy Save 3 storage. Unlocks are saved as
 * icon names and mapped back to IDs through ItemNameToID, so that lookup must exist before
 * Load_UnlockedItems runs. GetStatText turns one entry into colored rich text, and SetCorruptItems
 * rolls seeded random stats into the corrupt entries from Photon room properties. All state is
 * static and shared by every caller.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A MonoBehaviour so that Start can trigger the first build; every member is static, so all
/// instances and scripts share one table.
/// </summary>
public class ItemList : MonoBehaviour {
	/// <summary>
	/// Blend factor toward black that StatCol applies to every color. GetStatText sets it on each
	/// call, so any later StatCol call uses the value last passed. At 0 colors are unchanged, and
	/// at 1 they become black.
	/// </summary>
	public static float FadeToBlack = 0;
	/// <summary>
	/// Master item table, where an item's ID is its index. Inserting an entry shifts the ID of
	/// every entry after it; saved unlocks survive that because they are stored by icon name.
	/// Values are boxed floats, ints, bools, strings and object arrays, and after InitItemList a
	/// Texture under IconTex.
	/// </summary>
	public static List<Dictionary<string, object>> Items = new List<Dictionary<string, object>>();
	/// <summary>
	/// Pools of droppable item IDs grouped by Rarity value 0, 1, 2 and 10, which the log and stat
	/// text label Common, Rare, Unique and Active. They are rebuilt by each InitItemList call.
	/// </summary>
	public static List<int> Items_0 = new List<int> { };
	public static List<int> Items_1 = new List<int> { };
	public static List<int> Items_2 = new List<int> { };
	public static List<int> Items_10 = new List<int> { };
	/// <summary>
	/// IDs of every Rarity 20 entry, labelled Synergy. This pool is filled regardless of DontDrop,
	/// Locked or unlock state.
	/// </summary>
	public static List<int> Items_20 = new List<int> { };
	/// <summary>
	/// Item IDs the player has unlocked. They are read when building the drop pools and replaced
	/// from storage during InitItemList; as a set, duplicate IDs collapse into one.
	/// </summary>
	public static HashSet<int> UnlockedItems = new HashSet<int>();
	/// <summary>
	/// Unlocked character names, replaced from storage during InitItemList; no other member of this
	/// class reads them.
	/// </summary>
	public static HashSet<string> UnlockedChars = new HashSet<string>();
	/// <summary>
	/// Maps a lowercase icon name to an item ID. It is built once, on the first InitItemList call,
	/// and left as it is on later calls; ItemNameToID reads it without a null check.
	/// </summary>
	public static Dictionary<string, int> NameToIdHash;

	// Use this for initialization
	void Start () {
		// Unity calls Start before this component's first frame update. Because InitItemList is
		// static, other code can also run the same rebuild directly.
		InitItemList();
	}

	/// <summary>
	/// Rebuilds the table from scratch and then restores saved unlocks. Order matters here. The
	/// pools are sorted before the saved unlock set is loaded, so they use UnlockedItems as it
	/// stood when the call began, and a freshly loaded set reaches the pools only on the next call.
	/// The name lookup is built before loading because Load_UnlockedItems maps names through it.
	/// </summary>
	public static void InitItemList()
	{
		// Static lists live as long as the app domain, so without clearing them a second call
		// would append a second copy of every entry and duplicate every pooled ID.
		Items.Clear(); Items_0.Clear(); Items_1.Clear(); Items_2.Clear(); Items_10.Clear(); Items_20.Clear();

		// IDs 0 to 5 all carry DontDrop, so none of them ever enters a drop pool; the loop below
		// strips the flag again. Each line appends an empty dictionary and fills it through
		// Items[Items.Count - 1], the entry just added.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "This makes you stronger!"); Items[Items.Count - 1].Add("Icon", "TutorialItem"); Items[Items.Count - 1].Add("FireRate", 1.5f); Items[Items.Count - 1].Add("Damage", 0.5f); Items[Items.Count - 1].Add("ShotSpeed", 1f); Items[Items.Count - 1].Add("DontDrop", true);
		// Same Name and MissileBarrage flag as the entry with ID 67 but a different icon, so it
		// has its own ID and its own key in the name lookup; DontDrop keeps it out of Items_10.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Barrage Incoming!"); Items[Items.Count - 1].Add("Icon", "TutorialActiveItem"); Items[Items.Count - 1].Add("MissileBarrage", true); Items[Items.Count - 1].Add("DontDrop", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Mimics Blessing"); Items[Items.Count - 1].Add("Icon", "MimicsBlessing"); Items[Items.Count - 1].Add("Damage", 0.2f); Items[Items.Count - 1].Add("FireRate", 0.1f); Items[Items.Count - 1].Add("DontDrop", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Invincibility Dash!"); Items[Items.Count - 1].Add("Icon", "TutorialDash"); Items[Items.Count - 1].Add("Dash", true); Items[Items.Count - 1].Add("DontDrop", true);
		// This entry has no Name key, so GetStatText prints only its rarity label for it.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 999); Items[Items.Count - 1].Add("Icon", "Malbyte"); Items[Items.Count - 1].Add("DontDrop", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 999); Items[Items.Count - 1].Add("Name", "by XXX!"); Items[Items.Count - 1].Add("Icon", "TwitchBits"); Items[Items.Count - 1].Add("DontDrop", true);

		// IDs 6 to 8 carry no stats of their own. SetCorruptItems later rolls Damage, FireRate,
		// ShotSpeed and chance-based extras into them from a room seed. The third one is Locked,
		// so it needs an unlock before it is pooled.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "- Corrupt Data -\nRisk = Reward"); Items[Items.Count - 1].Add("Icon", "CorruptData_1"); Items[Items.Count - 1].Add("Synergy", "CorruptData"); Items[Items.Count - 1].Add("DropChance", 0.35f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "- Corrupt Data -\nRisk = Reward"); Items[Items.Count - 1].Add("Icon", "CorruptData_2"); Items[Items.Count - 1].Add("Synergy", "CorruptData"); Items[Items.Count - 1].Add("DropChance", 0.35f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "- Corrupt Data -\nRisk = Reward"); Items[Items.Count - 1].Add("Icon", "CorruptData_3"); Items[Items.Count - 1].Add("Synergy", "CorruptData"); Items[Items.Count - 1].Add("DropChance", 0.35f); Items[Items.Count - 1].Add("Locked", true);

		// From here on, every entry without DontDrop is sorted into a pool by its Rarity, and each
		// ID equals its line's place in the list. Float values such as Damage and FireRate are
		// shown as additive stats in the stat text.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Damage Up"); Items[Items.Count - 1].Add("Icon", "DamageUp"); Items[Items.Count - 1].Add("Damage", 0.15f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Damage Up!"); Items[Items.Count - 1].Add("Icon", "DamageUpLarge"); Items[Items.Count - 1].Add("Damage", 0.3f);
		// Locked entries like this one (ID 11) enter Items_1 only when 11 is in UnlockedItems or
		// LevelMaster.Level_ID is -1.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Brute force!"); Items[Items.Count - 1].Add("Icon", "Axe"); Items[Items.Count - 1].Add("Damage", 0.35f); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "FireRate Up"); Items[Items.Count - 1].Add("Icon", "FireRateUp"); Items[Items.Count - 1].Add("FireRate", 0.15f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "ShotSpeed Up / FireRate Up"); Items[Items.Count - 1].Add("Icon", "FasterShots"); Items[Items.Count - 1].Add("ShotSpeed", 0.2f); Items[Items.Count - 1].Add("FireRate", 0.1f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "FireRate Up!"); Items[Items.Count - 1].Add("Icon", "FireRateUpLarge"); Items[Items.Count - 1].Add("FireRate", 0.5f);
		// MoveSpeed and AirControl are plain additive stats, so MoveSpeed 3 shows as MoveSpeed:
		// +3.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "MoveSpeed Up"); Items[Items.Count - 1].Add("Icon", "MoveSpeedUp"); Items[Items.Count - 1].Add("MoveSpeed", 3f); Items[Items.Count - 1].Add("AirControl", 0.25f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "You see the weakpoint!"); Items[Items.Count - 1].Add("Icon", "CritGlasses"); Items[Items.Count - 1].Add("CritChance", 20f); Items[Items.Count - 1].Add("Locked", true);
		// Keys with bool values are shown as feature names, so this entry lists - InfinitySword -
		// alongside its CritChance: +40 and FireRate: +0.25 lines.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Critical hits deal double damage!"); Items[Items.Count - 1].Add("Icon", "InfinitySword"); Items[Items.Count - 1].Add("InfinitySword", true); Items[Items.Count - 1].Add("CritChance", 40f); Items[Items.Count - 1].Add("FireRate", 0.25f); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "You'll never miss!"); Items[Items.Count - 1].Add("Icon", "HomingShots"); Items[Items.Count - 1].Add("HomingShots", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Pierce through your enemies!"); Items[Items.Count - 1].Add("Icon", "PiercingShots"); Items[Items.Count - 1].Add("PiercingShots", true); Items[Items.Count - 1].Add("Damage", 0.3f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Split after hit!"); Items[Items.Count - 1].Add("Icon", "SplitShots"); Items[Items.Count - 1].Add("SplitShots", true); Items[Items.Count - 1].Add("Damage", 0.2f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Your butt is on fire"); Items[Items.Count - 1].Add("Icon", "FireFeet"); Items[Items.Count - 1].Add("FireFeet", true);
		// Synergy tags an entry with a group name, and GetStatText shows it as, for example, Drone
		// Synergy.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Made from a Toaster"); Items[Items.Count - 1].Add("Icon", "Drone_001"); Items[Items.Count - 1].Add("Drone_001", true); Items[Items.Count - 1].Add("Synergy", "Drone");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Overclocked!"); Items[Items.Count - 1].Add("Icon", "Drone_113"); Items[Items.Count - 1].Add("Drone_113", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("Synergy", "Drone");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Equipped with Homing missiles!"); Items[Items.Count - 1].Add("Icon", "Drone_303"); Items[Items.Count - 1].Add("Drone_303", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("Synergy", "Drone");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Packs quite the punch!"); Items[Items.Count - 1].Add("Icon", "MeleeDrone"); Items[Items.Count - 1].Add("MeleeDrone", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("Synergy", "Drone");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "heat-seeking missile!"); Items[Items.Count - 1].Add("Icon", "HomingMissile"); Items[Items.Count - 1].Add("HomingMissile", true); Items[Items.Count - 1].Add("Synergy", "Missile");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Zap nearby Enemies!"); Items[Items.Count - 1].Add("Icon", "ElectricField"); Items[Items.Count - 1].Add("ElectricField", true); Items[Items.Count - 1].Add("Synergy", "Electric");
		// DropChance is a float, but it is excluded from the stat text, so it never appears as a
		// stat line. The negative FireRate and MoveSpeed show in red.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("DropChance", 0.4f); Items[Items.Count - 1].Add("Name", "Three times the fun!"); Items[Items.Count - 1].Add("Icon", "TripleShots"); Items[Items.Count - 1].Add("TripleShots", true); Items[Items.Count - 1].Add("FireRate", -0.3f); Items[Items.Count - 1].Add("MoveSpeed", -2f); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("DropChance", 0.4f); Items[Items.Count - 1].Add("Name", "I say double it!"); Items[Items.Count - 1].Add("Icon", "DoubleShots"); Items[Items.Count - 1].Add("DoubleShots", true); Items[Items.Count - 1].Add("Damage", -0.2f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "spawns drone helpers on enemy kill"); Items[Items.Count - 1].Add("Icon", "Drone_101"); Items[Items.Count - 1].Add("Drone_101", true); Items[Items.Count - 1].Add("Synergy", "Drone");
		// MaxHealth is stored as an int, not a float; GetStatText accepts both types and shows it
		// as MaxHealth: +1.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "All Stats Up!"); Items[Items.Count - 1].Add("Icon", "AllStatsUp"); Items[Items.Count - 1].Add("Damage", 0.35f); Items[Items.Count - 1].Add("FireRate", 0.35f); Items[Items.Count - 1].Add("ShotSpeed", 0.35f); Items[Items.Count - 1].Add("MaxHealth", 1);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Vampiric instincts"); Items[Items.Count - 1].Add("Icon", "KillsHeal"); Items[Items.Count - 1].Add("KillsHeal", true); Items[Items.Count - 1].Add("Synergy", "Health");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "More health pickups <3"); Items[Items.Count - 1].Add("Icon", "ExtraHearts"); Items[Items.Count - 1].Add("ExtraHearts", true); Items[Items.Count - 1].Add("Synergy", "Health"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "It probably misses its target"); Items[Items.Count - 1].Add("Icon", "RandomShots"); Items[Items.Count - 1].Add("RandomShots", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Revenge!"); Items[Items.Count - 1].Add("Icon", "ExplodeOnHit"); Items[Items.Count - 1].Add("BombOnHit", true); Items[Items.Count - 1].Add("Bombs", 1);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Blood Donation"); Items[Items.Count - 1].Add("Icon", "MoneyOnHit"); Items[Items.Count - 1].Add("MoneyOnHit", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Covered in blood"); Items[Items.Count - 1].Add("Icon", "SpinningMace"); Items[Items.Count - 1].Add("SpinningMace", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Chance to fire stronger Shots!"); Items[Items.Count - 1].Add("Icon", "BuffedShots"); Items[Items.Count - 1].Add("BuffedShots", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Up, up, and away!"); Items[Items.Count - 1].Add("Icon", "ExtraJump"); Items[Items.Count - 1].Add("ExtraJump", true); Items[Items.Count - 1].Add("DropChance", 0.1f); Items[Items.Count - 1].Add("Synergy", "Jump");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Hold jump to float in mid-air!"); Items[Items.Count - 1].Add("Icon", "HoverPack"); Items[Items.Count - 1].Add("HoverPack", true); Items[Items.Count - 1].Add("AirControl", 0.5f); Items[Items.Count - 1].Add("Synergy", "Jump");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Explodes on contact."); Items[Items.Count - 1].Add("Icon", "KamikazeBomb"); Items[Items.Count - 1].Add("KamikazeBomb", true); Items[Items.Count - 1].Add("Bombs", 1); Items[Items.Count - 1].Add("Synergy", "Explosion");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Lot's of Burst..Sh.. urghhh!!!"); Items[Items.Count - 1].Add("Icon", "BurstShots"); Items[Items.Count - 1].Add("BurstShots", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Excrete when jumping"); Items[Items.Count - 1].Add("Icon", "JumpShots"); Items[Items.Count - 1].Add("JumpShots", true); Items[Items.Count - 1].Add("Synergy", "JumpShots");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Safe from projectiles... Mostly"); Items[Items.Count - 1].Add("Icon", "ProjectileShield"); Items[Items.Count - 1].Add("ProjectileShield", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Get close for up to 2 times the damage!"); Items[Items.Count - 1].Add("Icon", "ShortRangePowerShots"); Items[Items.Count - 1].Add("ShortRangePowerShots", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Some of your projectiles explode!"); Items[Items.Count - 1].Add("Icon", "ExplodingShots"); Items[Items.Count - 1].Add("ExplodingShots", true); Items[Items.Count - 1].Add("Synergy", "Explosion");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "It's getting cold in here..."); Items[Items.Count - 1].Add("Icon", "SnowFlakes"); Items[Items.Count - 1].Add("SnowFlakes", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Little Atomic Bombs in your pocket"); Items[Items.Count - 1].Add("Icon", "SuperBombs"); Items[Items.Count - 1].Add("SuperBombs", true); Items[Items.Count - 1].Add("Bombs", 3);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Your shots have shields now!"); Items[Items.Count - 1].Add("Icon", "ShieldedShots"); Items[Items.Count - 1].Add("ShieldedShots", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Enemies Explode! Keep your distance!"); Items[Items.Count - 1].Add("Icon", "ExplodeOnKill"); Items[Items.Count - 1].Add("ExplodeOnKill", true); Items[Items.Count - 1].Add("Synergy", "Explosion"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Charge up, then gun them down!"); Items[Items.Count - 1].Add("Icon", "GatlingGun"); Items[Items.Count - 1].Add("GatlingGun", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Morphs them into wimps!"); Items[Items.Count - 1].Add("Icon", "MagicStick"); Items[Items.Count - 1].Add("MagicStick", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "You know the path"); Items[Items.Count - 1].Add("Icon", "Map"); Items[Items.Count - 1].Add("Map", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Critical shots after killing an enemy!"); Items[Items.Count - 1].Add("Icon", "DeterminedShots"); Items[Items.Count - 1].Add("DeterminedShots", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "A virus emerges from slain enemies!"); Items[Items.Count - 1].Add("Icon", "DarkMissiles"); Items[Items.Count - 1].Add("ViralInfection", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Dangerous, keep away from children!"); Items[Items.Count - 1].Add("Icon", "SuperMissile"); Items[Items.Count - 1].Add("SuperMissile", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("Synergy", "Missile");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Launch tiny missiles on enemy kill"); Items[Items.Count - 1].Add("Icon", "BabyMissiles"); Items[Items.Count - 1].Add("BabyMissiles", true); Items[Items.Count - 1].Add("Synergy", "Missile");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Always be prepared!"); Items[Items.Count - 1].Add("Icon", "MimicsCurse"); Items[Items.Count - 1].Add("MimicsCurse", true); Items[Items.Count - 1].Add("Damage", 0.1f); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Everything is 50% off!"); Items[Items.Count - 1].Add("Icon", "StoreSale"); Items[Items.Count - 1].Add("StoreSale", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Emit piercing spikes\nwhen jumping off the floor!"); Items[Items.Count - 1].Add("Icon", "EmitSpikes"); Items[Items.Count - 1].Add("EmitSpikes", true); Items[Items.Count - 1].Add("Synergy", "JumpShots");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Impale them!\nCauses bleed damage!"); Items[Items.Count - 1].Add("Icon", "StakeLauncher"); Items[Items.Count - 1].Add("StakeLauncher", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Transforms an enemy into gold!\nKill it quickly!"); Items[Items.Count - 1].Add("Icon", "GoldenAmulet"); Items[Items.Count - 1].Add("GoldenAmulet", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Bounce!"); Items[Items.Count - 1].Add("Icon", "SpikedBall"); Items[Items.Count - 1].Add("SpikedBall", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Fire in the hole!\nDon't hit yourself!"); Items[Items.Count - 1].Add("Icon", "Grenade"); Items[Items.Count - 1].Add("Grenade", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("Synergy", "Explosion");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Don't bump your head!"); Items[Items.Count - 1].Add("Icon", "JumpBoots"); Items[Items.Count - 1].Add("JumpBoots", true); Items[Items.Count - 1].Add("Synergy", "Jump");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Filled with rage!"); Items[Items.Count - 1].Add("Icon", "DamageBoost"); Items[Items.Count - 1].Add("DamageBoost", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Barrage Incoming!"); Items[Items.Count - 1].Add("Icon", "MissileBarrage"); Items[Items.Count - 1].Add("MissileBarrage", true); Items[Items.Count - 1].Add("Synergy", "Missile");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Reroll! Reroll! Reroll!"); Items[Items.Count - 1].Add("Icon", "ItemReroll"); Items[Items.Count - 1].Add("ItemReroll", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "don't get dizzy!"); Items[Items.Count - 1].Add("Icon", "SawMassacre"); Items[Items.Count - 1].Add("SawMassacre", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Lightning Fast!"); Items[Items.Count - 1].Add("Icon", "FastShots"); Items[Items.Count - 1].Add("FastShots", true); Items[Items.Count - 1].Add("FireRate", 0.1f); Items[Items.Count - 1].Add("Locked", true);
		// SynergyResult holds an object array of a Synergy group name and a count. Entries that
		// have it, and all Rarity 20 entries, are kept out of the four drop pools and gathered in
		// Items_20 instead; the key itself is hidden in the stat text.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Corruption is Strength!\nFixes your Corrupt Items!"); Items[Items.Count - 1].Add("Icon", "UltimateCorruption"); Items[Items.Count - 1].Add("UltimateCorruption", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "CorruptData", 3 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Soo Bouncy! :)"); Items[Items.Count - 1].Add("Icon", "SpikedBallBarrage"); Items[Items.Count - 1].Add("SpikedBallBarrage", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Splish Splash!"); Items[Items.Count - 1].Add("Icon", "PlopShots"); Items[Items.Count - 1].Add("PlopShots", true); Items[Items.Count - 1].Add("Locked", true);
		// Keys that contain Multiplier print as a factor, so DamageMultiplier 2 shows as Damage:
		// X2 and FireRateMultiplier 0.5 as FireRate: X0.5. The plain Damage 0.1 shows as Damage:
		// +0.1.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "High Damage!\nLow Firerate..."); Items[Items.Count - 1].Add("Icon", "BigShots"); Items[Items.Count - 1].Add("BigShots", true); Items[Items.Count - 1].Add("DamageMultiplier", 2f); Items[Items.Count - 1].Add("FireRateMultiplier", 0.5f); Items[Items.Count - 1].Add("Damage", 0.1f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Explosion Immunity for the team!"); Items[Items.Count - 1].Add("Icon", "ExplosiveLove"); Items[Items.Count - 1].Add("ExplosiveLove", true); Items[Items.Count - 1].Add("Bombs", 1); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Explosion", 3 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "jump! jump! jump!"); Items[Items.Count - 1].Add("Icon", "SpikyJumpShots"); Items[Items.Count - 1].Add("SpikyJumpShots", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "JumpShots", 2 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Your Drones deal double damage\nand have homing shots!"); Items[Items.Count - 1].Add("Icon", "DroneUpgrade"); Items[Items.Count - 1].Add("DroneUpgrade", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Drone", 3 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "It's just too much!"); Items[Items.Count - 1].Add("Icon", "MissileMadness"); Items[Items.Count - 1].Add("MissileMadness", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Missile", 3 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "FireRate up on crit!"); Items[Items.Count - 1].Add("Icon", "FireRateUpOnCrit"); Items[Items.Count - 1].Add("CritRing", true); Items[Items.Count - 1].Add("CritChance", 10f); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "The deadly goo has no effect on you!"); Items[Items.Count - 1].Add("Icon", "LavaBoots"); Items[Items.Count - 1].Add("LavaBoots", true); Items[Items.Count - 1].Add("Synergy", "Splash");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Your stomps are explosive!"); Items[Items.Count - 1].Add("Icon", "BlastingBoots"); Items[Items.Count - 1].Add("BlastingBoots", true); Items[Items.Count - 1].Add("Synergy", "Explosion");
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "random effects!"); Items[Items.Count - 1].Add("Icon", "RainbowShots"); Items[Items.Count - 1].Add("RainbowShots", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Big Health Up!"); Items[Items.Count - 1].Add("Icon", "HealthUp"); Items[Items.Count - 1].Add("MaxHealth", 2); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Health", 3 });
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Invincibility Dash!"); Items[Items.Count - 1].Add("Icon", "Dash"); Items[Items.Count - 1].Add("Dash", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Grants power!\nBut reduces your Maxhealth"); Items[Items.Count - 1].Add("Icon", "SpikedPendant"); Items[Items.Count - 1].Add("SpikedPendant", true); Items[Items.Count - 1].Add("FireRateMultiplier", 2f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Health Up!"); Items[Items.Count - 1].Add("Icon", "HealthUpB"); Items[Items.Count - 1].Add("MaxHealth", 1); Items[Items.Count - 1].Add("Synergy", "Health"); Items[Items.Count - 1].Add("DropChance", 0.4f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Jump forever!"); Items[Items.Count - 1].Add("Icon", "SuperJumpBoots"); Items[Items.Count - 1].Add("InfiniteJumps", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Jump", 3 });
		// DontUnlockExp is hidden from the stat text, like Locked and DropChance.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "im a firin mah lazor!"); Items[Items.Count - 1].Add("Icon", "LaserCannon"); Items[Items.Count - 1].Add("LaserCannon", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Your little Friend"); Items[Items.Count - 1].Add("Icon", "HeadPlant"); Items[Items.Count - 1].Add("HeadPlant", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "outbreak!"); Items[Items.Count - 1].Add("Icon", "LavaEruption"); Items[Items.Count - 1].Add("LavaEruption", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Shoot 360 degrees!"); Items[Items.Count - 1].Add("Icon", "SwirlShots"); Items[Items.Count - 1].Add("SwirlShots", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Chance to get two items\nfrom Small chests!"); Items[Items.Count - 1].Add("Icon", "GlitchChests"); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Money = Power!\n+2 Dmg at 100 Coins"); Items[Items.Count - 1].Add("Icon", "MoneyPower"); Items[Items.Count - 1].Add("MoneyPower", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "It's fun to\nblow things up!"); Items[Items.Count - 1].Add("Icon", "TNT"); Items[Items.Count - 1].Add("TNT", true); Items[Items.Count - 1].Add("Synergy", "Explosion"); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Damage boost on kill!\nStacks up to 6 times!"); Items[Items.Count - 1].Add("Icon", "Furious"); Items[Items.Count - 1].Add("Furious", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "fully heals you"); Items[Items.Count - 1].Add("Icon", "HealingHeart"); Items[Items.Count - 1].Add("MaxHealth", 1); Items[Items.Count - 1].Add("Synergy", "Health"); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Your Explosions split\ninto little Cluster Bombs!"); Items[Items.Count - 1].Add("Icon", "ClusterBombs"); Items[Items.Count - 1].Add("ClusterBombs", true); Items[Items.Count - 1].Add("Bombs", 1); Items[Items.Count - 1].Add("Synergy", "Explosion"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "More bomb pickups!"); Items[Items.Count - 1].Add("Icon", "ExtraBombs"); Items[Items.Count - 1].Add("ExtraBombs", true); Items[Items.Count - 1].Add("Bombs", 1); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Nomi's HookRope!"); Items[Items.Count - 1].Add("Icon", "HookRope"); Items[Items.Count - 1].Add("HookRope", true); 
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Sparkling Stars!"); Items[Items.Count - 1].Add("Icon", "WhimsicalStar"); Items[Items.Count - 1].Add("WhimsicalStar", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "electrical hazard"); Items[Items.Count - 1].Add("Icon", "ElectricShots"); Items[Items.Count - 1].Add("ElectricShots", true); Items[Items.Count - 1].Add("Synergy", "Electric"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Smells funny..."); Items[Items.Count - 1].Add("Icon", "PoisonShots"); Items[Items.Count - 1].Add("PoisonShots", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 0); Items[Items.Count - 1].Add("Name", "Chance to fire\nadditional shots!"); Items[Items.Count - 1].Add("Icon", "ExtraShot"); Items[Items.Count - 1].Add("ExtraShot", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Longer invincibility\nafter getting hit"); Items[Items.Count - 1].Add("Icon", "SafetyBubble"); Items[Items.Count - 1].Add("SafetyBubble", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Opens any Chest!"); Items[Items.Count - 1].Add("Icon", "MasterKey"); Items[Items.Count - 1].Add("MasterKey", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "A move that involves\nflopping and Splashing around"); Items[Items.Count - 1].Add("Icon", "SplashStomps"); Items[Items.Count - 1].Add("SplashStomps", true); Items[Items.Count - 1].Add("Synergy", "Splash");
		// This Rarity 20 entry (ID 107) is Locked, yet it still lands in Items_20, because that
		// pool ignores Locked.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Explosive flopping and Splashing!"); Items[Items.Count - 1].Add("Icon", "ExplosiveSplashes"); Items[Items.Count - 1].Add("ExplosiveSplashes", true); Items[Items.Count - 1].Add("Synergy", "Explosion"); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Splash", 2 }); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Brief damage up\nwhen picking up coins!"); Items[Items.Count - 1].Add("Icon", "ToughCoins"); Items[Items.Count - 1].Add("ToughCoins", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "The power of music... BWAHHH!"); Items[Items.Count - 1].Add("Icon", "Cacophony"); Items[Items.Count - 1].Add("Cacophony", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Low Health => Higher Firerate!"); Items[Items.Count - 1].Add("Icon", "Masochism"); Items[Items.Count - 1].Add("Masochism", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Glitch Laser!"); Items[Items.Count - 1].Add("Icon", "GlitchLaser"); Items[Items.Count - 1].Add("GlitchLaser", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Blocks Projectiles\nwhen stomping!"); Items[Items.Count - 1].Add("Icon", "SafetyDuck"); Items[Items.Count - 1].Add("SafetyDuck", true); Items[Items.Count - 1].Add("Locked", true);
		// An entry can mix numeric stats, flags, Locked, DontUnlockExp and DropChance. Only
		// Rarity, Name, the Multithreading flag and the two numeric stats reach the stat text.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Attack all enemies in range!"); Items[Items.Count - 1].Add("Icon", "Multithreading"); Items[Items.Count - 1].Add("Multithreading", true); Items[Items.Count - 1].Add("FireRate", 0.5f); Items[Items.Count - 1].Add("ShotSpeed", 1f); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true); Items[Items.Count - 1].Add("DropChance", 0.5f);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Chance to have unlimited bombs!"); Items[Items.Count - 1].Add("Icon", "CrazyBombs"); Items[Items.Count - 1].Add("CrazyBombs", true); Items[Items.Count - 1].Add("Bombs", 1); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Your Stats keep changing"); Items[Items.Count - 1].Add("Icon", "RandomUpgrade"); Items[Items.Count - 1].Add("RandomUpgrade", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Fire missiles when\nstomping on enemies!"); Items[Items.Count - 1].Add("Icon", "MissileBoots"); Items[Items.Count - 1].Add("MissileBoots", true); Items[Items.Count - 1].Add("Synergy", "Missile"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Chance to not take damage"); Items[Items.Count - 1].Add("Icon", "HealthShield"); Items[Items.Count - 1].Add("HealthShield", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Stand still to\ndeal 35% increased damage!"); Items[Items.Count - 1].Add("Icon", "HeavyHammer"); Items[Items.Count - 1].Add("HeavyHammer", true); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 10); Items[Items.Count - 1].Add("Name", "Kills all non-boss enemies!"); Items[Items.Count - 1].Add("Icon", "Death"); Items[Items.Count - 1].Add("Death", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Jump to drop Bombs!"); Items[Items.Count - 1].Add("Icon", "ExplosivePooper"); Items[Items.Count - 1].Add("ExplosivePooper", true); Items[Items.Count - 1].Add("Synergy", "Explosion"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Try a somersault!"); Items[Items.Count - 1].Add("Icon", "SomersaultShots"); Items[Items.Count - 1].Add("SomersaultShots", true); Items[Items.Count - 1].Add("Synergy", "JumpShots"); Items[Items.Count - 1].Add("Locked", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Freezes non-boss enemies\nfor 6 seconds on spawn"); Items[Items.Count - 1].Add("Icon", "IceCube"); Items[Items.Count - 1].Add("IceCube", true); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true); 
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 2); Items[Items.Count - 1].Add("Name", "Your shots are filled\nwith demonic strength"); Items[Items.Count - 1].Add("Icon", "DemonicScepter"); Items[Items.Count - 1].Add("DemonicScepter", true); Items[Items.Count - 1].Add("HomingShots", true); Items[Items.Count - 1].Add("Damage", 0.25f); Items[Items.Count - 1].Add("FireRateMultiplier", 2f); Items[Items.Count - 1].Add("ShotSpeed", -0.4f); Items[Items.Count - 1].Add("DropChance", 0.25f); Items[Items.Count - 1].Add("Locked", true); Items[Items.Count - 1].Add("DontUnlockExp", true);
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 1); Items[Items.Count - 1].Add("Name", "Chance to shoot electricity!"); Items[Items.Count - 1].Add("Icon", "ElectricGun"); Items[Items.Count - 1].Add("ElectricGun", true); Items[Items.Count - 1].Add("Synergy", "Electric"); Items[Items.Count - 1].Add("Locked", true);
		// Last entry, ID 125; the table holds 126 entries in all.
		Items.Add(new Dictionary<string, object>()); Items[Items.Count - 1].Add("Rarity", 20); Items[Items.Count - 1].Add("Name", "Powerful electric blasts!"); Items[Items.Count - 1].Add("Icon", "PlasmaGun"); Items[Items.Count - 1].Add("PlasmaGun", true); Items[Items.Count - 1].Add("SynergyResult", new object[] { "Electric", 3 });


		// i tracks the index of the current entry, which is its item ID, for both the pools and
		// the texture step.
		int i = 0;
		foreach (Dictionary<string, object> Item in Items)
		{
			// An entry must have a Rarity and lack DontDrop to reach any drop pool.
			if (Item.ContainsKey("Rarity") && !Item.ContainsKey("DontDrop"))
			{
				// Synergy results and Rarity 20 entries are skipped here and handled by the
				// separate Items_20 check below.
				if ((!Item.ContainsKey("SynergyResult")) && ((int)Item["Rarity"] != 20))
				{
					// Unlocked entries always pass. Locked ones pass only if their ID is in
					// UnlockedItems, or for every entry when LevelMaster.Level_ID is -1.
					if((LevelMaster.Level_ID == -1) || !Item.ContainsKey("Locked") || UnlockedItems.Contains(i))
					{
						// Only the four listed rarities are pooled here. Any other value, such as
						// 999, matches none of the checks and lands in no pool.
						if ((int)Item["Rarity"] == 0) { Items_0.Add(i); }
						if ((int)Item["Rarity"] == 1) { Items_1.Add(i); }
						if ((int)Item["Rarity"] == 2) { Items_2.Add(i); }
						if ((int)Item["Rarity"] == 10) { Items_10.Add(i); }
					}
				}
			}
			// Runs for every entry, outside the drop checks, so Items_20 gets all Rarity 20 IDs.
			// It reads Rarity without a key check, so every entry needs an int Rarity.
			if ((int)Item["Rarity"] == 20) { Items_20.Add(i); }
			// Once pooling is done, DontDrop has served its purpose. Removing it keeps it from
			// showing as a - DontDrop - feature line in GetStatText, which does not exclude that
			// key.
			if (Item.ContainsKey("DontDrop")) { Item.Remove("DontDrop"); }
			// Loads the texture at ItemIcons/ plus the Icon name inside a Resources folder.
			// Resources.Load returns null when no asset exists at that path, and the check below
			// logs that case by item name.
			Texture img = (Texture)Resources.Load("ItemIcons/" + (string)Item["Icon"]);
			// The texture is kept on the entry under IconTex, which also keeps it referenced
			// through the UnloadUnusedAssets call at the end of this method.
			if (img != null) { Item.Add("IconTex", img); }
			else { print("Item Tex NOT found: " + (string)Item["Name"]); }
			i++;
		}
		// Logs the pool sizes. The total adds up pooled IDs only, so DontDrop, Rarity 999 and
		// still-locked entries are left out of it.
		print("Common Item Count: " + Items_0.Count);
		print("Rare Item Count: " + Items_1.Count);
		print("Unique Item Count: " + Items_2.Count);
		print("Active Item Count: " + Items_10.Count);
		print("Synergy Item Count: " + Items_20.Count);
		print("All Item Count: " + (Items_0.Count + Items_1.Count + Items_2.Count + Items_10.Count + Items_20.Count).ToString());

		// Built only on the first call. Later calls keep the existing map, which stays correct as
		// long as the table is rebuilt in the same order.
		if (NameToIdHash == null)
		{
			NameToIdHash = new Dictionary<string, int>();
			int _Id = 0;
			foreach (Dictionary<string, object> Item in Items)
			{
				// Keys are lowercased so that lookups ignore case. Dictionary.Add throws on a
				// repeated key, so icon names must be unique without regard to case.
				NameToIdHash.Add(((string)Item["Icon"]).ToLower(), _Id);
				_Id++;
			}
		}

		// When no saved key exists, UnlockedItems keeps whatever it already holds; otherwise its
		// contents are replaced, not merged.
		if (ES3.KeyExists("UnlockedItems_V2", MainNetwork._ES3Settings))
		{
			UnlockedItems.Clear();
			// Stored icon names come back as IDs. A name that matches no icon comes back as -1 and
			// is added to the set as it is.
			List<int> _UnlockedItems = Load_UnlockedItems(); // load from Easy Save 3
			foreach (int i2 in _UnlockedItems)
			{
				UnlockedItems.Add(i2);
			}
		}

		// Characters are stored directly as a list of strings, with no name-to-ID mapping, and
		// replace the current set when the key exists.
		if (ES3.KeyExists("UnlockedChars_V2", MainNetwork._ES3Settings))
		{
			UnlockedChars.Clear();
			foreach (string i2 in ES3.Load<List<string>>("UnlockedChars_V2", MainNetwork._ES3Settings))
			{
				UnlockedChars.Add(i2);
			}
		}


		// UnloadUnusedAssets releases loaded assets that nothing references anymore, and
		// GC.Collect then forces a full garbage collection. Textures kept under IconTex stay
		// referenced and survive both.
		Resources.UnloadUnusedAssets(); System.GC.Collect();
	}



	/// <summary>
	/// Builds a multi-line rich-text description of one item. Size scales every font size, and
	/// _FadeToBlack is stored in FadeToBlack so that StatCol darkens every color. Entries are
	/// visited in the dictionary's enumeration order, and each visited key adds one part. ItemID
	/// must be a valid index into Items.
	/// </summary>
	public static string GetStatText(int ItemID, float Size, float _FadeToBlack) {
		FadeToBlack = _FadeToBlack; string r = string.Empty;
		foreach (KeyValuePair<string, object> Stat in Items[ItemID])
		{
			// Keys for icons, drop and unlock control, and synergy results are not shown.
			if (Stat.Key != "Icon" && Stat.Key != "IconTex" && Stat.Key != "DropChance" && Stat.Key != "Locked" && Stat.Key != "DontUnlockExp" && Stat.Key != "SynergyResult") // If not any of these excluded Stats
			{
				string t = string.Empty;
				// Rarity maps to a colored label. With Size 1, Rarity 1 gives a green Rare Item at
				// size 29, and Rarity 20 gives a purple Synergy Item at size 32.
				if (Stat.Key == "Rarity") {
					if ((int)Stat.Value == 0) { t += "<color=" + StatCol("#8E8E8EFF") + "><size=" + (25 * Size).ToString() + ">Common Item</size></color>"; }
					if ((int)Stat.Value == 1) { t += "<color=" + StatCol("#00FF0CFF") + "><size=" + (29 * Size).ToString() + ">Rare Item</size></color>"; }
					if ((int)Stat.Value == 2) { t += "<color=" + StatCol("#FF0000FF") + "><size=" + (32 * Size).ToString() + ">Unique Item</size></color>"; }
					if ((int)Stat.Value == 10) { t += "<color=" + StatCol("#FF8400FF") + "><size=" + (32 * Size).ToString() + ">Active Item</size></color>"; }
					if ((int)Stat.Value == 20) { t += "<color=" + StatCol("#D100FFFF") + "><size=" + (32 * Size).ToString() + ">Synergy Item</size></color>"; }
					// Rarity 999 entries pick their label by checking the icon name. An icon that
					// matches neither check adds an empty part.
					if ((int)Stat.Value == 999) {
						if (Items[ItemID]["Icon"].ToString().Contains("Malbyte")) { t += "<color=" + StatCol("#794FFFFF") + "><size=" + (25 * Size).ToString() + ">Malbyte</size></color>"; }
						if (Items[ItemID]["Icon"].ToString().Contains("TwitchBits")) { t += "<color=" + StatCol("#794FFFFF") + "><size=" + (25 * Size).ToString() + ">10 Bits</size></color>"; }
					}
				}
				// The item's Name, in light grey at size 30 times Size; any newline inside it
				// carries through into the output.
				if (Stat.Key == "Name") { t += "<color=" + StatCol("#ACACACFF") + "><size=" + (30 * Size).ToString() + ">" + (string)Stat.Value + "</size></color>"; }
				// Rarity is also an int, so it is excluded here; otherwise it would print as a
				// numeric stat as well as a label.
				if (Stat.Key != "Rarity")
				{
					// Ints and floats count as numeric stats and are detected by their runtime
					// type name. Strings, bools and arrays fall through to the checks below.
					if (Stat.Value.GetType().ToString() == "System.Single" || Stat.Value.GetType().ToString() == "System.Int32") // If it's just a normal Stat
					{
						if (!Stat.Key.Contains("Multiplier"))
						{
							// Non-negative values get a plus, so Damage 0.15 gives Damage: +0.15
							// and MaxHealth 1 gives MaxHealth: +1. Negative values keep their own
							// minus and are drawn in red after a grey key, so FireRate -0.3 shows
							// as FireRate: followed by a red -0.3. A zero shows as +0.
							if (Stat.Value.GetType().ToString() == "System.Single" && (float)Stat.Value >= 0 || Stat.Value.GetType().ToString() == "System.Int32" && (int)Stat.Value >= 0) { t += "<color=" + StatCol("#8E8E8EFF") + "><size=" + (25 * Size).ToString() + ">" + Stat.Key + ": +" + Stat.Value + "</size></color>"; }
							else { t += "<color=" + StatCol("#8E8E8EFF") + "><size=" + (25 * Size).ToString() + ">" + Stat.Key + ": </size></color><color=" + StatCol("#981515FF") + "><size=" + (25 * Size).ToString() + ">" + Stat.Value + "</size></color>"; }
						}
						else { t += "<color=" + StatCol("#8E8E8EFF") + "><size=" + (25 * Size).ToString() + ">" + Stat.Key.Replace("Multiplier", "") + ": X" + Stat.Value + "</size></color>"; }
					}
				}
				// Bools show only the key between dashes, in yellow; the value itself is not
				// printed.
				if (Stat.Value.GetType().ToString() == "System.Boolean") { t += "<color=" + StatCol("#E1BF00FF") + "><size=" + (27 * Size).ToString() + ">- " + Stat.Key + " -</size></color>"; }
				// Synergy shows its value followed by the word Synergy, as in Missile Synergy.
				if (Stat.Key == "Synergy") { t += "<color=" + StatCol("#D100FFFF") + "><size=" + (25 * Size).ToString() + ">" + Stat.Value + " " + Stat.Key + "</size></color>"; }
				// A newline is added only once r has content, so the first part starts the string
				// directly and each later part begins on its own line.
				if (r != string.Empty) { r += "\n"; } r += t;
			}

		}
		return r;
	}

	/// <summary>
	/// Returns an HTML color string for rich-text tags, darkened toward black by FadeToBlack.
	/// Color.Lerp clamps the factor to 0..1, and ToHtmlStringRGB drops alpha. For example,
	/// #8E8E8EFF with FadeToBlack 0.5 halves each channel's 142/255, which rounds to 71, giving
	/// #474747.
	/// </summary>
	public static string StatCol(string _text) {
		Color tempColor;
		ColorUtility.TryParseHtmlString(_text, out tempColor);
		tempColor = Color.Lerp(tempColor, Color.black, FadeToBlack);
		return "#" + ColorUtility.ToHtmlStringRGB(tempColor);
	}

	/// <summary>
	/// Looks up an item ID by icon name, ignoring case. The cached map answers first. If the map
	/// lacks the name, a linear scan compares lowercased icons and returns the first match's index,
	/// or -1 when nothing matches. NameToIdHash must already exist, and InitItemList builds it
	/// before any saved names are resolved.
	/// </summary>
	public static int ItemNameToID(string _name) {
		if(NameToIdHash.ContainsKey(_name.ToLower()))
		{
			return NameToIdHash[_name.ToLower()];
		}

		int i = -1;
		int i2 = 0;
		foreach (Dictionary<string, object> Item in Items)
		{
			// Break keeps the first match if two entries share an icon.
			if (((string)Item["Icon"]).ToLower() == _name.ToLower()) { i = i2;	break;	}
			i2++;
		}	
		return i;
	}

	/// <summary>
	/// Reads stored icon names from the UnlockedItems_V2 key and maps each one to its current ID.
	/// Storing names rather than indexes keeps saves valid when entries move, and a name no longer
	/// present becomes -1. InitItemList checks that the key exists before calling this.
	/// </summary>
	public static List<int> Load_UnlockedItems() {
		List<string> StoredItems = ES3.Load<List<string>>("UnlockedItems_V2", MainNetwork._ES3Settings);
		List<int> targetItems = new List<int> { };
		foreach (string i in StoredItems)
		{
			targetItems.Add(ItemNameToID(i));
		}
		return targetItems;
	}

	/// <summary>
	/// Inverse of Load_UnlockedItems. Each ID becomes its entry's Icon name, and the whole list
	/// overwrites the UnlockedItems_V2 key. Every ID must be a valid index into Items, and order
	/// and duplicates are written as given.
	/// </summary>
	public static void Save_UnlockedItems(List<int> _UnlockedItems) {
		List<string> targetItems = new List<string> { };
		foreach (int i in _UnlockedItems)
		{
			targetItems.Add((string)Items[i]["Icon"]);
		}
		ES3.Save("UnlockedItems_V2", targetItems, MainNetwork._ES3Settings);
	}

	/// <summary>
	/// Fills the corrupt entries with stats rolled from a seed stored in the Photon room's custom
	/// properties under each entry's icon name. Seeding UnityEngine.Random with the same number
	/// gives the same sequence of draws, so the same seed yields the same stats. The order of the
	/// Random calls below is part of that result: moving one changes every roll after it. Later
	/// UnityEngine.Random calls elsewhere also continue from this seeded state.
	/// </summary>
	public static void SetCorruptItems() {
		foreach (Dictionary<string, object> Item in Items)
		{
			// Only entries whose icon contains CorruptData and that have a seed in the room are
			// rolled. A missing Damage key marks an entry not yet rolled: every roll adds Damage,
			// so a second call skips rolled entries instead of repeating their Adds. The seed must
			// be stored as a boxed int for the cast below.
			if (((string)Item["Icon"]).Contains("CorruptData") && PhotonNetwork.room.CustomProperties.ContainsKey((string)Item["Icon"]) && !Item.ContainsKey("Damage"))
			{
				UnityEngine.Random.InitState((int)PhotonNetwork.room.CustomProperties[(string)Item["Icon"]]);
				// Replacing Name drops the second flavor line that InitItemList set.
				Item["Name"] = "- Corrupt Data -";

				// Seven independent 1% rolls, each adding one feature flag. The corrupt entries
				// start without these keys, so none of these Adds can collide.
				if(UnityEngine.Random.value <= 0.01f) { Item.Add("ExtraJump", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("FireFeet", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("Drone_001", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("Drone_113", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("ElectricField", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("ExtraHearts", true); }
				if (UnityEngine.Random.value <= 0.01f) { Item.Add("Grenade", true); }

				// Range(-0.2, 0.2) times 10, rounded, then divided by 10, leaves one of -0.2,
				// -0.1, 0, 0.1 or 0.2. A zero becomes -0.1, so the stat is never neutral. For
				// example, a draw of 0.04 becomes 0.4, rounds to 0 and ends as -0.1, while 0.16
				// becomes 1.6, rounds to 2 and ends as 0.2.
				float _newDamage = Mathf.Round(UnityEngine.Random.Range(-0.2f, 0.2f) * 10f) / 10f;
				if (_newDamage == 0f)
				{
					_newDamage = -0.1f;
				}
				Item.Add("Damage", _newDamage);
				// A 2% roll replaces the rolled Damage with 0.3, which is above anything the range
				// can give.
				if (UnityEngine.Random.value <= 0.02f) { Item.Remove("Damage"); Item.Add("Damage", 0.3f); }

				// FireRate follows the same rounding, the same zero-to-minus-0.1 rule and the same
				// 2% override as Damage.
				float _newFireRate = Mathf.Round(UnityEngine.Random.Range(-0.2f, 0.2f) * 10f) / 10f;
				if (_newFireRate == 0f)
				{
					_newFireRate = -0.1f;
				}
				Item.Add("FireRate", _newFireRate);
				if (UnityEngine.Random.value <= 0.02f) { Item.Remove("FireRate"); Item.Add("FireRate", 0.3f); }

				// ShotSpeed repeats the same scheme. Its draws come after FireRate's, so for the
				// same seed they generally differ from it.
				float _newShotSpeed = Mathf.Round(UnityEngine.Random.Range(-0.2f, 0.2f) * 10f) / 10f;
				if (_newShotSpeed == 0f)
				{
					_newShotSpeed = -0.1f;
				}
				Item.Add("ShotSpeed", _newShotSpeed);
				if (UnityEngine.Random.value <= 0.02f) { Item.Remove("ShotSpeed"); Item.Add("ShotSpeed", 0.3f); }


				// Three 10% rolls add extra stats: CritChance as a whole number from 10 to 20,
				// MoveSpeed as a whole number from 2 to 4, and AirControl from 0.1 to 0.5 to one
				// decimal. For AirControl, a draw of 0.27 gives 2.7, rounds to 3 and ends as 0.3.
				if (UnityEngine.Random.value <= 0.1f) { Item.Add("CritChance", Mathf.Round(UnityEngine.Random.Range(10f, 20f))); }
				if (UnityEngine.Random.value <= 0.1f) { Item.Add("MoveSpeed", Mathf.Round(UnityEngine.Random.Range(2f, 4f))); }
				if (UnityEngine.Random.value <= 0.1f) { Item.Add("AirControl", Mathf.Round(UnityEngine.Random.Range(0.1f, 0.5f) * 10f) / 10f);	}
				
				// When UltimateCorruption is present as a room property key, the three core stats
				// are made non-negative. A rolled Damage of -0.1 becomes 0.1, and 0.3 stays 0.3;
				// the optional extras are left unchanged.
				if (PhotonNetwork.room.CustomProperties.ContainsKey("UltimateCorruption"))
				{
					if(Item.ContainsKey("Damage")) { Item["Damage"] = Mathf.Abs((float)Item["Damage"]); }
					if(Item.ContainsKey("FireRate")) { Item["FireRate"] = Mathf.Abs((float)Item["FireRate"]); }
					if(Item.ContainsKey("ShotSpeed")) { Item["ShotSpeed"] = Mathf.Abs((float)Item["ShotSpeed"]); }
				}
			}
		}
	}
}
