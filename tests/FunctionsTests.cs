using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;
using F = MyFunctions.MyFunctions;

public class FunctionsTests : GameTest
{
	/// <summary>
	/// Builds a named object on the given layer with a box collider of the given size, for the
	/// hit-box searches below.
	/// </summary>
	static GameObject Box(string name, Vector3 pos, int layer, Vector3 size)
	{
		GameObject go = new GameObject(name);
		go.layer = layer;
		go.transform.position = pos;
		go.AddComponent<BoxCollider>().size = size;
		return go;
	}

	[Fact]
	public void J30_HitBoxesInRangeInSightTheClosestPlayerAndFloorPositions()
	{
		PlayOffline();
		int hitBoxLayer = LayerMask.NameToLayer("EnemyHitBox");
		GameObject near = Box("near", new Vector3(3, 0, 0), hitBoxLayer, Vector3.one);
		GameObject behindWall = Box("behind", new Vector3(-2.5f, 0, 0), hitBoxLayer, Vector3.one);
		// The wall on layer 0 spans x -1.6 to -1.4, so it stands between the origin and "behind"
		// at -2.5 but not "near" at 3. "far" at 30 lies outside the radius of 5.
		Box("wall", new Vector3(-1.5f, 0, 0), 0, new Vector3(0.2f, 5, 5));
		Box("far", new Vector3(30, 0, 0), hitBoxLayer, Vector3.one);

		// With the last flag false the wall does not count, so "behind" at 2.5 beats "near" at 3.
		// With the flag true the wall hides "behind".
		Assert.Same(behindWall.transform, F.GetEnemyHitboxInRange(Vector3.zero, 5, true, false));
		Assert.Same(near.transform, F.GetEnemyHitboxInRange(Vector3.zero, 5, true, true));
		Assert.Same(near.transform, F.GetEnemyHitboxInRange(Vector3.zero, 5, false, true));
		// From y 50 no hit box lies within 5.
		Assert.Null(F.GetEnemyHitboxInRange(new Vector3(0, 50, 0), 5, false, false));

		MainNetwork.LocalPlayersEnabled[1] = true;
		// The second local player needs these frames to spawn before its transform can be moved.
		Frames(2);
		MainNetwork.PlayersComponents[1]._Transform.position = new Vector3(100, 0, 0);
		Assert.Same(MainNetwork.PlayersComponents[1]._Transform, F.GetClosestPlayer(new Vector3(90, 0, 0)));

		Vector3[] spots = F.GetNearbyPositions(new Vector3(5, 2, 0));
		Assert.NotEmpty(spots);
		// Every spot must sit at y 0.5 or 2.5; any other height fails.
		Assert.All(spots, p => Assert.True(p.y == 0.5f || p.y == 2.5f));
	}

	[Fact]
	public void J31_MirroredClipPlaysTheOtherSidesJointFlipped()
	{
		GameObject body = new GameObject("Body");
		Animation anim = body.AddComponent<Animation>();
		GameObject root = new GameObject("Root");
		root.transform.SetParent(body.transform, false);
		GameObject left = new GameObject("joint_L"), right = new GameObject("joint_R");
		left.transform.SetParent(root.transform, false);
		right.transform.SetParent(root.transform, false);
		left.transform.localPosition = new Vector3(-1, 0, 0);
		right.transform.localPosition = new Vector3(1, 0, 0);

		AnimationClip idle = new AnimationClip();
		// Idle pins joint_L at x -1, so the mirrored result at x -1 shows the flip of joint_R's x
		// of 1.
		idle.SetCurve("Root/joint_L", typeof(Transform), "m_LocalPosition.x", new AnimationCurve(new Keyframe(0, -1), new Keyframe(1, -1)));
		anim.AddClip(idle, "Idle");
		anim.clip = idle;
		AnimationClip wave = new AnimationClip();
		// Two keys with flat tangents make a symmetric curve, so at t 0.5 the y would be 1. The
		// mirrored clip must move joint_L instead and leave joint_R at 0.
		wave.SetCurve("Root/joint_R", typeof(Transform), "m_LocalPosition.y", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2)));
		wave.SetCurve("Root/joint_R", typeof(Transform), "m_LocalPosition.x", new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 1)));
		anim.AddClip(wave, "Wave");

		AnimationClip mirrored = F.MirrorAnimationClip(anim, root.transform, wave);
		anim.AddClip(mirrored, "Mirrored");
		anim.Play("Mirrored");
		anim["Mirrored"].time = 0.5f;
		anim.Sample();
		Assert.Equal(-1f, left.transform.localPosition.x, 3);
		Assert.Equal(1f, left.transform.localPosition.y, 1);
		Assert.Equal(0f, right.transform.localPosition.y, 3);
	}

	[Fact]
	public void J32_BlockMeshesOfOneTypeSplitByArea()
	{
		List<Block> blocks = new List<Block> {
			new Block { type = 0, pos = new Vector2(0, 0) }, new Block { type = 0, pos = new Vector2(1, 0) },
			new Block { type = 1, pos = new Vector2(2, 0) }, new Block { type = 0, pos = new Vector2(60, 0) } };
		// Blocks at 0 and 1 touch and make one mesh, and the one at 60 makes another. The type 1
		// block is left out.
		Mesh[] split = F.GenMesh(blocks, 0, true);
		Assert.Equal(2, split.Length);
		// Each block has 24 vertices, so 2 blocks give 48 and 3 give 72. At 36 triangle indices
		// each, 3 blocks give 108.
		Assert.Equal(48, split[0].vertexCount);
		// Unit blocks centred on x 0 and 1 end at a max of (1.5, 0.5, 0.5).
		Assert.Equal(new Bounds(new Vector3(0.5f, 0, 0), new Vector3(2, 1, 1)).max, split[0].bounds.max);
		Mesh[] whole = F.GenMesh(blocks, 0, false);
		Assert.Single(whole);
		Assert.Equal(72, whole[0].vertexCount);
		Assert.Equal(36 * 3, whole[0].triangles.Length);
	}

	[Fact]
	public void J33_NumbersKeepOneDecimalAndNetworkTimeStopsWhilePaused()
	{
		Assert.Equal("1.0", F.FormNumber(1));
		// 2.345 keeps one decimal as "2.3".
		Assert.Equal("2.3", F.FormNumber(2.345f));
		Assert.Equal("12.0", F.FormNumber(12));
		Assert.Equal("-3.0", F.FormNumber(-3));
		float t = F.NetworkTime999();
		Assert.InRange(t, 0, 1000);
		Assert.InRange(F.NetworkTime01(0.001f), 0, 1);

		MainNetwork.GamePaused = true;
		float paused = F.NetworkTime999();
		// While paused the value must not advance across the 30 ms sleep.
		System.Threading.Thread.Sleep(30);
		Assert.Equal(paused, F.NetworkTime999());
		MainNetwork.GamePaused = false;
		// After unpausing, time resumes from the frozen value instead of jumping ahead by the
		// sleep.
		Assert.InRange(F.NetworkTime999() - paused, 0, 0.02f);
	}

	[Fact]
	public void J34_OutlinesAddASubMeshAndAnOutlineMaterial()
	{
		GameObject go = new GameObject("Block");
		go.AddComponent<MeshFilter>().sharedMesh = Resources.Load<GameObject>("defaultCube").GetComponent<MeshFilter>().sharedMesh;
		MeshRenderer renderer = go.AddComponent<MeshRenderer>();
		renderer.sharedMaterial = Resources.Load<Material>("Materials/Blocks");
		F.AddOutlines(renderer, Color.white, 3);
		Mesh mesh = go.GetComponent<MeshFilter>().sharedMesh;
		Assert.Equal(2, mesh.subMeshCount);
		Assert.Equal(mesh.GetTriangles(0), mesh.GetTriangles(1));
		Assert.Equal(2, renderer.sharedMaterials.Length);
		// The outline colour is the given colour scaled by 0.35, and the 3 becomes the outline Z.
		Assert.Equal(Color.white * 0.35f, renderer.sharedMaterials[1].GetColor("_ASEOutlineColor"));
		Assert.Equal(3f, renderer.sharedMaterials[1].GetFloat("_ASEOutlineZ"));
		// The shared resource mesh must keep its single submesh, so the outlines go on another
		// mesh instance.
		Assert.Equal(1, Resources.Load<GameObject>("defaultCube").GetComponent<MeshFilter>().sharedMesh.subMeshCount);
	}

	[Fact]
	public void J45_GamepadIconsForTheButtonNames()
	{
		Assert.Equal("\x8F", MainMenu.GamepadInputToIcon("Action1"));
		Assert.Equal("\x9E", MainMenu.GamepadInputToIcon("RightTrigger"));
		// A name without an icon comes back unchanged.
		Assert.Equal("Start", MainMenu.GamepadInputToIcon("Start"));
	}
}
