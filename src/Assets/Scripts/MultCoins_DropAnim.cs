/*
 * Moves the object toward Target at 30 units a second and destroys it once it is within 0.1.
 */
using UnityEngine;

public class MultCoins_DropAnim : MonoBehaviour
{
	public Vector3 Target;

	void Update()
	{
		transform.position = Vector3.MoveTowards(transform.position, Target, 30 * Time.deltaTime);
		if (Vector3.Distance(transform.position, Target) < 0.1f)
		{
			Destroy(gameObject);
		}
	}
}
