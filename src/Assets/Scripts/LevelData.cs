/*
 * Parses one room text into blocks, player start, portals, boss portals, enemy letters and size.
 */
using System.Collections.Generic;
using UnityEngine;

public class LevelData
{
	public string Name = string.Empty;
	public string Event = string.Empty;
	public List<Block> Blocks = new List<Block>();
	public Vector2 PlayerStart;
	public List<Vector2> Portals = new List<Vector2>();
	public List<Vector2> BossPortals = new List<Vector2>();
	public List<KeyValuePair<char, Vector2>> Enemies = new List<KeyValuePair<char, Vector2>>();
	public Vector2 Size;

	// One room a file: "Event: <name>", then a grid, one character a block unit, the top line highest.
	public LevelData(string _Name, string _Text)
	{
		Name = _Name;
		string[] Lines = _Text.Replace("\r", string.Empty).Split("\n"[0]);
		// The first line never joins the grid, whether or not it names an event.
		if (Lines[0].StartsWith("Event:"))
		{
			Event = Lines[0].Substring(6).Trim();
		}
		// Height becomes the index of the last non-blank line, so trailing blank lines are
		// dropped.
		int Height = Lines.Length - 1;
		while (Height > 0 && Lines[Height].Trim() == string.Empty) Height--;
		for (int y = 1; y <= Height; y++)
		{
			for (int x = 0; x < Lines[y].Length; x++)
			{
				char c = Lines[y][x];
				Vector2 pos = new Vector2(x, Height - y);
				Size = new Vector2(Mathf.Max(Size.x, x + 1), Height);
				// P, O and B are tested before the letter case, so any other letter becomes an
				// enemy; other characters are left empty.
				if (c == '#') Blocks.Add(new Block { type = 0, pos = pos });
				else if (c == '-') Blocks.Add(new Block { type = 1, pos = pos });
				else if (c == '~') Blocks.Add(new Block { type = 2, pos = pos });
				else if (c == 'P') PlayerStart = pos;
				else if (c == 'O') Portals.Add(pos);
				else if (c == 'B') BossPortals.Add(pos);
				else if (char.IsLetter(c)) Enemies.Add(new KeyValuePair<char, Vector2>(c, pos));
			}
		}
	}
}
