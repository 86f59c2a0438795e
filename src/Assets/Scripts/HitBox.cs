/*
 * Links an enemy hit-box collider to its enemy; Explosion follows Enemy to EnemyVars.
 */
using UnityEngine;

public class HitBox : MonoBehaviour
{
	public Transform Enemy;
}
