using System.Linq;
using UnityEngine;
using Xunit;

public class ExplosionTests : GameTest
{
	static Explosion Last() { return All<Explosion>().Last(); }

	[Fact]
	public void J14_ExplosionsTakeTheirOptionsHurtEnemiesAndTheTeamUnlessExplosiveLove()
	{
		PlayOffline();
		PhotonView net = MainNetwork._PhotonView;
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		Vector3 start = MainNetwork.MyPlayer.position;
		EnemyVars enemy = Enemy(new Vector3(12, 4, 0));
		enemy.HP = 20;
		Frames(1);

		net.RPC("DoExplode", PhotonTargets.All, me, new Vector3(12, 4, 0), 3f, 2f, 1f, 0f, 0f, true, 1.2f);
		Explosion first = Last();
		Assert.True(first.isMine);
		Assert.Equal(Color.red, first._Color);
		Frames(1);
		Assert.Equal(18f, enemy.HP);
		Assert.Equal(3, (int)Property(me + "Health"));
		Assert.Equal(Vector3.one * 3, first.transform.localScale);
		Assert.Equal(1.2f, first._AudioSource.pitch);
		Assert.True(first._AudioSource.isPlaying);

		net.RPC("DoExplode", PhotonTargets.All, me, start, 3f, 2f, 1f, 0f, 0f, true, 1f);
		Frames(5);
		Assert.Equal(2, (int)Property(me + "Health"));
		Assert.True(MainNetwork.MyPlayerScript.HasTakenDamage);

		PickUp("ExplosiveLove");
		Assert.True((bool)Property("ExplosiveLove"));
		MainNetwork.MyPlayer.position = new Vector3(12, 4, 0);
		net.RPC("DoExplode", PhotonTargets.All, me, new Vector3(12, 4, 0), 3f, 2f, 1f, 0f, 0f, true, 1f);
		Frames(1);
		Assert.Equal(16f, enemy.HP);
		Assert.Equal(2, (int)Property(me + "Health"));
		SetProperty("ExplosiveLove", null);
		MainNetwork.MyPlayer.position = start;

		net.RPC("DoExplodeNew", PhotonTargets.All, me, new Vector3(12, 4, 0), new[] { "Size:2", "Dmg:1", "Color:0.5", "DontPlaySound", "AudioPitch:0.8", "DontDoClusterBombs" });
		Explosion options = Last();
		Assert.Equal(2f, options.Size);
		Assert.Equal(Color.HSVToRGB(0.5f, 1, 1), options._Color);
		Assert.False(options.PlaySound);
		Assert.Equal(0.8f, options.AudioPitch);
		Assert.Equal(0.2f, Cam.Shake_Timer);
		Frames(1);
		Assert.Equal(14.5f, enemy.HP);

		MainNetwork.MyPlayerScript._PlayerStats.ClusterBombs = true;
		net.RPC("DoExplodeNew", PhotonTargets.All, me, new Vector3(12, 4, 0), new[] { "Dmg:2", "Color:0:0:1" });
		Assert.Equal(3f, Last().Dmg);
		Assert.Equal(new Color(0, 0, 1), Last()._Color);
		ClusterBomb[] bombs = All<ClusterBomb>();
		Assert.InRange(bombs.Length, 1, 3);
		Assert.All(bombs, b => Assert.StartsWith("ClusterBomb", b.name));
		Explosion[] before = All<Explosion>();
		Seconds(1.6f);
		Assert.Empty(All<ClusterBomb>());
		Assert.Equal(bombs.Length, All<Explosion>().Except(before).Count());

		// another client's explosion: its own client sends the cluster bombs
		MainNetwork.MyPlayerPhotonView.owner = new PhotonPlayer { ID = 2 };
		net.RPC("DoExplodeNew", PhotonTargets.All, me, new Vector3(12, 4, 0), new[] { "Dmg:2" });
		Assert.Empty(All<ClusterBomb>());

		// the same cluster bomb call spawns as many bombs on every client, whatever each one drew before
		System.Collections.Generic.List<int> counts = new System.Collections.Generic.List<int>();
		for (int seed = 0; seed < 6; seed++)
		{
			Random.InitState(seed);
			int had = All<ClusterBomb>().Length;
			net.RPC("DoClusterBomb", PhotonTargets.All, new Vector3(12, 4, 0), me, 9);
			counts.Add(All<ClusterBomb>().Length - had);
		}
		Assert.Single(counts.Distinct());
	}

	[Fact]
	public void J14_TntAndItsExplosionRingsAndExplodeOnKill()
	{
		PlayOffline();
		PhotonView net = MainNetwork._PhotonView;
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		net.RPC("DoTNT", PhotonTargets.All, me, Vector3.right);
		GameObject tnt = GameObject.Find("TNT(Clone)");
		Assert.Equal(MainNetwork.MyPlayerScript._Animation.transform.position + Vector3.up * 3, tnt.transform.position);
		Assert.Equal(Vector3.right, (Vector3)tnt.GetComponent<PhotonView>().instantiationData[0]);

		net.RPC("DoTNTExplosion", PhotonTargets.All, new Vector3(10, 10, 0), me);
		Seconds(0.5f);
		Explosion[] rings = All<Explosion>();
		Assert.Equal(6 + 10 + 14 + 18 + 22, rings.Length);
		Assert.All(rings, e => Assert.Equal(4f, e.Size));
		Assert.Contains(rings, e => e.transform.position == new Vector3(10, 10 + 15, 0));
		Seconds(2.1f);
		Assert.Empty(All<Explosion>());

		net.RPC("ExplodeOnKill", PhotonTargets.All, new Vector3(10, 4, 0), 0f, me);
		ParticleSystem particles = GameObject.Find("ExplodeOnKillParticles(Clone)").GetComponent<ParticleSystem>();
		Assert.Equal(Color.Lerp(Color.white, Color.red, 0.5f), particles.startColor);
		Assert.Empty(All<Explosion>());
		Seconds(0.85f);
		Explosion[] kill = All<Explosion>();
		Assert.Equal(9, kill.Length);
		Assert.Single(kill, e => e.PlaySound);
		Assert.Equal(4, kill.Count(e => e.Size == 3f));
	}

	[Fact]
	public void J15_ElectricShotsDarkMissilesAndTheMagicStick()
	{
		PlayOffline();
		PhotonView net = MainNetwork._PhotonView;
		int me = MainNetwork.MyPlayerPhotonView.viewID;
		EnemyVars enemy = Enemy(new Vector3(12, 4, 0));
		Frames(1);
		int enemyID = enemy.GetComponent<PhotonView>().viewID;

		net.RPC("DoElectricShots", PhotonTargets.All, new Vector3(5, 4, 0), 0.3f, me, enemyID);
		net.RPC("DoElectricShots", PhotonTargets.All, new Vector3(5, 4, 0), 0.3f, me, 777);
		Assert.Single(All<ElectricShots>());
		Frames(10);
		Assert.Empty(All<ElectricShots>());
		Assert.Equal(4.5f, enemy.HP);

		net.RPC("DoDarkMissiles", PhotonTargets.All, new Vector3(5, 4, 0), new[] { enemyID, -1, -1 }, 5);
		Missile[] dark = All<Missile>();
		Assert.Equal(3, dark.Length);
		Assert.Single(dark, m => m.HomingShots && m.Target == enemy.HitBox_List[0]);
		Assert.All(dark, m => Assert.Equal(new Color(0.5f, 0, 0.5f), m._Color));
		Assert.All(dark, m => Assert.True(m.isMine));
		Object.DestroyImmediate(dark[0].gameObject); Object.DestroyImmediate(dark[1].gameObject); Object.DestroyImmediate(dark[2].gameObject);

		GameObject wall = new GameObject("Wall");
		wall.transform.position = new Vector3(8, 4, 0);
		wall.AddComponent<BoxCollider>().size = new Vector3(1, 5, 10);
		MainNetwork.MyPlayer.position = new Vector3(4, 4, 0);
		net.RPC("DoMagicStick", PhotonTargets.All, enemyID, me);
		Frames(1);
		Assert.True(enemy != null);
		Object.DestroyImmediate(wall);

		net.RPC("DoMagicStick", PhotonTargets.All, enemyID, me);
		Assert.Equal("HP:4.5", (string)GameObject.Find("JumpyMagicStick(Clone)").GetComponent<PhotonView>().instantiationData[0]);
		MagicStickEffect effect = All<MagicStickEffect>().Single();
		Assert.Equal(MainNetwork.MyPlayer.position, effect._To);
		Frames(1);
		Assert.True(enemy == null);
		Assert.Null(GameObject.Find("Missile_Explosion(Clone)"));
		Seconds(0.5f);
		Assert.Empty(All<MagicStickEffect>());
	}
}
