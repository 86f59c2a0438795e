using UnityEngine;

public class Explosion : MonoBehaviour
{
	public float Size = 1;
	public Color _Color = Color.white;
	public float Dmg = 1;
	public bool PlaySound = true;
	public float AudioPitch = 1;
	public bool isMine = false;
	public GameObject DmgRange;
	public Renderer _Renderer;
	public AudioSource _AudioSource;

	void Start()
	{
		transform.localScale = Vector3.one * Size;
		_Renderer.material.color = _Color;

		if (PlaySound)
		{
			_AudioSource.pitch = AudioPitch;
			_AudioSource.Play();
		}

		if (isMine && DmgRange != null)
		{
			foreach (Collider Col in Physics.OverlapSphere(transform.position, Size, LayerMask.GetMask("EnemyHitBox")))
			{
				EnemyVars _EnemyVars = Col.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
				_EnemyVars.DoHitEffect();
				_EnemyVars.DealDamage(Dmg);
			}
		}

		Destroy(gameObject, 2);
	}
}
