/*
 * A spark tinted by its hue flies at 60 units per second toward the enemy view EnemyID. It hits
 * once within 0.5 units or after one second: every copy flashes the enemy, and only the owner's
 * copy deals 1.5 damage.
 */
using UnityEngine;

public class ElectricShots : MonoBehaviour
{
	public int EnemyID;
	public bool isMine = false;
	public float HSV;
	public Renderer _Renderer;
	float Timer = 0;

	void Start()
	{
		_Renderer.material.color = Color.HSVToRGB(HSV, 0.5f, 1);
	}

	void Update()
	{
		PhotonView Enemy = PhotonView.Find(EnemyID);
		// If the target view no longer exists, the spark just disappears.
		if (Enemy == null)
		{
			Destroy(gameObject);
			return;
		}

		transform.position = Vector3.MoveTowards(transform.position, Enemy.transform.position, 60 * Time.deltaTime);
		Timer += Time.deltaTime;
		if (Vector3.Distance(transform.position, Enemy.transform.position) < 0.5f || Timer >= 1)
		{
			EnemyVars _EnemyVars = Enemy.GetComponent<EnemyVars>();
			_EnemyVars.DoHitEffect();
			if (isMine)
			{
				_EnemyVars.DealDamage(1.5f);
			}
			Destroy(gameObject);
		}
	}
}
