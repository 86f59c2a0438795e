/*
 * Moves the effect toward _To at 40 units a second and destroys it once it is within 0.1.
 */
using UnityEngine;

public class MagicStickEffect : MonoBehaviour
{
	public Vector3 _To;

	void Update()
	{
		transform.position = Vector3.MoveTowards(transform.position, _To, 40 * Time.deltaTime);
		if (Vector3.Distance(transform.position, _To) < 0.1f)
		{
			Destroy(gameObject);
		}
	}
}
