// The host's scene for every test: a fresh start in its own save folder, frames run on demand.
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	protected readonly string SaveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

	protected GameTest() { Scene.Load(Path.Combine(SaveFolder, "data")); }

	public void Dispose()
	{
		Engine.Reset();
		if (Directory.Exists(SaveFolder)) Directory.Delete(SaveFolder, true);
	}

	protected static void Frames(int count, float deltaTime = 0.02f)
	{
		for (int i = 0; i < count; i++) Engine.Step(deltaTime);
	}

	protected static void Seconds(float seconds) { Frames((int)System.Math.Ceiling(seconds / 0.02f)); }

	protected static void Tap(KeyCode key)
	{
		Input.Press(key);
		Engine.Step(0.02f);
		Input.Release(key);
		Engine.Step(0.02f);
	}
}
