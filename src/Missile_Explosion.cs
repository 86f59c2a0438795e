/*
 * Plays a one-shot hit flash. Start pulls the effect 10 units toward -z, tints the mesh and sparks
 * with _Color, adds crit particles when DoCrit is set and schedules destruction after 4 s. Update
 * shrinks the flash from 2.5 × ExploSize down to zero.
 */
using UnityEngine;

public class Missile_Explosion : MonoBehaviour
{
	public Color _Color;
	public Transform _Player;
	private Transform _Transform;
	public Transform Explo_Transform;
	private Renderer Explo_Renderer;
	private float ExploSpeed = 1;
	public float ExploSize = 1;
	public ParticleSystem ParticleSparks;
	public ParticleSystem ParticleCrit;
	public bool DoCrit;
	public Color _ColorCrit;

	void Start ()
	{
		_Transform = transform;
		_Transform.position = new Vector3(_Transform.position.x, _Transform.position.y, _Transform.position.z - 10f);
		Explo_Renderer = Explo_Transform.GetComponent<Renderer>();
		Explo_Renderer.material.color = _Color;
		ParticleSparks.startColor = _Color;
		ParticleSparks.Play();
		if(DoCrit)
		{
			ParticleCrit.startColor = _ColorCrit;
			ParticleCrit.Play();
		}

		Destroy(gameObject, 4f);
	}
	
	void Update ()
	{
		// Falls by 7 per second, so the flash collapses in about 0.14 s.
		ExploSpeed = ExploSpeed - Time.deltaTime * 7;
		if(ExploSpeed <= 0)
		{
			ExploSpeed = 0;
		}
		Explo_Transform.localScale = Vector3.one * 2.5f * ExploSize * ExploSpeed;
	}
}
