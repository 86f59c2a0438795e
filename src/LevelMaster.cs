/*
 * Keeps the locally built level in step with the Photon room's custom properties, and animates the
 * shared block materials each frame. Awake caches this transform and loads four materials.
 * LateUpdate then forces a black fade while a load is in progress and scrolls and recolours the
 * materials from _LevelSettings. It also calls RemoveAll once a loaded level outlives the room
 * connection, and starts LoadLevel when the room's "Level" or "LevelIndex" differs from the local
 * one. OnPhotonCustomRoomPropertiesChanged repeats that check as soon as properties change.
 */
using System.Collections;
using System.Collections.Generic;

using ExitGames;
using ExitGames.Client.Photon;
using UnityEngine;

public partial class LevelMaster : MonoBehaviour
{
	public static int UnlockedMaxWorld = 0;
	public static int WinStreak = 0;
	/// <summary>
	/// -1 means no level is loaded; RemoveAll restores it and LateUpdate tears down only while it
	/// differs from -1.
	/// </summary>
	public static int Level_ID = -1;
	public static List<GameObject> LevelObjects = new List<GameObject>();
	public static List<GameObject> LocalLevelObjects = new List<GameObject>();
	/// <summary>
	/// Compared with the room's "LevelIndex"; the value 6 switches LateUpdate to cycling colours.
	/// </summary>
	public static int LevelIndex = -1;
	public static string ZoneName = string.Empty;
	public static Vector2 StartLevelPos = Vector2.zero;
	public static bool IsCurrentlyLoadingLevel = false;
	public static bool LoadSpecificLevel = false;
	public static Transform _Transform;
	public static LevelData _LevelData;
	public static LevelSettings _LevelSettings;
	public static System.Collections.Hashtable _LevelSettings_Hash = new System.Collections.Hashtable();
	public static List<Vector3> PlayerStartPoints = new List<Vector3>();

	public string Level_Name = string.Empty;
	public string line = string.Empty;
	public float Blocks_Speed = 1;
	public Vector2 Blocks_Dir = Vector2.zero;
	public float Blocks_Jiggle = 1;
	/// <summary>
	/// Only x and y accumulate, frame by frame, without any wrap.
	/// </summary>
	Vector4 Blocks_temp_Vector4 = new Vector4(0, 0, 0, 0);
	public float BG_Blocks_Speed = 1;
	public Vector2 BG_Blocks_Dir = Vector2.zero;
	public float BG_Blocks_Jiggle = 1;
	Vector4 BG_Blocks_temp_Vector4 = new Vector4(0, 0, 0, 0);
	public float Lava_Blocks_Speed = 1;
	public Vector2 Lava_Blocks_Dir = Vector2.zero;
	public float Lava_Blocks_Jiggle = 1;
	Vector4 Lava_Blocks_temp_Vector4 = new Vector4(0, 0, 0, 0);
	public static Material Blocks;
	public Color Blocks_Color;
	public static Material OutlineBlocks;
	public static Material BG_Blocks;
	public Color BG_Blocks_Color;
	public static Material Lava_Blocks;
	public Color Lava_Blocks_Color;
	public Color Cam_Color;
	public float bla = 1;

	void Awake()
	{
		_Transform = transform;
		// An `as` cast gives null if the asset is missing or not a Material, and LateUpdate would
		// then fail on the first SetVector.
		Blocks = Resources.Load("Materials/Blocks") as Material;
		BG_Blocks = Resources.Load("Materials/BG_Blocks") as Material;
		Lava_Blocks = Resources.Load("Materials/Lava_Blocks") as Material;
		OutlineBlocks = Resources.Load("Materials/OutlineBlocks") as Material;
	}

	void LateUpdate()
	{
		if (IsCurrentlyLoadingLevel)
		{
			IngameGui.ScreenFadeColor = Color.black;
			IngameGui.LevelLoadFade = 1.5f;
		}

		if (_LevelSettings != null)
		{
			// With Dir (1,0), Speed 2 and deltaTime 0.02, x grows by 0.04 per frame, so the scroll
			// rate does not depend on frame rate.
			Blocks_temp_Vector4.x += Blocks_Dir.x * Blocks_Speed * Time.deltaTime;
			Blocks_temp_Vector4.y += Blocks_Dir.y * Blocks_Speed * Time.deltaTime;
			Blocks.SetVector("_jiggleVal", Blocks_temp_Vector4);
			Blocks.SetFloat("_jiggle", Blocks_Jiggle);
			Blocks.SetColor("_MainColor", _LevelSettings.Blocks_Color);
			BG_Blocks_temp_Vector4.x += BG_Blocks_Dir.x * BG_Blocks_Speed * Time.deltaTime;
			BG_Blocks_temp_Vector4.y += BG_Blocks_Dir.y * BG_Blocks_Speed * Time.deltaTime;
			BG_Blocks.SetVector("_jiggleVal", BG_Blocks_temp_Vector4);
			BG_Blocks.SetFloat("_jiggle", BG_Blocks_Jiggle);
			BG_Blocks.SetColor("_MainColor", _LevelSettings.BG_Blocks_Color);
			Lava_Blocks_temp_Vector4.x += Lava_Blocks_Dir.x * Lava_Blocks_Speed * Time.deltaTime;
			Lava_Blocks_temp_Vector4.y += Lava_Blocks_Dir.y * Lava_Blocks_Speed * Time.deltaTime;
			Lava_Blocks.SetVector("_jiggleVal", Lava_Blocks_temp_Vector4);
			Lava_Blocks.SetFloat("_jiggle", Lava_Blocks_Jiggle);
			Lava_Blocks.SetColor("_MainColor", _LevelSettings.Lava_Blocks_Color);

			// Multiplying by 0.3 scales every channel, alpha included: (1,0.5,0,1) becomes
			// (0.3,0.15,0,0.3).
			OutlineBlocks.SetColor("_ASEOutlineColor", _LevelSettings.Blocks_Color * 0.3f);

			Cam._Camera.backgroundColor = _LevelSettings.Cam_Color;
		}

		// After RemoveAll sets Level_ID to -1, this fires only once per disconnect.
		if (Level_ID != -1)
			if (PhotonNetwork.connectionStateDetailed != ClientState.Joined)
			{
				RemoveAll();
			}

		if (PhotonNetwork.connectionStateDetailed == ClientState.Joined)
		{
			if (!IsCurrentlyLoadingLevel)
			{
				// The stored values are cast straight to int. The second branch reloads the same
				// level when only its index changed.
				if (PhotonNetwork.room.CustomProperties.ContainsKey("Level") && (int)PhotonNetwork.room.CustomProperties["Level"] != Level_ID)
				{
					StartCoroutine(LoadLevel((int)PhotonNetwork.room.CustomProperties["Level"]));
				}
				else if (PhotonNetwork.room.CustomProperties.ContainsKey("LevelIndex") && (int)PhotonNetwork.room.CustomProperties["LevelIndex"] != LevelIndex && PhotonNetwork.room.CustomProperties.ContainsKey("Level"))
				{
					StartCoroutine(LoadLevel((int)PhotonNetwork.room.CustomProperties["Level"]));
				}
			}
		}

		// Runs after the colours above and overwrites them. The background hue repeats every
		// 1/0.03 ≈ 33.3 s, the blocks every 20 s starting half a turn away, and the outline is
		// made fully transparent.
		if (_LevelSettings != null && LevelIndex == 6)
		{
			Cam._Camera.backgroundColor = Color.HSVToRGB(Mathf.Repeat(Time.time * 0.03f, 1), 1, 0.3f);
			Blocks.SetColor("_MainColor", Color.HSVToRGB(Mathf.Repeat(Time.time * 0.05f + 0.5f, 1), 1, 1));
			BG_Blocks.SetColor("_MainColor", Color.HSVToRGB(Mathf.Repeat(Time.time * 0.05f + 0.5f, 1), 0.5f, 0.5f));
			OutlineBlocks.SetColor("_ASEOutlineColor", Color.white * 0f);

			if (_LevelSettings.Event == "Final4")
			{
				// t runs from -2 to 1. Color.Lerp clamps t to [0,1], so the colour blends toward
				// white times bla only in the top third of each ping-pong.
				Cam._Camera.backgroundColor = Color.Lerp(Color.HSVToRGB(Mathf.Repeat(Time.time * 0.3f, 1), 0.7f, 0.3f), Color.white * bla, -2 + Mathf.PingPong(Time.time * 0.5f, 1) * 3);
			}
		}
	}

	void OnPhotonCustomRoomPropertiesChanged(ExitGames.Client.Photon.Hashtable propertiesThatChanged)
	{
		// Same rule as in LateUpdate, guarded by the same flag so a load already in progress is
		// not restarted.
		if (!IsCurrentlyLoadingLevel)
		{
			if (PhotonNetwork.room.CustomProperties.ContainsKey("Level") && (int)PhotonNetwork.room.CustomProperties["Level"] != Level_ID)
			{
				StartCoroutine(LoadLevel((int)PhotonNetwork.room.CustomProperties["Level"]));
			}
			else if (PhotonNetwork.room.CustomProperties.ContainsKey("LevelIndex") && (int)PhotonNetwork.room.CustomProperties["LevelIndex"] != LevelIndex && PhotonNetwork.room.CustomProperties.ContainsKey("Level"))
			{
				StartCoroutine(LoadLevel((int)PhotonNetwork.room.CustomProperties["Level"]));
			}
		}
	}

	public void RemoveAll()
	{
		print("RemoveAll");
		Level_ID = -1;
		LevelIndex = -1;
		ItemList.InitItemList();
		foreach (MyFunctions.PlayerComponents _PlayerComponents in MainNetwork.PlayersComponents)
		{
			// Only this client's own players are destroyed over the network; everyone else's
			// copies are removed locally below.
			if (_PlayerComponents != null && _PlayerComponents._PhotonView.isMine)
			{
				PhotonNetwork.Destroy(_PlayerComponents._Transform.gameObject);
			}
		}
		// DestroyImmediate detaches the child at once, so childCount drops and index 0 is always
		// the next one.
		while (MainNetwork._Players.childCount > 0)
		{
			DestroyImmediate(MainNetwork._Players.GetChild(0).gameObject);
		}
		foreach (GameObject _GameObject in LevelObjects)
		{
			if (_GameObject != null)
			{
				if (_GameObject.GetComponent<EnemyVars>())
				{
					// The enemy's death effect is switched off before the enemy is destroyed as
					// part of the teardown.
					_GameObject.GetComponent<EnemyVars>().DisableDeathEffect = true;
				}

				DestroyImmediate(_GameObject);
			}
		}
		// Destroyed and null entries alike are dropped, leaving the list empty for the next load.
		LevelObjects.Clear();
		foreach (GameObject _GameObject in LocalLevelObjects)
		{
			if (_GameObject != null)
				DestroyImmediate(_GameObject);
		}
		LocalLevelObjects.Clear();
		while (_Transform.childCount > 0)
		{
			DestroyImmediate(_Transform.GetChild(0).gameObject);
		}
	}
}
