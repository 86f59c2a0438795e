// The host's frame loop: runs the scene in real time; the console is the screen (the texts that OnGUI drew,
// shown when they change, the highlighted button marked '>') and the keyboard (arrows, Enter, Escape,
// letters; letters and digits are typed too). With input from a pipe, each line names one key to press (Up,
// Down, Left, Right, Enter, Escape, Space, Delete or a letter) or types a text ("type abc"), one every half
// second; any other line just waits its half second. Ends on Ctrl-C, at the end of piped input, or when the
// game quits.
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using UnityEngine;

public static class Program
{
	public static int Main(string[] args)
	{
		bool showLog = args.Contains("--log");
		UnityEngine.Debug.Logged += m => { if (showLog || m.Contains("Exception") || m.Contains("no [PunRPC]")) Console.WriteLine("log: " + m); };
		Console.CancelKeyPress += (s, e) => { e.Cancel = true; Engine.Quit(); };
		Scene.Load(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "PersistentData"));

		Queue<string> keys = new Queue<string>();
		bool piped = Console.IsInputRedirected, inputEnded = false;
		if (piped)
			new Thread(() =>
			{
				string line;
				while ((line = Console.ReadLine()) != null) lock (keys) keys.Enqueue(line.Trim());
				inputEnded = true;
			}) { IsBackground = true }.Start();

		Stopwatch clock = Stopwatch.StartNew();
		double last = 0, nextPipedKey = 1;
		KeyCode held = KeyCode.None;
		string lastScreen = null;
		while (!Engine.QuitRequested)
		{
			if (held != KeyCode.None) { Input.Release(held); held = KeyCode.None; }
			double now = clock.Elapsed.TotalSeconds;
			if (piped)
			{
				lock (keys)
					if (now >= nextPipedKey && keys.Count > 0)
					{
						string line = keys.Dequeue();
						if (line.StartsWith("type ")) Input.inputString = line.Substring(5);
						else TryKey(line, out held);
						nextPipedKey = now + 0.5;
					}
				if (inputEnded && keys.Count == 0 && now >= nextPipedKey + 1) Engine.Quit();
			}
			else
				while (Console.KeyAvailable)
				{
					ConsoleKeyInfo info = Console.ReadKey(true);
					if (char.IsLetterOrDigit(info.KeyChar)) Input.inputString += info.KeyChar;
					if (info.Key == ConsoleKey.Backspace) Input.inputString += "\b";
					KeyCode k;
					if (TryKey(info.Key == ConsoleKey.Spacebar ? "Space" : info.Key.ToString(), out k)) { if (held != KeyCode.None) Input.Release(held); held = k; }
				}
			if (held != KeyCode.None) Input.Press(held);

			Engine.Step((float)Math.Min(now - last, 0.1));
			last = now;

			string screen = Screen();
			if (screen != lastScreen) { Console.WriteLine("----------------------------------------\n" + screen); lastScreen = screen; }
			Thread.Sleep(16);
		}
		return 0;
	}

	static bool TryKey(string name, out KeyCode key)
	{
		key = KeyCode.None;
		Dictionary<string, KeyCode> named = new Dictionary<string, KeyCode>(StringComparer.OrdinalIgnoreCase) {
			{ "Up", KeyCode.UpArrow }, { "UpArrow", KeyCode.UpArrow }, { "Down", KeyCode.DownArrow }, { "DownArrow", KeyCode.DownArrow },
			{ "Left", KeyCode.LeftArrow }, { "LeftArrow", KeyCode.LeftArrow }, { "Right", KeyCode.RightArrow }, { "RightArrow", KeyCode.RightArrow },
			{ "Enter", KeyCode.Return }, { "Escape", KeyCode.Escape }, { "Space", KeyCode.Space }, { "Delete", KeyCode.Delete } };
		if (named.TryGetValue(name, out key)) return true;
		if (name.Length == 1 && char.IsLetter(name[0])) { key = KeyCode.A + (char.ToLower(name[0]) - 'a'); return true; }
		return false;
	}

	// The texts OnGUI drew this frame, in order, each once, without rich-text tags; then the texts in the
	// scene's TextMeshes (the messages over the players' heads).
	static string Screen()
	{
		List<string> lines = new List<string>();
		foreach (GUIDrawn d in GUI.Drawn)
		{
			if (d.text == null) continue;
			string text = Regex.Replace(d.text, "<[^>]*>", string.Empty).TrimEnd();
			if (text == string.Empty) continue;
			bool highlighted = d.color == new Color(0.97f, 0.97f, 0.97f, 1f);
			string line = (highlighted ? "> " : "  ") + text.Replace("\n", "\n  ");
			int same = lines.FindIndex(l => l.Substring(2) == line.Substring(2));
			if (same < 0) lines.Add(line);
			else if (highlighted) lines[same] = line;
		}
		foreach (TextMesh mesh in UnityEngine.Object.FindObjectsOfType<TextMesh>())
			if (mesh.text != string.Empty) lines.Add("  " + mesh.text);
		return string.Join("\n", lines);
	}
}
