/*
 * Fades a shot out in 0.2 seconds: Fade falls 5 a second from 1 and sets alpha and Y/Z scale, then
 * the object is destroyed.
 */
using UnityEngine;

public class FastShots : MonoBehaviour
{
	public Color _Color = Color.white;
	public Renderer _Renderer;
	float Fade = 1;

	void Update()
	{
		Fade -= Time.deltaTime * 5;
		_Renderer.material.color = new Color(_Color.r, _Color.g, _Color.b, Mathf.Clamp01(Fade));
		transform.localScale = new Vector3(transform.localScale.x, 0.3f * Mathf.Clamp01(Fade), 0.3f * Mathf.Clamp01(Fade));
		if (Fade <= 0)
		{
			Destroy(gameObject);
		}
	}
}
