/*
 * Floats its object up at 3 × PushUp units per second and destroys it after three seconds.
 */
using UnityEngine;

public class ChatMsg : MonoBehaviour
{
	public float PushUp = 1;
	float LifeTime = 0;

	void Update()
	{
		LifeTime += Time.deltaTime;
		transform.position += Vector3.up * PushUp * 3 * Time.deltaTime;
		if (LifeTime >= 3)
		{
			Destroy(gameObject);
		}
	}
}
