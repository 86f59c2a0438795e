/*
 * Moves a fired projectile each frame, detects what it swept through, applies hit effects and then
 * tears itself down. Start reads the public fields that a spawner sets right after Instantiate,
 * such as color, direction, size and perk flags. It rolls the chance-based perks, shares one
 * material per color through the static UsedColors table and sets the first heading. Update then
 * moves the shot, bends its path by gravity or homing, and casts from the previous to the current
 * position to find hits. Damage and network RPCs are sent only when isMine is set; destruction is
 * deferred through DoDestroy to the end of Update, where effects are detached and split, plop or
 * stake follow-ups are spawned.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

public class Missile : MonoBehaviour
{
	public Vector3 DefaultSize = Vector3.one;
	public int PlayerID;
	public float ShotSpeed = 1;
	public float Damage = 5;
	public float Range = 20;
	public bool DoPlayShootSound = true;
	public bool isMine;
	public Transform _Player;
	public Player _PlayerScript;
	public LevelSettings _LevelSettings;
	public Transform Target;
	public Vector3 TargetDir;
	public Color _Color;
	public float _HSV_Value;
	public float Gravity;
	public float GravitySpeed;
	/// <summary>
	/// Keyed by color, this maps each color to the first material that Start created for it, so
	/// later missiles of the same color reuse that material. It is static, so it outlives every
	/// missile.
	/// </summary>
	public static Hashtable UsedColors = new Hashtable();
	public bool DoCrit;
	public bool PiercingShots;
	/// <summary>
	/// Holds the names of enemy GameObjects this piercing shot has already damaged; an enemy whose
	/// name is present is skipped, so enemies that share a name are hit only once.
	/// </summary>
	private HashSet<string> PiercingShots_Hash = new HashSet<string>(); 

	public bool SplitShots;
	public Transform IgnoredEnemy;
	public bool HomingShots;
	public float HomingShots_Delayed;
	public bool ShortRangePowerShots;
	/// <summary>
	/// Starts at 3 and shrinks by 5 per second in Update. It is clamped to 1..3 for scale and to
	/// 1..2 for the damage multiplier; e.g. after 0.1 s the value is 2.5, which gives 2.5× scale
	/// and 2× damage, and both bonuses are gone after 0.4 s.
	/// </summary>
	private float ShortRangePowerShots_Scale = 3f;
	public bool ShieldedShots;
	public Renderer ShieldedShots_Renderer;
	public bool IceCube;
	public bool ExplodingShots;
	public bool StakeLauncher;
	Transform StakeLauncher_Hitbox;
	public bool FastShots;
	public bool PlopShots;
	public bool PlopShotsB;
	public Transform PlopShots_IgnoredEnemy;

	public bool ElectricShots;
	private bool DoDestroy;
	private Transform _Transform;
	public Renderer Default_Renderer;
	private Transform Default_Transform;
	public Renderer PiercingShots_Renderer;
	public ParticleSystem _ParticleTrail;
	public Transform _ParticleTrail_Transform;
	public ParticleSystem _ParticleSnowFlake;
	public AudioSource Audio_Shoot;
	public bool MoneyPower;
	public float MoneyPower_Amount;
	public ParticleSystem MoneyDamage_Particles;
	private Vector3 LastPos;
	private Vector3 StartPos;
	
	private Vector3 MoveDir;
	/// <summary>
	/// Accumulated world distance moved, compared against Range to end the shot.
	/// </summary>
	private float TravelDistance;
	private RaycastHit hit;

	public bool PoisonShots;
	public bool ExplosiveSplashes;
	public bool CritRing;
	public bool SomersaultShots;
	public Transform SomersaultShots_Transform;
	public Renderer SomersaultShots_Renderer;

	void Start ()
	{
		_Transform = transform;
		LastPos = _Transform.position;
		StartPos = _Transform.position;
		// Flattens depth to 0.1 before the size feeds the visual scale, shield, trail and child
		// shots.
		DefaultSize.z = .1f;
		Default_Transform = Default_Renderer.transform;
		
		// The first missile of a color tints its own material instance and registers it; later
		// missiles of that color assign the registered material as sharedMaterial.
		if(!UsedColors.Contains(_Color))
		{
			Default_Renderer.material.color = _Color;
			UsedColors.Add(_Color, Default_Renderer.material);			
		}
		else
		{
			Default_Renderer.sharedMaterial = ((Material)UsedColors[_Color]);			
		}

		// Remote missiles get a private copy of the shared material, because Update recolors it
		// every frame by distance to the local player and OnDestroy destroys it.
		if(!isMine)
		{
			Default_Renderer.material = new Material(Default_Renderer.sharedMaterial);
		}

		// Stake shots always pierce, which also turns on the piercing renderer below.
		if(StakeLauncher)
		{
			PiercingShots = true;		
		}

		if(PiercingShots)
		{
			PiercingShots_Renderer.enabled = true;
			PiercingShots_Renderer.sharedMaterial = Default_Renderer.sharedMaterial;
		}

		// Exploding shots stay on for about one shot in four; otherwise the flag is cleared for
		// this missile only.
		if(ExplodingShots && Random.value <= .25f)
		{
		}
		else
		{
			ExplodingShots = false;		
		}

		// Fast shots move at five times base speed and never home.
		if(FastShots)
		{
			ShotSpeed = 5f;
			HomingShots = false;
		}

		// The shield appears on about half of the shots that request it.
		if(ShieldedShots && Random.value <= .5f)
		{
			ShieldedShots_Renderer.enabled = true;
			ShieldedShots_Renderer.transform.localScale = DefaultSize + Vector3.one * 2.5f;			
		}
		else
		{
			ShieldedShots = false;		
		}

		if(MoneyPower)
		{
			ParticleSystem.EmissionModule em = MoneyDamage_Particles.emission;
			// Particles emit 2 × MoneyPower_Amount per unit of distance, and their color moves
			// from the shot color toward yellow as the amount nears 1.
			em.rateOverDistance = 2 * MoneyPower_Amount;

			MoneyDamage_Particles.startColor = Color.Lerp(_Color, Color.yellow, MoneyPower_Amount);
			MoneyDamage_Particles.Play();			
		}

		// The lowered alpha carries into every later use of _Color: the distance fade, hit
		// explosions, child missiles and the stake tint.
		_Color.a = .2f;
		_ParticleTrail.startColor = _Color;


		_ParticleTrail.startSize = DefaultSize.y  * 1.3f;

		if(IceCube)
		{
			_ParticleSnowFlake.Play();
		}

		Default_Transform.localScale = DefaultSize;

		if(!isMine)
		{
			Default_Transform.localPosition = Vector3.forward * .5f;			
		}
		
		// Rotates about z to face TargetDir; e.g. TargetDir (0,1,0) gives atan2(1,0) = 90°.
		// MoveDir keeps only the normalized x–y direction.
		_Transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(TargetDir.y, TargetDir.x) * Mathf.Rad2Deg));
		MoveDir = TargetDir;
		MoveDir.z = 0;
		MoveDir = MoveDir.normalized;

		// With a target and no homing delay left, the first heading aims straight at the target
		// instead of along TargetDir, whether or not HomingShots is set.
		if(Target != null && HomingShots_Delayed <= 0)
		{
			_Transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(Target.position.y - _Transform.position.y, Target.position.x - _Transform.position.x) * Mathf.Rad2Deg));
			MoveDir = Target.position - _Transform.position;
			MoveDir.z = 0;
			MoveDir = MoveDir.normalized;
		}

		if(DoPlayShootSound)
		{
			Audio_Shoot.pitch = Random.Range(.7f, 1.3f);
			Audio_Shoot.Play();
		}

		if(SomersaultShots)
		{
			SomersaultShots_Renderer.enabled = true;
			SomersaultShots_Renderer.material.color = _Color + new Color(0,0,0,1);
			SomersaultShots_Transform.localScale = DefaultSize + Vector3.one * 2;
		}
	}
	
	void Update ()
	{
		// Returning early freezes movement, hit tests and the homing delay countdown.
		if(MainNetwork.GamePaused)
		{
			return;
		}

		// Remote shots fade toward the camera color as they near the local player: at 0 units they
		// take Cam_Color, at 25 or more units their own color, and at 12.5 units an even mix.
		if(!isMine && _LevelSettings != null)
		{
			Default_Renderer.sharedMaterial.color = Color.Lerp(_LevelSettings.Cam_Color, _Color, Mathf.Clamp01(Vector2.Distance(_Transform.position, MainNetwork.MyPlayer.position) / 25));
			_ParticleTrail.startColor = Color.Lerp(_Color * .1f, _Color, Mathf.Clamp01(Vector2.Distance(_Transform.position, MainNetwork.MyPlayer.position) / 25));
		}

		HomingShots_Delayed = HomingShots_Delayed - Time.deltaTime;
		// Speed is 22.5 units per second times ShotSpeed, so fast shots cover 112.5 units per
		// second.
		_Transform.Translate(MoveDir * 22.5f * ShotSpeed * Time.deltaTime, Space.World);
		// Non-homing shots arc: GravitySpeed changes the vertical velocity Gravity, which is added
		// to the position. Plop children start at 10 with -40, so they rise for 0.25 s and then
		// fall.
		if(!HomingShots)
		{
			Gravity = Gravity + GravitySpeed * Time.deltaTime;
			_Transform.position = _Transform.position + Vector3.up * (Gravity * Time.deltaTime);
		}
		// Homing re-aims every frame once the delay is used up; otherwise the sprite faces the
		// direction it actually moved since last frame, gravity drop included.
		if(HomingShots && HomingShots_Delayed <= 0 && Target != null)
		{
			_Transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(Target.position.y - _Transform.position.y, Target.position.x - _Transform.position.x) * Mathf.Rad2Deg));
			MoveDir = Target.position - _Transform.position;
			MoveDir.z = 0;
			MoveDir = MoveDir.normalized;
		}
		else
		{
			_Transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(_Transform.position.y - LastPos.y, _Transform.position.x - LastPos.x) * Mathf.Rad2Deg));
		}

		if(ShortRangePowerShots)
		{
			ShortRangePowerShots_Scale = ShortRangePowerShots_Scale - Time.deltaTime * 5;
			Default_Transform.localScale = DefaultSize * Mathf.Clamp(ShortRangePowerShots_Scale, 1f, 3f);
		}
		else
		{
			ShortRangePowerShots_Scale = 1f;		
		}

		// The shield probe is a radius-1 sphere cast along +z that starts 20 units toward -z and
		// runs 30 units; a hit on an enemy projectile whose parent name contains "Projectile"
		// destroys that parent and uses up the shield.
		if(ShieldedShots && Physics.SphereCast(_Transform.position - Vector3.forward * 20f, 1f, Vector3.forward, out hit, 30f, LayerMask.GetMask("EnemyProjectile"))
			 && hit.collider.transform.parent != null && hit.collider.transform.parent.gameObject.name.Contains("Projectile"))
		{
			DestroyImmediate(hit.collider.transform.parent.gameObject);
			ShieldedShots_Renderer.enabled = false;
			ShieldedShots = false;
		}

		if(SomersaultShots)
		{

				// Spin direction and the x-mirroring of the somersault visual follow the sign of
				// the original TargetDir.x, not the current heading.
				if(TargetDir.x > 0)
				{
					SomersaultShots_Transform.Rotate(0, 0, -400 * Time.deltaTime, Space.Self);
					SomersaultShots_Transform.localScale = DefaultSize + Vector3.one * 2;
				}
				else
				{
					SomersaultShots_Transform.Rotate(0, 0, 400 * Time.deltaTime, Space.Self);
					SomersaultShots_Transform.localScale = Vector3.Scale(new Vector3(-1,1,1), DefaultSize + Vector3.one * 2);
				}
		}

        // Three checks in order: a box sweep over this frame's movement against enemy hitboxes, a
        // ray along +z through the current position against several layers, and a ray over the
        // movement against the default and lava layers. The first one that succeeds fills hit. The
        // box is half the visual scale plus 0.3 on each axis.
        if (Physics.BoxCast(LastPos, (Default_Transform.localScale * .5f) + Vector3.one *.3f, _Transform.position - LastPos, out hit, _Transform.rotation, Vector3.Distance(LastPos, _Transform.position), LayerMask.GetMask("EnemyHitBox")) 
			|| Physics.Raycast(_Transform.position - new Vector3(0, 0, 10), Vector3.forward, out hit, 11f, LayerMask.GetMask("Default", "EnemyHitBox", "Lava", "PlayerShotsBlock"))
			|| Physics.Raycast(LastPos, _Transform.position - LastPos, out hit, Vector3.Distance(LastPos, _Transform.position), LayerMask.GetMask("Default", "Lava")))
		{
			// Snaps to the impact before any effect spawns, so explosions and children start
			// there.
			_Transform.position = hit.point;
			// A layer-31 hit spawns a block effect and removes the missile at once, skipping
			// damage and the DoDestroy cleanup.
			if(hit.transform.gameObject.layer == 31)
			{
				Destroy((GameObject)Instantiate(Resources.Load("ShotsBlockEff"), _Transform.position, Quaternion.identity), 2);
				DestroyImmediate(gameObject);	
				return;
			}
			// Layer-12 colliders must carry a HitBox whose Enemy has EnemyVars.
			if(hit.transform.gameObject.layer == 12)
			{
				Transform Enemy = hit.collider.transform.GetComponent<HitBox>().Enemy;
				EnemyVars _EnemyVars = Enemy.GetComponent<EnemyVars>();
				// An enemy is skipped if this piercing shot already hit an enemy with that name,
				// or if it is the enemy that the parent shot of this split or plop child hit.
				bool DontIgnoreEnemy = true;
				if(PiercingShots && PiercingShots_Hash.Contains(Enemy.gameObject.name))
				{
					DontIgnoreEnemy = false;				
				}
				if(IgnoredEnemy != null && IgnoredEnemy == Enemy)
				{
					DontIgnoreEnemy = false;					
				}

				if(DontIgnoreEnemy)
				{
					if(PlopShots)
					{
						PlopShots_IgnoredEnemy = Enemy;
					}
					// Piercing plop shots spawn their plop child on the first new enemy and then
					// clear the flag, so the plop does not fire again at DoDestroy.
					if(PiercingShots)
					{
						PiercingShots_Hash.Add(Enemy.gameObject.name);
						if(PlopShots)
						{
							DoPlopShots();
							PlopShots = false;
						}
					}
					// Homing ends after the first hit, and the shot keeps its last heading.
					if(HomingShots)
					{
						Target = null;					
					}
					// A crit with the ring perk resets the player's ring timer to 8 and, while the
					// fire-rate scale is below 1, adds 0.2 and recomputes stats; e.g. 0.8 becomes
					// 1.0, and no further steps follow.
					if(DoCrit && CritRing)
					{
						_PlayerScript.CritRing_Timer = 8f;
						if(_PlayerScript.CritRing_FireRateScale < 1f)
						{
							_PlayerScript.CritRing_FireRateScale = _PlayerScript.CritRing_FireRateScale + .2f;
							_PlayerScript._PlayerStats.SetStats(false);
						}
					}

					// Only the owning client deals damage and sends the perk RPCs; every client
					// runs the hit visuals below.
					if(isMine)
					{
						_EnemyVars.DealDamage(Damage * Mathf.Clamp(ShortRangePowerShots_Scale, 1f, 2f));

						if(IceCube)
						{
							// There is a 10% freeze chance, and it applies only when the enemy is
							// unfrozen and its FreezeTimer time has passed.
							if(Random.value <= .1f && _EnemyVars.Freeze <= 0 && Time.time >= _EnemyVars.FreezeTimer)
							{
								_EnemyVars._PhotonView.RPC ("DoFreeze", PhotonTargets.All, 2f);
							}
						}

						if(ExplodingShots)
						{
							// Explosion settings travel as "Key:value" strings. The hue is shifted
							// by 0.145 and wrapped into 0..1, so 0.9 becomes 0.045. It is
							// formatted with the invariant culture so the decimal point is the
							// same on every client.
							List<string> ExploProp = new List<string>();
							ExploProp.Add("Size:5");
							ExploProp.Add("Dmg:4");
							ExploProp.Add("Color:" + Mathf.Repeat(_HSV_Value + .145f, 1f).ToString(CultureInfo.InvariantCulture));
							ExploProp.Add("AudioPitch:1.1");
							MainNetwork._PhotonView.RPC ("DoExplodeNew", PhotonTargets.All, PlayerID, _Transform.position, ExploProp.ToArray());								
						}

						// On 75% of hits, electricity jumps to another enemy within 10 units. It
						// makes up to 15 random picks and rejects the hit enemy and any hitbox
						// closer than 4 units; if every pick fails, nothing is sent.
						if(ElectricShots && Random.value <= .75f)
						{
							Collider[] Enemies = Physics.OverlapSphere(_Transform.position, 10f, LayerMask.GetMask("EnemyHitBox"));
							if(Enemies.Length > 1)
							{
								int Enemy_ID = -1;
								for(int i = 0; Enemy_ID == -1 && i < 15; i++)
								{
									Enemy_ID = Random.Range(0, Enemies.Length);
									if(Enemies[Enemy_ID].GetComponent<HitBox>().Enemy == Enemy || Vector2.Distance(_Transform.position, Enemies[Enemy_ID].transform.position) < 4)
									{
										Enemy_ID = -1;
									}										
								}
								
								if(Enemy_ID >= 0)
								{
									MainNetwork._PhotonView.RPC("DoElectricShots", PhotonTargets.All, hit.collider.transform.position, _HSV_Value, PlayerID, Enemies[Enemy_ID].GetComponent<HitBox>().Enemy.GetComponent<PhotonView>().viewID);				
								}																		
							}
						}

						// 25% chance; the poison direction is up rotated by a random angle.
						if(PoisonShots && Random.value < .25f)
						{
	        				MainNetwork._PhotonView.RPC("DoPoisonShots", PhotonTargets.All, _Transform.position, Quaternion.Euler(0, 0, 360 * Random.value) * Vector3.up, PlayerID);							           
						}
					}
					_EnemyVars.DoHitEffect();
					// The impact effect faces the movement direction and is tinted 60% toward
					// white.
					GameObject ExploS = (GameObject)Instantiate(Resources.Load("Missile_Explosion"), _Transform.position, _Transform.rotation);
					ExploS.transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(_Transform.position.y - LastPos.y, _Transform.position.x - LastPos.x) * Mathf.Rad2Deg));
					ExploS.GetComponent<Missile_Explosion>()._Color = Color.Lerp(_Color, Color.white, .6f);
					if(DoCrit)
					{
						// The crit color is the opposite hue (shifted by 0.5), lightened 40%
						// toward white.
						ExploS.GetComponent<Missile_Explosion>()._ColorCrit = Color.Lerp(Color.HSVToRGB(Mathf.Repeat(_HSV_Value + .5f, 1), 1f, 1f), Color.white, .4f);
						ExploS.GetComponent<Missile_Explosion>().DoCrit = true;
						GameObject AudioObj1 = (GameObject)Instantiate(Resources.Load("Audio/Audio_EnemyCritHit"), _Transform.position, Quaternion.identity);
						Destroy(AudioObj1, 3);
						AudioObj1.GetComponent<AudioSource>().pitch = Random.Range(.9f, 1.1f);
						AudioObj1.GetComponent<AudioSource>().Play();						
					}
					GameObject AudioObj = (GameObject)Instantiate(Resources.Load("Audio/Audio_EnemyHit"), _Transform.position, Quaternion.identity);
					Destroy(AudioObj, 3);
					AudioObj.GetComponent<AudioSource>().pitch = Random.Range(1f, 1.9f);
					AudioObj.GetComponent<AudioSource>().Play();

					// Splits into two half-damage children aimed atan(0.6/1) ≈ 31° to either side
					// of the current heading, both ignoring the enemy just hit.
					if(SplitShots)
					{
						Vector3 RandomSplitShotRotation = new Vector3(1f, .6f, 0);

						Missile MissileS = ((GameObject)Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity)).GetComponent<Missile>();
						MissileS.isMine = isMine;
						MissileS._Color = Color.Lerp(_Color, Color.white, .4f);
						MissileS.TargetDir = _Transform.TransformDirection(new Vector3(RandomSplitShotRotation.x, RandomSplitShotRotation.y, 0));
						MissileS.DefaultSize = DefaultSize * .9f;
						MissileS.ShotSpeed = 1f;
						MissileS.Damage = Damage * .5f;
						MissileS.IgnoredEnemy = Enemy;
						MissileS.Range = 22;
						
						Missile MissileS2 = ((GameObject)Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity)).GetComponent<Missile>();
						MissileS2.isMine = isMine;
						MissileS2._Color = Color.Lerp(_Color, Color.white, .4f);
						MissileS2.TargetDir = _Transform.TransformDirection(new Vector3(RandomSplitShotRotation.x, -RandomSplitShotRotation.y, 0));
						MissileS2.DefaultSize = DefaultSize * .9f;
						MissileS2.ShotSpeed = 1f;
						MissileS2.Damage = Damage * .5f;
						MissileS2.IgnoredEnemy = Enemy;
						MissileS2.Range = 22;

					}

					// Remembers the collider so the stake can attach to it during cleanup.
					if(StakeLauncher)
					{
						StakeLauncher_Hitbox = hit.collider.transform;
					}

					// Only non-piercing shots end on an enemy hit; stakes pierce but still stop at
					// their first enemy.
					if(!PiercingShots || StakeLauncher)
					{
						DoDestroy = true;	
					}
				}
			}
			else if(hit.transform.gameObject.layer == 0)
			{
				// Layer-0 hits end the shot, and a stake remembers that surface to stick into.
				if(StakeLauncher)
				{
					StakeLauncher_Hitbox = hit.collider.transform;
				}
				DoDestroy = true;
            }
            else if (TravelDistance >= 3)
            {
                // Hits on other layers end the shot only after it has flown 3 units, so such hits
                // within the first 3 units are ignored.
                DoDestroy = true;
            }

			// Splashes fire for any hit that reaches here, including enemies skipped above.
			if(isMine && ExplosiveSplashes)
			{
				List<string> ExploProp = new List<string>();
				ExploProp.Add("Size:4");
				ExploProp.Add("Dmg:4");
				ExploProp.Add("Color:" + Mathf.Repeat(_HSV_Value, 1f).ToString(CultureInfo.InvariantCulture));
				ExploProp.Add("AudioPitch:1.14");
				MainNetwork._PhotonView.RPC ("DoExplodeNew", PhotonTargets.All, PlayerID, _Transform.position, ExploProp.ToArray());		
			}
		}
		// The step is measured after the snap to the impact point.
		TravelDistance = TravelDistance + Vector3.Distance(LastPos, _Transform.position);

		if(TravelDistance >= Range)
		{
			DoDestroy = true;		
		}

		// Any portal transition ends every shot.
		if(Portal.PlayerIsPorting || Portal_Boss.PlayerIsPorting || Portal_Secret.PlayerIsPorting)
		{
			DoDestroy = true;		
		}

		if(DoDestroy)
		{
			// The trail is detached and given 1.5 s so its particles fade after the missile is
			// gone.
			_ParticleTrail.Stop();
			_ParticleTrail_Transform.parent = null;
			Destroy(_ParticleTrail_Transform.gameObject, 1.5f);
			if(FastShots)
			{
				// The beam runs from the impact back to the player: it is rotated toward the
				// player, and its x-scale equals their 2D distance.
				GameObject FastShots = (GameObject)Instantiate(Resources.Load("FastShots"), _Transform.position, Quaternion.identity);
				FastShots.transform.localEulerAngles = new Vector3(0,0,(Mathf.Atan2(_Player.position.y - _Transform.position.y, _Player.position.x - _Transform.position.x) * Mathf.Rad2Deg));
				FastShots.transform.localScale = new Vector3(Vector2.Distance(_Player.position, _Transform.position), .3f, .3f);
				FastShots.GetComponent<FastShots>()._Color = _Color;
			}
			if(PlopShots)
			{
				DoPlopShots();
			}

			if(PlopShotsB)
			{
				// Three quarter-damage arcing children spaced 120° apart from a random start
				// angle; e.g. a start of 30° gives 30°, 150° and 270°.
				float StartRot = Random.value * 360;
				for(int i = 0; i < 3; i++)
				{
					Missile MissileS = ((GameObject)Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity)).GetComponent<Missile>();
					MissileS.isMine = isMine;
					MissileS._Color = Color.Lerp(_Color, Color.black, .2f);
					MissileS.TargetDir = Quaternion.Euler(0,0, StartRot + 360 * ((float)i/3)) *  Vector3.up;
					MissileS.DefaultSize = DefaultSize * .6f;
					MissileS.ShotSpeed = .6f;
					MissileS.Damage = Damage * .25f;
					MissileS.Range = 13;
					MissileS.Gravity = 10;
					MissileS.GravitySpeed = -40;

				}
			}
						
			if(_ParticleSnowFlake.isPlaying)
			{
				_ParticleSnowFlake.transform.parent = null;
				Destroy(_ParticleSnowFlake.gameObject, 3);
			}
			if(MoneyPower)
			{
				MoneyDamage_Particles.transform.parent = null;
				Destroy(MoneyDamage_Particles.gameObject, 2);			
			}

			// A stake that hit something sticks instead of vanishing. This component is disabled
			// and the object is pushed 0.5 units further along its path. On an enemy, an added
			// StakeLauncher takes over the damage; on other surfaces the object is removed after 3
			// s.
			if(StakeLauncher && StakeLauncher_Hitbox != null)
			{
				enabled = false;
				
				if(StakeLauncher_Hitbox != null)
				{
					if(StakeLauncher_Hitbox.gameObject.layer == 12)
					{
						_Transform.Translate((_Transform.position - LastPos).normalized * .5f, Space.World);

						StakeLauncher s = gameObject.AddComponent(typeof(StakeLauncher)) as StakeLauncher;
						s.isMine = isMine;
						s._EnemyVars = StakeLauncher_Hitbox.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
						s.Damage = Damage;
						s._DefaultScale = _Transform.localScale;
						s._Parent = StakeLauncher_Hitbox;
					}
					else
					{
						Destroy(gameObject, 3);
					}					

					// Parents the stake to the hitbox's parent when there is one, so the stake
					// moves with that object.
					if(StakeLauncher_Hitbox.transform.parent != null)
					{
						_Transform.parent = StakeLauncher_Hitbox.parent;
					}
					else
					{
						_Transform.parent = StakeLauncher_Hitbox;
					}
					
					Default_Renderer.material.color = _Color * .7f;
					ShieldedShots_Renderer.enabled = false;				
				}
			}
			else
			{
				// Shots without a stuck stake are destroyed, including stakes that ended by range
				// or portal.
				Destroy(gameObject);
			}
		}	

		// LastPos marks where this frame ended, for the next frame's sweeps and heading.
		LastPos = _Transform.position;

	}

	/// <summary>
	/// Spawns a fast, short-range, quarter-damage child thrown back along -TargetDir plus up, with
	/// gravity, and with PlopShotsB set so it bursts into three more shots when it ends.
	/// </summary>
	void DoPlopShots()
	{
		GameObject MissileO = (GameObject)Instantiate(Resources.Load("Missile"), _Transform.position, Quaternion.identity);
		Missile MissileS = MissileO.GetComponent<Missile>();
		MissileS.isMine = isMine;
		MissileS._Color = Color.Lerp(_Color, Color.black, .2f);
		MissileS.TargetDir = -TargetDir + Vector3.up;
		MissileS.DefaultSize = DefaultSize;
		MissileS.ShotSpeed = 3f;
		MissileS.Damage = Damage * .25f;
		MissileS.IgnoredEnemy = PlopShots_IgnoredEnemy;
		MissileS.Range = 5f;
		MissileS.Gravity = 10;
		MissileS.GravitySpeed = -40;

		MissileS.PlopShotsB = true;
	}

	/// <summary>
	/// Only remote missiles own a private material copy, made in Start, so only they destroy it.
	/// </summary>
	void OnDestroy()
	{
		if(!isMine)
		{
			Destroy(Default_Renderer.sharedMaterial);
		}
	}

}
