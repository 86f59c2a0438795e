/*
 * Rebuilds a networked player's stats and formats them as rich-text panels. SetStats resets the
 * bool abilities to false and the multipliers to 1. It then loads values stored in the Photon room
 * properties under the view ID plus the field name, and folds in each owned item from
 * ItemList.Items. Next it adds bonuses that depend on Player state, and multiplies Damage and
 * FireRate by their multipliers last. All stat access goes through reflection over public fields,
 * so a field joins the reset, room lookup and item lookup by its name and type alone. For the
 * local player it builds two texts, one plain and one showing changes against a snapshot kept in
 * OldStats.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Reflection;

public class PlayerStats : MonoBehaviour {
	/// <summary>
	/// Public fields of this class, fetched once by SetStats and reused on every later call.
	/// </summary>
	private FieldInfo[] Fields;

	public int ItemsCount = 0;

	/// <summary>
	/// Time of the last stats text build; SetStats keeps the OldStats snapshot until 5.5 seconds
	/// after it, so changes made close together show as one combined delta.
	/// </summary>
	public float ShowNewStatsTime = 0;

	public Texture ActiveItemTex;
	/// <summary>
	/// Three-times-size copy of ActiveItemTex, rebuilt only when the active item's texture name
	/// changes.
	/// </summary>
	public RenderTexture ActiveItemTex_Filtered;
	/// <summary>
	/// Set to -1 on each rebuild and to the item index when an item with Rarity 10 is owned.
	/// </summary>
	public int CurrentActiveItemID;

	public int Health;
	public int HealthMax;

	public int Coins = 0;
	public int Bombs;

	public float Damage;
	public float FireRate;
	public float ShotSpeed;
	public float CritChance;
	public float MoveSpeed;
	public float AirControl;

	/// <summary>
	/// Reset to 1 on each rebuild, multiplied by item values with a floor of 0.1, and applied to
	/// Damage or FireRate only after all additive bonuses.
	/// </summary>
	public float DamageMultiplier;
	public float FireRateMultiplier;

	
	/// <summary>
	/// Each public bool below is an ability flag: SetStats clears all of them, then sets any whose
	/// name appears in the room properties or an item entry, and counts item stacks in
	/// AbilitiesCount.
	/// </summary>
	public bool PiercingShots = false;
	public bool SplitShots = false;
	public bool HomingShots = false;
	public bool TripleShots = false;
	public bool DoubleShots = false;
	public bool RandomShots = false;
	public bool BuffedShots = false;
	public bool InfinitySword = false;
	public bool ShortRangePowerShots = false;
	public bool ExplodingShots = false;
	public bool ShieldedShots = false;
	public bool StakeLauncher = false;
	public bool FastShots = false;
	public bool PlopShots = false;
	public bool BigShots = false;
	public bool KillsHeal = false;
	public bool ExtraHearts = false;
	public bool MoneyOnHit = false;
	public bool ProjectileShield = false;
	public bool SuperBombs = false;
	public bool Map = false;
	public bool StoreSale = false;
	public bool GoldenAmulet = false;
	public bool ExplosiveLove = false;
	public bool FireFeet = false;
	public bool Drone_001 = false;
	public bool HomingMissile = false;
	public bool HomingMissile2 = false;
	public bool ElectricField = false;
	public bool BombOnHit = false;
	public bool SpinningMace = false;
	public bool ExtraJump = false;
	public bool HoverPack = false;
	public bool SnowFlakes = false;
	public bool ExplodeOnKill = false;
	public bool GatlingGun = false;
	public bool MagicStick = false;
	public bool EmitSpikes = false;
	public bool SpikedBall = false;
	public bool Grenade = false;
	public bool SpikyJumpShots = false;
	public bool Drone_101 = false;
	public bool Drone_113 = false;
	public bool Drone_303 = false;
	public bool MeleeDrone = false;
	public bool DroneUpgrade = false;
	public bool KamikazeBomb = false;
	public bool BurstShots = false;
	public bool JumpShots = false;
	public bool DeterminedShots = false;
	public bool ViralInfection = false;
	public bool SuperMissile = false;
	public bool BabyMissiles = false;
	public bool MimicsCurse = false;
	public bool MissileMadness = false;
	public bool CritRing = false;
	public bool LavaBoots = false;
	public bool BlastingBoots = false;
	public bool RainbowShots = false;
	public bool Dash = false;
	public bool SpikedPendant = false;
	public bool InfiniteJumps = false;
	public bool LaserCannon = false;
	public bool HeadPlant = false;
	public bool LavaEruption = false;
	public bool SwirlShots = false;
	public bool MoneyPower = false;
	public bool TNT = false;
	public bool Furious = false;
	public bool ClusterBombs = false;
	public bool ExtraBombs = false;
	public bool HookRope = false;
	public bool WhimsicalStar = false;
	public bool ElectricShots = false;
	public bool PoisonShots = false;
	public bool ExtraShot = false;
	public bool SafetyBubble = false;
	public bool MasterKey = false;
	public bool SplashStomps = false;
	public bool ExplosiveSplashes = false;
	public bool ToughCoins = false;
	public bool Cacophony = false;
	public bool Masochism = false;
	public bool GlitchLaser = false;
	public bool SafetyDuck = false;
	public bool Multithreading = false;
	public bool CrazyBombs = false;
	public bool RandomUpgrade = false;
	public bool MissileBoots = false;
	public bool HealthShield = false;
	public bool HeavyHammer = false;
	public bool Death = false;
	public bool ExplosivePooper = false;
	public bool SomersaultShots = false;
	public bool IceCube = false;
	public bool DemonicScepter = false;
	public bool ElectricGun = false;
	public bool PlasmaGun = false;
	/// <summary>
	/// Snapshot of field values used as the baseline for the deltas in FullPlayerStats_New; empty
	/// until the first snapshot is taken.
	/// </summary>
	private Dictionary<string, object> OldStats = new Dictionary<string, object>();

	/// <summary>
	/// Per ability name, how many owned items set it; shown as xN when above 1.
	/// </summary>
	public Dictionary<string, int> AbilitiesCount = new Dictionary<string, int>();

	/// <summary>
	/// FullPlayerStats shows current values only; FullPlayerStats_New is the same text plus green
	/// and red deltas against OldStats and marks for gained and lost abilities.
	/// </summary>
	public string FullPlayerStats = string.Empty;
	public string FullPlayerStats_New = string.Empty;
	public string CurrentActiveItem = string.Empty;


	
	/// <summary>
	/// ShowAll brightens the colors and adds the ability list and other players' health to both
	/// texts. The order inside matters: reset, room values, items, Player bonuses, then
	/// multipliers; moving the multipliers earlier would leave the later flat bonuses unscaled.
	/// </summary>
	public void SetStats(bool ShowAll){ ItemList.SetCorruptItems();
		PhotonView PV = GetComponent<PhotonView>();

		if(Fields == null){
			// With BindingFlags.Public the private Fields and OldStats are never in this list,
			// while public non-stat fields such as AbilitiesCount and the strings are.
			Fields = GetType().GetFields(BindingFlags.Public|BindingFlags.Static|BindingFlags.Instance);
		}
		
		
		// A snapshot is taken only when more than 5.5 seconds have passed since the last text
		// build: with ShowNewStatsTime 10, a call at 14 keeps the old baseline and a call at 15.6
		// takes a new one. Before Time.time passes 5.5, with ShowNewStatsTime still 0, no snapshot
		// is taken and the text section below is skipped.
		if(Time.time - 5.5f > ShowNewStatsTime || OldStats == null){
			OldStats.Clear();
			// Texture, active-item and item-count fields are left out of the snapshot.
			foreach(FieldInfo Field in Fields) if(Field.Name != "Fields" && Field.Name != "ActiveItemTex" && Field.Name != "CurrentActiveItem" && Field.Name != "CurrentActiveItemID" && Field.Name != "ActiveItemTex_Filtered" && Field.Name != "ItemsCount"){
				OldStats.Add(Field.Name, Field.GetValue(this));
			}
		}
		
		
		// Only bools and fields whose names contain Multiplier are reset here; other numbers keep
		// their value unless a room property replaces them.
		foreach(FieldInfo Field in Fields)
		if(Field.FieldType.ToString() == "System.Boolean")
		Field.SetValue(this, false);
		
		
		foreach(FieldInfo Field in Fields)
		if(Field.Name.Contains("Multiplier"))
		Field.SetValue(this, 1f);
		
		// Every bool field gets an AbilitiesCount entry set to 0, which the item loop relies on
		// when it increments without checking for the key.
		foreach(FieldInfo Field in Fields)
		if(Field.FieldType.ToString() == "System.Boolean"){
			if(!AbilitiesCount.ContainsKey(Field.Name))
				AbilitiesCount.Add(Field.Name, 0);
			
			AbilitiesCount[Field.Name] = 0;
		}
		
		
		
		
		
		
		ActiveItemTex = null;
		CurrentActiveItem = string.Empty;
		CurrentActiveItemID = -1;
		
		ItemsCount = 0;
		
		/////ROOM CUSTOM PROPERTIES
		Dictionary<string, object> FullStats = new Dictionary<string, object>();
		// Room keys are the view ID followed by the field name, so view 1001 and Damage give
		// "1001Damage"; a missing key leaves the field as it was.
		foreach(FieldInfo Field in Fields)
		if(PhotonNetwork.room.CustomProperties.ContainsKey(PV.viewID+Field.Name)){
			if(Field.FieldType.ToString() == "System.Single"){
				// Floats from the room are clamped to 0.25..999, and ShotSpeed is then overwritten
				// with 0.
				Field.SetValue(this, Mathf.Clamp((float)PhotonNetwork.room.CustomProperties[PV.viewID+Field.Name],0.25f,999));
				if(Field.Name.Contains("ShotSpeed")) Field.SetValue(this, 0f);
			}
			
			if(Field.FieldType.ToString() == "System.Int32"){
				// Negative ints from the room, such as a Coins value below zero, are stored as 0.
				int val = (int)PhotonNetwork.room.CustomProperties[PV.viewID+Field.Name];
				if(val <= 0){ val = 0; }
				Field.SetValue(this, val);
			}
			if(Field.FieldType.ToString() == "System.Boolean"){
				Field.SetValue(this, (bool)PhotonNetwork.room.CustomProperties[PV.viewID+Field.Name]);
			}
			
		
			// FullStats records every field set from the room or an item; the ability list and the
			// lost-ability check below use its keys.
			if(FullStats.ContainsKey(Field.Name))
				FullStats[Field.Name] = Field.GetValue(this);
			else
				FullStats.Add(Field.Name, Field.GetValue(this));
		}


		
		
		/////ITEMS
		if(PhotonNetwork.room.CustomProperties.ContainsKey(PV.viewID+"ItemList"))
		foreach(short item in (short[])(PhotonNetwork.room.CustomProperties[PV.viewID+"ItemList"]))
		{
			// Each item entry maps stat names to values; any field whose name is a key in that
			// entry is changed.
			foreach(FieldInfo Field in Fields)
			if(ItemList.Items[item].ContainsKey(Field.Name)){
				if(Field.FieldType.ToString() == "System.Single"){
					if(!Field.Name.Contains("Multiplier")){
						// Flat stats add up in decimal and floor at 0.25: Damage 1.0 with an item
						// giving -1.0 ends at 0.25, not 0.
						decimal item_stat = (decimal)(float)Field.GetValue(this) + (decimal)(float)ItemList.Items[item][Field.Name];
						if(item_stat <= 0.25m) item_stat = 0.25m;
						Field.SetValue(this, (float)item_stat);
					}
					else{
						// Multipliers compound and floor at 0.1: 1 × 1.5 × 0.5 gives 0.75, and 1 ×
						// 0.05 gives 0.1.
						decimal item_stat = (decimal)(float)Field.GetValue(this) * (decimal)(float)ItemList.Items[item][Field.Name];
						if(item_stat <= 0.1m) item_stat = 0.1m;
						Field.SetValue(this, (float)item_stat);
					}
					if(Field.Name.Contains("ShotSpeed")) Field.SetValue(this, 0f);
				}
				
				if(Field.FieldType.ToString() == "System.Boolean"){
					// The flag takes the item's value, and the stack count rises by one whatever
					// that value is.
					Field.SetValue(this, (bool)ItemList.Items[item][Field.Name]);
					
					AbilitiesCount[Field.Name] = AbilitiesCount[Field.Name] + 1;
				}
				
			
				if(FullStats.ContainsKey(Field.Name))
					FullStats[Field.Name] = Field.GetValue(this);
				else
					FullStats.Add(Field.Name, Field.GetValue(this));
			}
			
			
			// An item with Rarity 10 becomes the active item; if several are owned, the last in
			// the list wins.
			if((int)ItemList.Items[item]["Rarity"] == 10){
				ActiveItemTex = (Texture)ItemList.Items[item]["IconTex"];
				CurrentActiveItem = (string)ItemList.Items[item]["Icon"];
				CurrentActiveItemID = item;
			}
				
			// Items with Rarity 999 are not counted in ItemsCount.
			if((int)ItemList.Items[item]["Rarity"] != 999)
				ItemsCount++;
		}
		
		
		Player player = GetComponent<Player>();
		
		
		HomingShots = true;
		
		
		// Masochism adds up to 1.5 fire rate as health drops: Health 1 of 4 gives 1.5 × 0.75 =
		// 1.125, and full health gives 0.
		if(Masochism)
			FireRate += 1.5f * Mathf.Lerp(1f, 0f, Mathf.Clamp01((float)Health / HealthMax));

		if(CritRing)
			FireRate += player.CritRing_FireRateScale;
		
		
		// Each Furious and ToughCoins stack from Player adds 0.25 damage whether or not the
		// matching flag is set.
		Damage += player.FuriousStacks * 0.25f;
		
		Damage += player.ToughCoinsStacks * 0.25f;
		
		// MoneyPower gives 2 damage per 100 coins, capped at 100 coins and rounded to two
		// decimals: 37 coins give 0.74.
		if(MoneyPower) Damage += Mathf.Round(2f * Mathf.Clamp01(Coins/100f) * 100f) / 100f;
		
		// RandomUpgrade applies the bonus named by Player.RandomUpgradeWhat; "All Stats Up!" gives
		// all five bonuses at once.
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "Damage Up")
			Damage += 0.5f;
		
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "FireRate Up")
			FireRate += 0.5f;
		
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "MoveSpeed Up")
			MoveSpeed += 5f;
		
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "CritChance Up")
			CritChance += 30f;
		
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "ShotSpeed Up")
			ShotSpeed += 0.5f;
		
		if(RandomUpgrade)
		if(player.RandomUpgradeWhat == "All Stats Up!"){
			Damage += 0.5f;
			FireRate += 0.5f;
			MoveSpeed += 5f;
			CritChance += 30f;
			ShotSpeed += 0.5f;
		}
		
		
		
		// Multipliers act on the totals including the flat bonuses above: Damage 3 plus 0.5 with
		// multiplier 1.5 becomes 5.25.
		Damage *= DamageMultiplier;
		FireRate *= FireRateMultiplier;
		
		
		// Health is kept within 0..HealthMax after HealthMax may have changed.
		Health = Mathf.Clamp(Health, 0, HealthMax);
		
		
		
		// The debug override applies only to the local player's view and replaces the computed
		// values.
		if(PV.isMine)
		if(MainNetwork.DebugSuperStrong){
			Damage = 20;
			FireRate = 20;
			ShotSpeed = 20;
		}
		
		
		
		if(ActiveItemTex != null){
			// The scaled copy is rebuilt only when there is none or the texture name differs, so
			// repeated calls with the same active item reuse it; the previous copy is destroyed
			// first.
			if(ActiveItemTex_Filtered == null || ActiveItemTex_Filtered.name != ActiveItemTex.name){
				Destroy(ActiveItemTex_Filtered);
				ActiveItemTex_Filtered = new RenderTexture(Mathf.RoundToInt(ActiveItemTex.width * 3f), Mathf.RoundToInt(ActiveItemTex.height * 3f), 24, RenderTextureFormat.ARGB32);
				ActiveItemTex_Filtered.name = ActiveItemTex.name;
				
				Graphics.Blit(ActiveItemTex, ActiveItemTex_Filtered);
			}
		}

		// CUSTOMIZING
		if(MainNetwork.DoCustomize != null && MainNetwork.DoCustomizeWhat == "Hub_Character"){
			// During hub character customization the snapshot is retaken from the values just
			// computed, so the new-stats text shows no deltas and no gained or lost abilities.
			OldStats.Clear();
			
			foreach(FieldInfo Field in Fields) if(Field.Name != "Fields" && Field.Name != "ActiveItemTex" && Field.Name != "CurrentActiveItem" && Field.Name != "CurrentActiveItemID" && Field.Name != "ActiveItemTex_Filtered" && Field.Name != "ItemsCount"){
				OldStats.Add(Field.Name, Field.GetValue(this));
			}
		}

		// SHOWING STATS
		if(PV.isMine)
		if(OldStats.ContainsKey("Coins")){
			// Only the local player builds the texts, and only once a snapshot exists; Coins
			// serves as the marker that OldStats has been filled.
			FullPlayerStats = "<color=#"+ColorUtility.ToHtmlStringRGB(GetComponent<Player>()._Color)+"><size=30>"+gameObject.name+"</size></color>";
			FullPlayerStats_New = "<color=#"+ColorUtility.ToHtmlStringRGB(GetComponent<Player>()._Color)+"><size=30>"+gameObject.name+"</size></color>";
			FullPlayerStats += "<color=#9C9C9CB8><size=25> Stats</size></color>";
			FullPlayerStats_New += "<color=#9C9C9CB8><size=25> Stats</size></color>";
			FullPlayerStats += "\n\n\n\n";
			FullPlayerStats_New += "\n\n\n\n";
			
			// ShowAll selects brighter colors for the same layout.
			if(!ShowAll) FullPlayerStats += "<color=#808080B8><size=27>";
			else FullPlayerStats += "<color=#D0D0D0B8><size=27>";
			if(!ShowAll) FullPlayerStats_New += "<color=#808080B8><size=27>";
			else FullPlayerStats_New += "<color=#D0D0D0B8><size=27>";
			FullPlayerStats += "\n<size=33>Health: ";
			FullPlayerStats_New += "\n<size=33>Health: ";
			if(!ShowAll) FullPlayerStats += "<color=#DD0000B8>";
			else FullPlayerStats += "<color=#FF0000C9>";
			if(!ShowAll) FullPlayerStats_New += "<color=#DD0000B8>";
			else FullPlayerStats_New += "<color=#FF0000C9>";
			// Health is drawn as one ® per point, full ones first, then dark ones up to HealthMax:
			// 3 of 5 gives three bright and two dark.
			for(int i = 0; i < Health; i++){
				FullPlayerStats += "®";
				FullPlayerStats_New += "®";
			}
			for(int i = 0; i < HealthMax - Health; i++){
				FullPlayerStats += "<color=#130909ED>®</color>";
				FullPlayerStats_New += "<color=#130909ED>®</color>";
			}
			FullPlayerStats += "</color></size>";
			FullPlayerStats_New += "</color></size>";
			FullPlayerStats += "\nCoins: "+Coins.ToString();
			FullPlayerStats_New += "\nCoins: "+Coins.ToString();
			// Deltas against the snapshot appear only in the new text, green with a plus sign when
			// up and red when down; an unchanged value adds nothing.
			if(Coins - (int)OldStats["Coins"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(Coins - (int)OldStats["Coins"]).ToString()+"</color>";
			if(Coins - (int)OldStats["Coins"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(Coins - (int)OldStats["Coins"]).ToString()+"</color>";
			FullPlayerStats += "\nBombs: "+Bombs.ToString();
			FullPlayerStats_New += "\nBombs: "+Bombs.ToString();
			if(Bombs - (int)OldStats["Bombs"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(Bombs - (int)OldStats["Bombs"]).ToString()+"</color>";
			if(Bombs - (int)OldStats["Bombs"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(Bombs - (int)OldStats["Bombs"]).ToString()+"</color>";
			FullPlayerStats += "\nDamage: "+Damage.ToString();
			FullPlayerStats_New += "\nDamage: "+Damage.ToString();
			// The multiplier is shown rounded to two decimals, and only when it is not 1.
			if(DamageMultiplier != 1f){
				FullPlayerStats += " (x"+(Mathf.Round(DamageMultiplier*100f)/100f).ToString()+")";
				FullPlayerStats_New += " (x"+(Mathf.Round(DamageMultiplier*100f)/100f).ToString()+")";
			}
			if(Damage - (float)OldStats["Damage"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(Damage - (float)OldStats["Damage"]).ToString()+"</color>";
			if(Damage - (float)OldStats["Damage"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(Damage - (float)OldStats["Damage"]).ToString()+"</color>";
			FullPlayerStats += "\nFireRate: "+FireRate.ToString();
			FullPlayerStats_New += "\nFireRate: "+FireRate.ToString();
			if(FireRateMultiplier != 1f){
				FullPlayerStats += " (x"+(Mathf.Round(FireRateMultiplier*100f)/100f).ToString()+")";
				FullPlayerStats_New += " (x"+(Mathf.Round(FireRateMultiplier*100f)/100f).ToString()+")";
			}
			if(FireRate - (float)OldStats["FireRate"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(FireRate - (float)OldStats["FireRate"]).ToString()+"</color>";
			if(FireRate - (float)OldStats["FireRate"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(FireRate - (float)OldStats["FireRate"]).ToString()+"</color>";
			FullPlayerStats += "\nShotSpeed: "+ShotSpeed.ToString();
			FullPlayerStats_New += "\nShotSpeed: "+ShotSpeed.ToString();
			if(ShotSpeed - (float)OldStats["ShotSpeed"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(ShotSpeed - (float)OldStats["ShotSpeed"]).ToString()+"</color>";
			if(ShotSpeed - (float)OldStats["ShotSpeed"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(ShotSpeed - (float)OldStats["ShotSpeed"]).ToString()+"</color>";
			// The crit value shown is clamped to 0..100 percent, while its delta uses the raw
			// values.
			FullPlayerStats += "\nCritChance: "+Mathf.Clamp(CritChance,0f,100f).ToString()+"%";
			FullPlayerStats_New += "\nCritChance: "+Mathf.Clamp(CritChance,0f,100f).ToString()+"%";
			if(CritChance - (float)OldStats["CritChance"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(CritChance - (float)OldStats["CritChance"]).ToString()+"</color>";
			if(CritChance - (float)OldStats["CritChance"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(CritChance - (float)OldStats["CritChance"]).ToString()+"</color>";
			FullPlayerStats += "\nMoveSpeed: "+MoveSpeed.ToString();
			FullPlayerStats_New += "\nMoveSpeed: "+MoveSpeed.ToString();
			if(MoveSpeed - (float)OldStats["MoveSpeed"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(MoveSpeed - (float)OldStats["MoveSpeed"]).ToString()+"</color>";
			if(MoveSpeed - (float)OldStats["MoveSpeed"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(MoveSpeed - (float)OldStats["MoveSpeed"]).ToString()+"</color>";
			FullPlayerStats += "\nAirControl: "+AirControl.ToString();
			FullPlayerStats_New += "\nAirControl: "+AirControl.ToString();
			if(AirControl - (float)OldStats["AirControl"] > 0) FullPlayerStats_New += "<color=#00CC00FF> +"+(AirControl - (float)OldStats["AirControl"]).ToString()+"</color>";
			if(AirControl - (float)OldStats["AirControl"] < 0) FullPlayerStats_New += "<color=#CC0000FF> "+(AirControl - (float)OldStats["AirControl"]).ToString()+"</color>";
			FullPlayerStats += "</size></color>";
			FullPlayerStats_New += "</size></color>";


			
			if(ShowAll){
				FullPlayerStats += "<color=#D2D2D2B8><size=25>";
				FullPlayerStats_New += "<color=#D2D2D2B8><size=25>";
				// Every bool recorded in FullStats is listed in the plain text with its stack
				// count. In the new text it is plain if unchanged and green if it turned on, and
				// it is left out if it went from true to false.
				foreach(KeyValuePair<string, object> bools in FullStats){
					if(bools.Value.GetType().ToString() == "System.Boolean"){
						FullPlayerStats += "\n";
						FullPlayerStats += "+ "+bools.Key;
						if(AbilitiesCount[bools.Key] > 1) FullPlayerStats += " x"+AbilitiesCount[bools.Key];
						
						if((bool)OldStats[bools.Key] == (bool)bools.Value){
							FullPlayerStats_New += "\n";
							FullPlayerStats_New += "+ "+bools.Key;
							if(AbilitiesCount[bools.Key] > 1) FullPlayerStats_New += " x"+AbilitiesCount[bools.Key];
						}
						else if(!(bool)OldStats[bools.Key] && (bool)bools.Value){
							FullPlayerStats_New += "\n";
							FullPlayerStats_New += "<color=#00CC00FF><size=25>";
							FullPlayerStats_New += "+ "+bools.Key;
							if(AbilitiesCount[bools.Key] > 1) FullPlayerStats_New += " x"+AbilitiesCount[bools.Key];
							FullPlayerStats_New += "</size></color>";
						}
					}
				}
				FullPlayerStats += "</size></color>";
				FullPlayerStats_New += "</size></color>";

				// Like this but for lost abilities
				if(OldStats != null){
					// An ability that was true in the snapshot but was set by no room property or
					// item this time is shown in red with a minus sign.
					foreach(KeyValuePair<string, object> bools in OldStats){
						if(bools.Value.GetType().ToString() == "System.Boolean" && (bool)bools.Value && !FullStats.ContainsKey(bools.Key)){
							FullPlayerStats_New += "\n";
							FullPlayerStats_New += "<color=#CC0000FF><size=25>";
							FullPlayerStats_New += "- "+bools.Key;
							FullPlayerStats_New += "</size></color>";
						}
					}
				}

			
				FullPlayerStats += "\n\n";
				FullPlayerStats_New += "\n\n";
				
				// Each other player's name and health bar follow in the same glyph layout, read
				// from that player's own PlayerStats.
				foreach(MyFunctions.PlayerComponents PC in MainNetwork.PlayersComponents)
				if(!PC._PhotonView.isMine){
					FullPlayerStats += "\n<size=33><color=#"+ColorUtility.ToHtmlStringRGB(PC._Player._Color)+">"+PC._Transform.gameObject.name+": </color>";
					FullPlayerStats_New += "\n<size=33><color=#"+ColorUtility.ToHtmlStringRGB(PC._Player._Color)+">"+PC._Transform.gameObject.name+": </color>";
					FullPlayerStats += "<color=#FF0000C9>";
					FullPlayerStats_New += "<color=#FF0000C9>";
					for(int i = 0; i < PC._Player._PlayerStats.Health; i++){
						FullPlayerStats += "®";
						FullPlayerStats_New += "®";
					}
					for(int i = 0; i < PC._Player._PlayerStats.HealthMax - PC._Player._PlayerStats.Health; i++){
						FullPlayerStats += "<color=#130909ED>®</color>";
						FullPlayerStats_New += "<color=#130909ED>®</color>";
					}
					FullPlayerStats += "</color></size>";
					FullPlayerStats_New += "</color></size>";
				}
			}
			
			
			
			// Restarts the 5.5-second window during which the snapshot is kept.
			ShowNewStatsTime = Time.time;
			IngameGui.PlayerStats_Rect.width = -1;
		}
	}
}
