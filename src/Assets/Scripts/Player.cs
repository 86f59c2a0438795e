/*
 * Sets up a networked player from its instantiation data and lists it in
 * MainNetwork.PlayersComponents. On its owning client it writes starting stats to room properties
 * keyed by its view ID. Update tracks which room the player stands in by z, publishes room
 * changes, reads isDead from the Health property, and runs the crit-ring timer and the squeeze.
 * Room property changes recompute stats, and OnDestroy undoes what Awake registered.
 */
using System.Collections.Generic;
using MyFunctions;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class Player : MonoBehaviour
{
	public PlayerStats _PlayerStats;
	public PhotonView _PhotonView;
	public int LocalPlayer = 0;
	public bool isDead = false;
	public LevelSettings Current_LevelSettings;
	public Vector3 LastStablePos;
	public bool HasTakenDamage = false;
	public string ActiveItemCooldownType = "Rooms";
	public int ActiveItemCooldown = 0;
	public int ActiveItemCooldownMax = 0;
	public float CritRing_Timer = 0;
	public float CritRing_FireRateScale = 0;
	public int FuriousStacks = 0;
	public int ToughCoinsStacks = 0;
	public string RandomUpgradeWhat = string.Empty;
	public Color _Color;
	public float _HSV_Value;
	public AudioSource Audio_Chat;
	public GameObject GhostPlayer;
	public Animation _Animation;
	float Squeeze = 0;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		_PlayerStats = GetComponent<PlayerStats>();

		// instantiation data: colour, name, local player index
		_HSV_Value = (float)_PhotonView.instantiationData[0];
		// Uses full saturation and value. The data must come as float, string, int, in the order
		// LoadLevel sends it.
		_Color = Color.HSVToRGB(_HSV_Value, 1, 1);
		gameObject.name = (string)_PhotonView.instantiationData[1];
		LocalPlayer = (int)_PhotonView.instantiationData[2];

		// The array is replaced by a new one, not changed in place.
		List<PlayerComponents> AllPlayers = new List<PlayerComponents>(MainNetwork.PlayersComponents);
		AllPlayers.Add(new PlayerComponents() { _Transform = transform, _PhotonView = _PhotonView, _Player = this });
		MainNetwork.PlayersComponents = AllPlayers.ToArray();

		// Only local index 0 becomes the client's main player; extra local players on the same
		// client do not.
		if (_PhotonView.isMine && LocalPlayer == 0)
		{
			MainNetwork.MyPlayer = transform;
			MainNetwork.MyPlayerScript = this;
			MainNetwork.MyPlayerPhotonView = _PhotonView;
		}
		if (_PhotonView.owner != null && _PhotonView.owner.IsMasterClient && LocalPlayer == 0)
		{
			MainNetwork.MasterClientPlayer = transform;
			MainNetwork.MasterClientPlayerScript = this;
		}
		transform.parent = MainNetwork._Players;
		LastStablePos = transform.position;

		// Each owner starts at 3 of 3 health, no coins, one bomb and base stats.
		if (_PhotonView.isMine)
		{
			Hashtable hash = new Hashtable();
			hash.Add(_PhotonView.viewID + "Health", 3);
			hash.Add(_PhotonView.viewID + "HealthMax", 3);
			hash.Add(_PhotonView.viewID + "Coins", 0);
			hash.Add(_PhotonView.viewID + "Bombs", 1);
			hash.Add(_PhotonView.viewID + "Damage", 1f);
			hash.Add(_PhotonView.viewID + "FireRate", 1f);
			hash.Add(_PhotonView.viewID + "ShotSpeed", 1f);
			hash.Add(_PhotonView.viewID + "CritChance", 5f);
			hash.Add(_PhotonView.viewID + "MoveSpeed", 20f);
			hash.Add(_PhotonView.viewID + "AirControl", 1f);
			PhotonNetwork.room.SetCustomProperties(hash);
		}
	}

	void Update()
	{
		// Rooms sit at z multiples of 100: z 148 rounds to key 100 and z 151 to key 200.
		LevelSettings Found_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Mathf.RoundToInt(transform.position.z / 100) * 100];
		if (Found_LevelSettings != Current_LevelSettings)
		{
			Current_LevelSettings = Found_LevelSettings;
			if (Current_LevelSettings != null && _PhotonView.isMine)
			{
				Hashtable hash = new Hashtable();
				hash.Add(_PhotonView.viewID + "CurrentLevel", Current_LevelSettings.Level_Pos);
				PhotonNetwork.room.SetCustomProperties(hash);
				MainNetwork._PhotonView.RPC("SetVisitedLevels", PhotonTargets.All, Current_LevelSettings.Level_Pos);
				// Only the main player switches which level objects are active.
				if (MainNetwork.MyPlayerScript == this)
				{
					MainNetwork.SetLevelObjectsActive();
				}
			}
		}

		// The player is alive unless the Health property exists and is 0 or less.
		isDead = PhotonNetwork.room != null && PhotonNetwork.room.CustomProperties.ContainsKey(_PhotonView.viewID + "Health") && (int)PhotonNetwork.room.CustomProperties[_PhotonView.viewID + "Health"] <= 0;
		if (!isDead)
		{
			// LastStablePos stops at the last place the player was alive.
			LastStablePos = transform.position;
		}

		if (CritRing_Timer > 0)
		{
			CritRing_Timer -= Time.deltaTime;
			if (CritRing_Timer <= 0)
			{
				CritRing_FireRateScale = 0;
				_PlayerStats.SetStats(false);
			}
		}

		// Squeeze falls 8 a second: DoSqueeze(1) gives a scale of 1.1 by 0.9, back to 1 in 0.125
		// s.
		Squeeze = Mathf.MoveTowards(Squeeze, 0, Time.deltaTime * 8);
		_Animation.transform.localScale = new Vector3(1 + Squeeze * 0.1f, 1 - Squeeze * 0.1f, 1);
	}

	void OnPhotonCustomRoomPropertiesChanged(Hashtable propertiesThatChanged)
	{
		// Any room property change, not only this player's, recomputes stats.
		_PlayerStats.SetStats(false);
	}

	void OnDestroy()
	{
		List<PlayerComponents> AllPlayers = new List<PlayerComponents>();
		foreach (PlayerComponents _PlayerComponents in MainNetwork.PlayersComponents)
		{
			if (_PlayerComponents._Player != this)
			{
				AllPlayers.Add(_PlayerComponents);
			}
		}
		MainNetwork.PlayersComponents = AllPlayers.ToArray();
		if (MainNetwork.MyPlayerScript == this)
		{
			MainNetwork.MyPlayer = null;
			MainNetwork.MyPlayerScript = null;
			MainNetwork.MyPlayerPhotonView = null;
		}
		if (MainNetwork.MasterClientPlayerScript == this)
		{
			MainNetwork.MasterClientPlayer = null;
			MainNetwork.MasterClientPlayerScript = null;
		}
	}

	[PunRPC]
	void DoTeleportTo(Vector3 _Pos)
	{
		transform.position = _Pos;
		// Also resets LastStablePos, so the teleport target becomes the last alive position.
		LastStablePos = _Pos;
	}

	[PunRPC]
	void DoSqueeze(float _Amount)
	{
		Squeeze = _Amount;
	}
}
