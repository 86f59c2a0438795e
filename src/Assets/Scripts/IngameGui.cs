/*
 * Holds static GUI state that other code writes (fades, chat, visited rooms, fps switch) and draws
 * the HUD from it. Update runs the timers each frame. OnGUI then draws, in order, the screen fade,
 * fps, player stats, world timer, room map, chat and game over text. SetVisitedLevels must be
 * called after the visited sets change, because OnGUI draws only the string it built.
 */
using System.Collections.Generic;
using UnityEngine;

public class IngameGui : MonoBehaviour
{
	public static Color ScreenFadeColor = Color.black;
	public static float LevelLoadFade = 0;
	public static float GameOverFade = 0;
	/// <summary>
	/// A negative width means not yet measured: OnGUI sizes the rect to the first stats text it
	/// draws and keeps that size afterwards.
	/// </summary>
	public static Rect PlayerStats_Rect = new Rect(0, 0, -1, 0);
	public static string FullChat = string.Empty;
	public static float ChatFade = 0;
	public static HashSet<Vector2> LevelArray_Visited_Hash = new HashSet<Vector2>();
	public static HashSet<Vector2> LevelArray_SomeSecretTaken_Hash = new HashSet<Vector2>();
	public static string VisitedLevelsMap = string.Empty;
	public static float GuiScale = 1;
	public static bool ShowFps = false;
	public Texture whitePixel;
	float Fps = 0;

	// The map of the rooms: 'O' visited, '$' visited with its secret taken, one row a Level_Pos.y.
	public static void SetVisitedLevels()
	{
		VisitedLevelsMap = string.Empty;
		if (LevelArray_Visited_Hash.Count == 0) return;

		float MinX = 9999, MaxX = -9999, MinY = 9999, MaxY = -9999;
		foreach (Vector2 Level in LevelArray_Visited_Hash)
		{
			MinX = Mathf.Min(MinX, Level.x); MaxX = Mathf.Max(MaxX, Level.x);
			MinY = Mathf.Min(MinY, Level.y); MaxY = Mathf.Max(MaxY, Level.y);
		}
		// Rows run from the highest y down and cells left to right: visited {(0,0),(1,0),(1,1)}
		// with the secret of (1,1) taken gives rows ".$" and "OO". Coordinates must be whole
		// numbers, because the loops step by 1.
		for (float y = MaxY; y >= MinY; y--)
		{
			if (VisitedLevelsMap != string.Empty) VisitedLevelsMap += "\n";
			for (float x = MinX; x <= MaxX; x++)
			{
				Vector2 Level = new Vector2(x, y);
				if (!LevelArray_Visited_Hash.Contains(Level))
				{
					VisitedLevelsMap += ".";
				}
				else if (LevelArray_SomeSecretTaken_Hash.Contains(Level))
				{
					VisitedLevelsMap += "$";
				}
				else
				{
					VisitedLevelsMap += "O";
				}
			}
		}
	}

	void Update()
	{
		LevelLoadFade = Mathf.Max(0, LevelLoadFade - Time.deltaTime);
		ChatFade = Mathf.Max(0, ChatFade - Time.deltaTime);
		if (MainNetwork.AllPlayersDead)
		{
			// Counts seconds since all players died and drops to 0 as soon as one lives, so the
			// game over text fades in anew each time.
			GameOverFade += Time.deltaTime;
		}
		else
		{
			GameOverFade = 0;
		}
		// Smooths fps by 10% a frame; a zero deltaTime is skipped to avoid dividing by zero.
		if (Time.deltaTime > 0) Fps = Mathf.Lerp(Fps, 1f / Time.deltaTime, 0.1f);
	}

	void OnGUI()
	{
		if (LevelLoadFade > 0)
		{
			GUI.color = new Color(ScreenFadeColor.r, ScreenFadeColor.g, ScreenFadeColor.b, Mathf.Clamp01(LevelLoadFade));
			GUI.DrawTexture(new Rect(0, 0, Screen.width, Screen.height), whitePixel, ScaleMode.StretchToFill);
		}
		GUI.color = Color.white;
		GUI.skin.label.fontSize = Mathf.RoundToInt(25 * GuiScale);

		if (ShowFps)
		{
			GUI.Label(new Rect(Screen.width - 150, 10, 140, 30), "FPS: " + Mathf.RoundToInt(Fps));
		}

		// Everything below needs a loaded level and a local player.
		if (LevelMaster.Level_ID == -1 || MainNetwork.MyPlayerScript == null) return;

		PlayerStats _PlayerStats = MainNetwork.MyPlayerScript._PlayerStats;
		string StatsText = _PlayerStats.FullPlayerStats;
		// The new stats show for 5.5 seconds after ShowNewStatsTime.
		if (Time.time - _PlayerStats.ShowNewStatsTime < 5.5f)
		{
			StatsText = _PlayerStats.FullPlayerStats_New;
		}
		if (PlayerStats_Rect.width < 0)
		{
			Vector2 Size = GUI.skin.label.CalcSize(new GUIContent(StatsText));
			PlayerStats_Rect = new Rect(10, 10, Size.x, Size.y);
		}
		GUI.Label(PlayerStats_Rect, StatsText);

		if (MainNetwork.WorldTimer != string.Empty)
		{
			GUI.Label(new Rect(Screen.width / 2 - 50, 10, 100, 30), MainNetwork.WorldTimer);
		}

		if (VisitedLevelsMap != string.Empty)
		{
			GUI.Label(new Rect(Screen.width - 200, 50, 190, 200), VisitedLevelsMap);
		}

		if (ChatFade > 0 && FullChat != string.Empty)
		{
			GUI.color = new Color(1, 1, 1, Mathf.Clamp01(ChatFade));
			GUI.Label(new Rect(10, Screen.height - 300, 600, 290), FullChat);
			GUI.color = Color.white;
		}

		if (MainNetwork.AllPlayersDead && GameOverFade > 0)
		{
			GUI.color = new Color(1, 1, 1, Mathf.Clamp01(GameOverFade));
			string GameOverText = "GAME OVER\nlevels advanced: " + PlayerPrefs.GetInt("LevelsAdvanced") + "  enemies defeated: " + PlayerPrefs.GetInt("EnemiesDefeated")
				+ "  coins collected: " + PlayerPrefs.GetInt("CoinsCollected") + "  items: " + PlayerPrefs.GetInt("ItemsAquired");
			// The restart hint appears only after 2 seconds and only on the master client.
			if (GameOverFade > 2 && PhotonNetwork.isMasterClient) GameOverText += "\npress confirm to restart";
			GUI.Label(new Rect(Screen.width / 2 - 400, Screen.height / 2 - 100, 800, 200), GameOverText);
			GUI.color = Color.white;
		}
	}
}
