/*
 * Drives missiles through real frames in offline play and checks how they behave in flight and on
 * contact: speed, gravity, range expiry, homing, the fast and somersault variants, material
 * sharing, hits on enemies, the piercing, split, stake, plop, shield, ice, exploding, electric and
 * poison modifiers, the hit effect, trails and the poison cloud. Every test starts with
 * PlayOffline. Most tests then spawn missiles through Fire, set modifier flags on them and advance
 * time with Frames or Seconds before asserting. Where an outcome rests on Random.value, SeedFor
 * pins the next value first so each run gives the same result.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class ShotTests : GameTest
{
	static Missile Fire(Vector3 from, Vector3 dir)
	{
		// Instantiates the Missile prefab from Resources and ties it to the local player by
		// marking it isMine and setting the player's ID, object and script, so tests only need to
		// set flags afterwards. Damage 2 is the amount the HP assertions subtract.
		Missile missile = ((GameObject)Object.Instantiate(Resources.Load("Missile"), from, Quaternion.identity)).GetComponent<Missile>();
		missile.isMine = true;
		missile.TargetDir = dir;
		missile.Damage = 2;
		missile.PlayerID = MainNetwork.MyPlayerPhotonView.viewID;
		missile._Player = MainNetwork.MyPlayer;
		missile._PlayerScript = MainNetwork.MyPlayerScript;
		return missile;
	}

	// A seed under which the next Random.value passes the test.
	static void SeedFor(System.Func<float, bool> test)
	{
		// Tries seeds 0 to 9999 in order and keeps the first whose first Random.value passes;
		// First throws if none does. Reseeding afterwards rewinds the generator, so the value the
		// test saw is the next one drawn.
		int seed = Enumerable.Range(0, 10000).First(s => { Random.InitState(s); return test(Random.value); });
		Random.InitState(seed);
	}

	[Fact]
	public void J35_MissilesFlyWithSpeedGravityHomingAndRange()
	{
		PlayOffline();
		Missile straight = Fire(new Vector3(3, 5, 0), Vector3.right);
		straight.Range = 10;
		Missile falling = Fire(new Vector3(3, 7, 0), Vector3.right);
		falling.GravitySpeed = -40;
		Frames(1);
		Frames(5);
		// Straight flight over these six frames: 3 + 22.5 × 0.12 = 5.7 on x, with y unchanged at
		// 5.
		Assert.Equal(3 + 22.5f * 0.12f, straight.transform.position.x, 3);
		Assert.Equal(5f, straight.transform.position.y, 3);
		Assert.True(falling.transform.position.y < 7);
		Frames(20);
		// Range 10 runs out within the next 20 frames and the missile destroys itself; Unity's
		// overloaded == reports a destroyed object as null.
		Assert.True(straight == null);

		Transform target = new GameObject("Target").transform;
		target.position = new Vector3(3, 20, 0);
		Missile homing = Fire(new Vector3(3, 5, 0), Vector3.right);
		homing.Target = target;
		homing.HomingShots = true;
		Missile fast = Fire(new Vector3(3, 6, 0), Vector3.right);
		fast.FastShots = true;
		fast.HomingShots = true;
		Missile somersault = Fire(new Vector3(3, 4, 0), Vector3.right);
		somersault.SomersaultShots = true;
		Frames(3);
		// The target sits straight above the start, so homing turns the missile upward: x stays at
		// 3 while y rises.
		Assert.Equal(3f, homing.transform.position.x, 3);
		Assert.True(homing.transform.position.y > 5);
		// Fast shots clear the homing flag, and the fast missile travels five times as far: 3 +
		// 22.5 × 5 × 0.06 = 9.75.
		Assert.False(fast.HomingShots);
		Assert.Equal(3 + 22.5f * 5 * 0.06f, fast.transform.position.x, 3);
		Assert.NotEqual(0f, somersault.SomersaultShots_Transform.localEulerAngles.z);
		Assert.True(somersault.SomersaultShots_Renderer.enabled);

		// another player's shot fades on its own material; piercing shots keep the colour's shared one
		Color colour = new Color(0.2f, 0.4f, 0.6f);
		Missile own = Fire(new Vector3(3, 8, 0), Vector3.right);
		own._Color = colour;
		Missile other = Fire(new Vector3(3, 9, 0), Vector3.right);
		other._Color = colour;
		other.isMine = false;
		other._LevelSettings = MainNetwork.MyPlayerScript.Current_LevelSettings;
		Missile pierce = Fire(new Vector3(3, 10, 0), Vector3.right);
		pierce._Color = colour;
		pierce.PiercingShots = true;
		Frames(2);
		// The own shot keeps the colour on its shared material, while another player's shot has
		// faded its own copy away from that colour.
		Assert.Equal(colour, own.Default_Renderer.sharedMaterial.color);
		Assert.NotEqual(colour, other.Default_Renderer.sharedMaterial.color);
		Assert.Same(own.Default_Renderer.sharedMaterial, pierce.Default_Renderer.sharedMaterial);
		Assert.Same(own.Default_Renderer.sharedMaterial, pierce.PiercingShots_Renderer.sharedMaterial);
		Material faded = other.Default_Renderer.sharedMaterial;
		// Destroying the other shot's object also removes its private material, and the shared one
		// survives.
		Object.Destroy(other.gameObject);
		Frames(1);
		Assert.True(faded == null);
		Assert.False(own.Default_Renderer.sharedMaterial == null);
	}

	[Fact]
	public void J36_AMissileHitsAnEnemyAndDamagesIt()
	{
		PlayOffline();
		EnemyVars enemy = Enemy(new Vector3(12, 4, 0));
		Frames(1);
		Missile missile = Fire(new Vector3(5, 4, 0), Vector3.right);
		missile.DoCrit = true;
		Frames(20);
		Assert.True(missile == null);
		// An untouched enemy has 6 HP, as the poison test shows, so one 2-damage hit leaves 4. The
		// crit flag shows up in the explosion and the crit audio, not as extra damage.
		Assert.Equal(4f, enemy.HP);
		Assert.NotNull(GameObject.Find("Missile_Explosion(Clone)"));
		Assert.True(GameObject.Find("Missile_Explosion(Clone)").GetComponent<Missile_Explosion>().DoCrit);
		Assert.NotNull(GameObject.Find("Audio_EnemyCritHit(Clone)"));
		Assert.NotNull(GameObject.Find("Audio_EnemyHit(Clone)"));
	}

	[Fact]
	public void J36_PiercingSplitPlopAndStakeShots()
	{
		PlayOffline();
		EnemyVars first = Enemy(new Vector3(10, 4, 0)), second = Enemy(new Vector3(16, 4, 0));
		first.HP = 20;
		Frames(1);
		Missile pierce = Fire(new Vector3(5, 4, 0), Vector3.right);
		pierce.PiercingShots = true;
		Frames(30);
		// The piercing missile passes through the first enemy (20 → 18) and still reaches the
		// second (6 → 4).
		Assert.Equal(18f, first.HP);
		Assert.Equal(4f, second.HP);

		Missile split = Fire(new Vector3(5, 4, 0), Vector3.right);
		split.SplitShots = true;
		// The loop stops as soon as the split missile is destroyed; both pieces it leaves behind
		// ignore the enemy it split on.
		for (int i = 0; i < 20 && split != null; i++) Frames(1);
		Assert.Equal(2, All<Missile>().Count(m => m.IgnoredEnemy == first.transform));

		Missile stake = Fire(new Vector3(5, 4, 0), Vector3.right);
		stake.StakeLauncher = true;
		Frames(8);
		StakeLauncher bleed = stake.GetComponent<StakeLauncher>();
		Assert.Same(first, bleed._EnemyVars);
		// The stake stays in the first enemy and disables the missile; a little over a second
		// later that enemy has lost exactly 1 HP.
		Assert.False(stake.enabled);
		float hp = first.HP;
		Seconds(1.1f);
		Assert.Equal(hp - 1, first.HP);

		Missile plop = Fire(new Vector3(22, 4, 0), Vector3.left);
		plop.PlopShots = true;
		for (int i = 0; i < 20 && plop != null; i++) Frames(1);
		// Fired leftward from beyond both enemies; once it is gone, some missile flagged
		// PlopShotsB must exist.
		Assert.Contains(All<Missile>(), m => m.PlopShotsB);
	}

	[Fact]
	public void J36_ShieldsBlocksWallsIceExplodingElectricAndPoison()
	{
		PlayOffline();
		// A layer-31 box stands across the path; the missile stops there and spawns the block
		// effect.
		GameObject block = new GameObject("Block") { layer = 31 };
		block.transform.position = new Vector3(10, 6, 0);
		block.AddComponent<BoxCollider>().size = new Vector3(1, 1, 10);
		Missile blocked = Fire(new Vector3(5, 6, 0), Vector3.right);
		Frames(15);
		Assert.True(blocked == null);
		Assert.NotNull(GameObject.Find("ShotsBlockEff(Clone)"));

		// Starts past the box with nothing placed ahead, yet must be gone within 25 frames.
		Missile wall = Fire(new Vector3(20, 6, 0), Vector3.right);
		Frames(25);
		Assert.True(wall == null);

		GameObject projectile = new GameObject("EnemyProjectile");
		GameObject bullet = new GameObject("Bullet") { layer = LayerMask.NameToLayer("EnemyProjectile") };
		bullet.transform.SetParent(projectile.transform);
		bullet.transform.position = new Vector3(7, 3, 0);
		bullet.AddComponent<BoxCollider>();
		Missile shield = Fire(new Vector3(5, 3, 0), Vector3.right);
		// The shield is switched on after the first frame; touching the enemy-projectile collider
		// destroys the projectile's parent object and uses up the shield.
		Frames(1);
		shield.ShieldedShots = true;
		Frames(3);
		Assert.True(projectile == null);
		Assert.False(shield.ShieldedShots);

		EnemyVars target = Enemy(new Vector3(12, 4, 0)), other = Enemy(new Vector3(18, 4, 0));
		target.HP = 100;
		Frames(1);
		Missile ice = Fire(new Vector3(9, 4, 0), Vector3.right);
		ice.IceCube = true;
		Frames(1);
		ice.ExplodingShots = true;
		ice._HSV_Value = 0.5f;
		// Pins the next Random.value at or below 0.1 before the hit frames, so any chance check
		// drawn there gives the same result on every run.
		SeedFor(v => v <= 0.1f);
		// Runs under German culture, which writes decimals with a comma, so the pitch and colour
		// values must not depend on the number format.
		FramesInGermanCulture(3);
		Assert.True(target.Freeze > 0);
		Explosion boom = GameObject.Find("Explosion(Clone)").GetComponent<Explosion>();
		Assert.Equal(1.1f, boom.AudioPitch);
		Assert.Equal(Color.HSVToRGB(0.645f, 1, 1), boom._Color);

		Seconds(0.3f);
		Missile electric = Fire(new Vector3(9, 4, 0), Vector3.right);
		electric.ElectricShots = true;
		Frames(1);
		SeedFor(v => v <= 0.75f);
		Frames(3);
		// The electric arc goes to the other enemy, not the one that was hit, identified by its
		// PhotonView ID.
		Assert.Equal(other.GetComponent<PhotonView>().viewID, GameObject.Find("ElectricShots(Clone)").GetComponent<ElectricShots>().EnemyID);

		Missile poison = Fire(new Vector3(9, 4, 0), Vector3.right);
		poison.PoisonShots = true;
		Frames(1);
		SeedFor(v => v < 0.25f);
		Frames(3);
		Assert.NotNull(GameObject.Find("PoisonShots(Clone)"));
	}

	[Fact]
	public void J37_HitEffectShrinksAndGoesAndTrailsOutliveTheirMissile()
	{
		PlayOffline();
		Missile missile = Fire(new Vector3(3, 5, 0), Vector3.right);
		missile.Range = 3;
		Frames(2);
		Transform trail = missile._ParticleTrail_Transform;
		Assert.True(missile._ParticleTrail.isPlaying);
		Frames(10);
		Assert.True(missile == null);
		// The trail outlives its missile: it stays in the scene with emission stopped and is gone
		// after another 1.6 seconds.
		Assert.True(trail != null);
		Assert.False(trail.GetComponent<ParticleSystem>().isPlaying);
		Seconds(1.6f);
		Assert.True(trail == null);

		Missile_Explosion explosion = ((GameObject)Object.Instantiate(Resources.Load("Missile_Explosion"), new Vector3(1, 1, 0), Quaternion.identity)).GetComponent<Missile_Explosion>();
		explosion._Color = Color.red;
		explosion.ExploSize = 2;
		Frames(1);
		// The hit effect moves itself to z = -10, tints its mesh, plays sparks but not crit
		// particles, and shrinks to zero scale within 0.2 seconds; the object is destroyed a few
		// seconds later.
		Assert.Equal(-10f, explosion.transform.position.z);
		Assert.Equal(Color.red, explosion.Explo_Transform.GetComponent<Renderer>().material.color);
		Assert.True(explosion.ParticleSparks.isPlaying);
		Assert.False(explosion.ParticleCrit.isPlaying);
		Assert.True(explosion.Explo_Transform.localScale.x > 0);
		Seconds(0.2f);
		Assert.Equal(Vector3.zero, explosion.Explo_Transform.localScale);
		Seconds(4);
		Assert.True(explosion == null);
	}

	[Fact]
	public void J38_PoisonCloudDriftsHurtsEnemiesInsideAndFades()
	{
		PlayOffline();
		EnemyVars a = Enemy(new Vector3(10, 4, 0)), b = Enemy(new Vector3(30, 4, 0));
		Frames(1);
		// Spawns the cloud through the network RPC with the local player's view ID, so it counts
		// as this client's.
		MainNetwork._PhotonView.RPC("DoPoisonShots", PhotonTargets.All, new Vector3(11, 4, 0), Vector3.up, MainNetwork.MyPlayerPhotonView.viewID);
		PoisonShots cloud = GameObject.Find("PoisonShots(Clone)").GetComponent<PoisonShots>();
		Assert.True(cloud.isMine);
		Seconds(1);
		Assert.True(cloud.Particles.isPlaying);
		// After one second the cloud has drifted upward and hurt the near enemy in whole steps of
		// 0.8, while the far one at x = 30 keeps 6.
		Assert.True(cloud.transform.position.y > 4.9f);
		Assert.True(a.HP < 6);
		Assert.Equal(0, (6 - a.HP) % 0.8f, 3);
		Assert.Equal(6, b.HP);
		Seconds(3.1f);
		// It stops emitting after about four seconds and is destroyed a second later.
		Assert.False(cloud.Particles.isPlaying);
		Seconds(1);
		Assert.True(cloud == null);
	}
}
