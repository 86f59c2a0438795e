// The host's scene for every test: a fresh start in its own save folder, frames run on demand.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Tests share static engine state and the error list, so parallel runs are turned off for the
/// assembly.
/// </summary>
public abstract class GameTest : IDisposable
{
	/// <summary>
	/// A fresh folder per test instance keeps saved data from leaking between tests.
	/// </summary>
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	static readonly System.Collections.Generic.List<string> Errors = new System.Collections.Generic.List<string>();
	/// <summary>
	/// This is subscribed once per process. Any logged exception or missing [PunRPC] message is
	/// collected and fails the next frame check.
	/// </summary>
	static GameTest() { UnityEngine.Debug.Logged += m => { if (m.StartsWith("Exception") || m.Contains("no [PunRPC]")) Errors.Add(m); }; }

	protected GameTest()
	{
		Scene.Load(Path.Combine(SaveFolder, "data"));
		// Errors logged while loading are dropped; only errors during Frames fail a test.
		Errors.Clear();
	}

	public void Dispose()
	{
		Engine.Reset();
		Errors.Clear();
		// The folder may never have been written, hence the check.
		if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
	}

	protected static void Frames(int count, float deltaTime = 0.02f)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Step(deltaTime);
			// Errors are checked after every step, so the failing frame is the one reported.
			Assert.Empty(Errors);
		}
	}

	// Frames as on a machine that writes decimals with a comma.
	protected static void FramesInGermanCulture(int count)
	{
		System.Globalization.CultureInfo culture = System.Threading.Thread.CurrentThread.CurrentCulture;
		System.Threading.Thread.CurrentThread.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
		try { Frames(count); }
		finally { System.Threading.Thread.CurrentThread.CurrentCulture = culture; }
	}

	/// <summary>
	/// At 0.02 s per frame, 6 s gives 300 frames, and 0.03 s rounds up to 2.
	/// </summary>
	protected static void Seconds(float seconds) { Frames((int)System.Math.Ceiling(seconds / 0.02f)); }

	// "Play": offline mode, then frames until the hub is loaded with my player in it.
	protected static void PlayOffline()
	{
		PhotonNetwork.offlineMode = true;
		WaitForLevel();
	}

	protected static void WaitForLevel()
	{
		Frames(2);
		// This gives up after 52 frames without failing; the caller's asserts then report a level
		// that never loaded.
		for (int i = 0; i < 50 && (LevelMaster.Level_ID == -1 || LevelMaster.IsCurrentlyLoadingLevel || MainNetwork.MyPlayer == null); i++) Frames(1);
	}

	// The master's next level, as the portal of a finished level asks for it.
	protected static void NextLevel()
	{
		MainNetwork.GenerateLevel(true, false);
		WaitForLevel();
	}

	// Every live component of that type in the scene.
	protected static T[] All<T>()
	{
		// This reads the engine's private scene list and copies it before filtering. Destroyed
		// objects test false and are skipped.
		System.Collections.Generic.List<GameObject> scene = (System.Collections.Generic.List<GameObject>)typeof(Engine).GetField("SceneObjects", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static).GetValue(null);
		return System.Linq.Enumerable.ToArray(System.Linq.Enumerable.Where(System.Linq.Enumerable.Select(scene.ToArray(), g => g ? g.GetComponent<T>() : default(T)), c => c != null));
	}

	// A snake with no spawn delay, as the master spawns it.
	protected static EnemyVars Enemy(Vector3 pos)
	{
		return PhotonNetwork.InstantiateSceneObject("snake", pos, Quaternion.identity, 0, new object[0]).GetComponent<EnemyVars>();
	}

	// The item with that icon dropped for my player and picked up where it stands.
	protected static void PickUp(string icon)
	{
		MainNetwork._PhotonView.RPC("DropItem", PhotonTargets.MasterClient, MainNetwork.MyPlayerPhotonView.viewID, 0, icon);
		// The drop appears as "ItemNew(Clone)". Moving it onto my player lets the next two frames
		// pick it up.
		GameObject.Find("ItemNew(Clone)").transform.position = MainNetwork.MyPlayer.position;
		Frames(2);
	}

	protected static object Property(string key) { return PhotonNetwork.room.CustomProperties[key]; }

	protected static void SetProperty(string key, object value)
	{
		ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
		hash.Add(key, value);
		PhotonNetwork.room.SetCustomProperties(hash);
	}

	protected static void Tap(KeyCode key)
	{
		// One frame runs with the key down and one with it up, so both edges are seen.
		Input.Press(key);
		Frames(1);
		Input.Release(key);
		Frames(1);
	}
}
