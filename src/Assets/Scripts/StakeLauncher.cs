/*
 * Bleeds its enemy once a second for three ticks, dealing half Damage only where isMine is set. It
 * halts while the game is paused and destroys itself when done or when its enemy or parent is
 * gone.
 */
using UnityEngine;

public class StakeLauncher : MonoBehaviour
{
	public bool isMine = false;
	public EnemyVars _EnemyVars;
	public float Damage = 1;
	public Vector3 _DefaultScale;
	public Transform _Parent;
	float BleedTimer = 0;
	int BleedsLeft = 3;

	void Update()
	{
		if (MainNetwork.GamePaused) return;

		if (_EnemyVars == null || _Parent == null || BleedsLeft <= 0)
		{
			Destroy(gameObject);
			return;
		}

		BleedTimer += Time.deltaTime;
		if (BleedTimer >= 1)
		{
			BleedTimer = 0;
			BleedsLeft--;
			_EnemyVars.DoHitEffect();
			if (isMine)
			{
				_EnemyVars.DealDamage(Damage * 0.5f);
			}
		}
	}
}
