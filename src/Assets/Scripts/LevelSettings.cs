/*
 * Per-room state that BuildRoom adds to each room object: colours, position, bounds, portals, and
 * data for enemy waves, rewards and the room timer.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class LevelSettings : MonoBehaviour
{
	public Color Blocks_Color;
	public Color BG_Blocks_Color;
	public Color Lava_Blocks_Color;
	public Color Cam_Color;
	public string Event = string.Empty;
	public string Glitch = string.Empty;
	public int Zpos;
	public Vector2 Level_Pos;
	public Bounds LevelBounds;
	public Transform Portal;
	public Transform Portal_Boss;

	/// <summary>
	/// The outer index is the wave. Hashtable here is System.Collections.Hashtable, and BuildRoom
	/// fills each entry with Name, EnemyID, Pos and GameObject.
	/// </summary>
	public List<List<Hashtable>> EnemyList = new List<List<Hashtable>>();
	public int EnemyWave = -1;
	public int EnemyCount = 0;
	public int DoSpawnNextWave = 0;
	public bool DontAutoSpawnEnemies = false;
	public List<Vector2> EnemySpawnPoints = new List<Vector2>();
	public List<Hashtable> RewardsList = new List<Hashtable>();
	public bool RewardsSpawned = false;
	public bool IsSpecialRoom = false;

	public bool StartTimeSet = false;
	public bool EndTimeSet = false;
	public float RoomTimer = 0;
}
