/*
 * Holds one enemy's state: health, freeze, golden amulet and spawn timers, and its colour. Awake
 * names the enemy after its view ID, collects its renderers and hit boxes, and reads options from
 * the instantiation data. It then counts the enemy into the LevelSettings for its z band and links
 * it into the current wave's entry. Update runs the timers and picks a colour. DealDamage lowers
 * HP and, on death, destroys the enemy over the network. OnDestroy then lowers the count and
 * spawns a red explosion.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class EnemyVars : MonoBehaviour
{
	public float HP = 10;
	public float Freeze = 0;
	public float FreezeTimer = 0;
	public bool DisableDeathEffect = false;
	public Renderer[] _Renderer;
	public int Zpos;
	public List<Transform> HitBox_List = new List<Transform>();
	public PhotonView _PhotonView;
	public bool StrongerEnemy = false;
	public bool PloppingEnemy = false;
	public float SpawnDelay = 0;
	public float GoldenAmulet_Timer = 0;
	LevelSettings _LevelSettings;
	float HitEffect = 0;
	bool IsDead = false;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		gameObject.name = gameObject.name.Replace("(Clone)", string.Empty) + "_" + _PhotonView.viewID;
		_Renderer = GetComponentsInChildren<Renderer>();
		// The z position is rounded to the nearest 100 (z 240 gives 200, z 260 gives 300), and
		// that value is the key into the level settings table.
		Zpos = Mathf.RoundToInt(transform.position.z / 100) * 100;
		_LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Zpos];

		foreach (HitBox _HitBox in GetComponentsInChildren<HitBox>())
		{
			_HitBox.Enemy = transform;
			HitBox_List.Add(_HitBox.transform);
		}

		string EnemyID = string.Empty;
		if (_PhotonView.instantiationData != null)
		{
			foreach (object Option in _PhotonView.instantiationData)
			{
				string _Option = (string)Option;
				// Options take the form "Key:value", and the text after the first colon is the
				// value, so "SpawnDelay:0.5" gives 0.5.
				if (_Option.StartsWith("EnemyID:")) EnemyID = _Option.Split(":"[0])[1];
				if (_Option.StartsWith("SpawnDelay:")) SpawnDelay = float.Parse(_Option.Split(":"[0])[1], CultureInfo.InvariantCulture);
				if (_Option.StartsWith("GoldenAmulet_Timer:")) GoldenAmulet_Timer = float.Parse(_Option.Split(":"[0])[1], CultureInfo.InvariantCulture);
				if (_Option == "StrongerEnemy") StrongerEnemy = true;
				if (_Option == "PloppingEnemy") PloppingEnemy = true;
			}
		}

		if (StrongerEnemy)
		{
			// A stronger worm has 20 HP instead of 10 and is drawn 1.3 times larger.
			HP *= 2;
			transform.localScale *= 1.3f;
		}

		if (_LevelSettings != null)
		{
			_LevelSettings.EnemyCount++;
			// The wave index is checked to be in range before it is used; the matching wave entry
			// then records this GameObject.
			if (EnemyID != string.Empty && _LevelSettings.EnemyWave >= 0 && _LevelSettings.EnemyWave < _LevelSettings.EnemyList.Count)
			{
				foreach (Hashtable EnemyHash in _LevelSettings.EnemyList[_LevelSettings.EnemyWave])
				{
					if (EnemyHash["EnemyID"].ToString() == EnemyID)
					{
						EnemyHash["GameObject"] = gameObject;
					}
				}
			}
		}

		LevelMaster.LevelObjects.Add(gameObject);
		// With a positive SpawnDelay the enemy starts hidden and its hit boxes are disabled;
		// Update reveals it once the delay runs out.
		SetSpawned(SpawnDelay <= 0);
	}

	// Hidden and not hittable while it spawns.
	void SetSpawned(bool _Spawned)
	{
		foreach (Renderer EnemyRenderer in _Renderer) EnemyRenderer.enabled = _Spawned;
		foreach (Transform _HitBox in HitBox_List) _HitBox.GetComponent<Collider>().enabled = _Spawned;
	}

	void Update()
	{
		if (MainNetwork.GamePaused) return;

		if (SpawnDelay > 0)
		{
			SpawnDelay -= Time.deltaTime;
			if (SpawnDelay <= 0) SetSpawned(true);
		}

		if (GoldenAmulet_Timer > 0)
		{
			GoldenAmulet_Timer -= Time.deltaTime;
		}

		if (Freeze > 0)
		{
			Freeze -= Time.deltaTime;
		}

		if (HitEffect > 0)
		{
			HitEffect -= Time.deltaTime;
		}

		// Colour priority: the white hit flash first, then yellow for the golden amulet, then
		// light blue while frozen, otherwise red.
		foreach (Renderer EnemyRenderer in _Renderer)
		{
			if (HitEffect > 0)
			{
				EnemyRenderer.material.color = Color.white;
			}
			else if (GoldenAmulet_Timer > 0)
			{
				EnemyRenderer.material.color = Color.yellow;
			}
			else if (Freeze > 0)
			{
				EnemyRenderer.material.color = new Color(0.6f, 0.8f, 1f);
			}
			else
			{
				EnemyRenderer.material.color = Color.red;
			}
		}
	}

	public void DealDamage(float _Damage)
	{
		// Damage is ignored after death and during the spawn delay, so a second lethal hit cannot
		// run the death steps again.
		if (IsDead || SpawnDelay > 0) return;

		HP -= _Damage;
		MainNetwork.GameOverStats("DamageDealt", Mathf.RoundToInt(_Damage));
		if (HP <= 0)
		{
			IsDead = true;
			MainNetwork.GameOverStats("EnemiesDefeated", 1);
			if (GoldenAmulet_Timer > 0)
			{
				MainNetwork._PhotonView.RPC("DropCoins", PhotonTargets.MasterClient, transform.position, 5);
			}
			if (PloppingEnemy && PhotonNetwork.isMasterClient)
			{
				// Only the master client respawns the same prefab, named without its view-ID
				// suffix ("snake_1005" gives "snake"), with a 0.5 second spawn delay.
				PhotonNetwork.InstantiateSceneObject(gameObject.name.Substring(0, gameObject.name.LastIndexOf('_')), transform.position, Quaternion.identity, 0, new object[] { "SpawnDelay:0.5" });
			}
			PhotonNetwork.Destroy(gameObject);
		}
	}

	public void DoHitEffect()
	{
		HitEffect = 0.1f;
	}

	[PunRPC]
	public void DoFreeze(float _Time)
	{
		Freeze = _Time;
		// FreezeTimer records a Time.time three seconds past the end of this freeze.
		FreezeTimer = Time.time + _Time + 3;
	}

	void OnDestroy()
	{
		if (_LevelSettings != null)
		{
			_LevelSettings.EnemyCount--;
		}
		MainNetwork.Do_SpawnLevelEnemys = true;

		if (!DisableDeathEffect)
		{
			// A red size-3 explosion plays unless DisableDeathEffect is set; Do_SpawnLevelEnemys
			// is raised either way.
			GameObject DeathEffect = Instantiate(Resources.Load("Missile_Explosion"), transform.position, Quaternion.identity) as GameObject;
			DeathEffect.GetComponent<Missile_Explosion>()._Color = Color.red;
			DeathEffect.GetComponent<Missile_Explosion>().ExploSize = 3;
		}
	}
}
