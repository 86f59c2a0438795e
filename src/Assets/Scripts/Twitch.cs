using System.Collections;
using UnityEngine;

public class Twitch : MonoBehaviour
{
	public static bool IsActive = false;

	// The viewers' extra enemies: one more of each enemy of the room's current wave, at a spawn point.
	public static void AddMoreEnemies(int Zpos)
	{
		LevelSettings _LevelSettings = (LevelSettings)LevelMaster._LevelSettings_Hash[Zpos];
		if (_LevelSettings == null || _LevelSettings.EnemyWave < 0 || _LevelSettings.EnemyWave >= _LevelSettings.EnemyList.Count || _LevelSettings.EnemySpawnPoints.Count == 0)
		{
			return;
		}

		foreach (Hashtable EnemyHash in _LevelSettings.EnemyList[_LevelSettings.EnemyWave])
		{
			Vector2 SpawnPoint = _LevelSettings.EnemySpawnPoints[Random.Range(0, _LevelSettings.EnemySpawnPoints.Count)];
			PhotonNetwork.InstantiateSceneObject((string)EnemyHash["Name"], new Vector3(SpawnPoint.x, SpawnPoint.y, Zpos), Quaternion.identity, 0, new object[] { "SpawnDelay:3" });
		}
	}
}
