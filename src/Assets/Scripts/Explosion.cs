/*
 * Applies an explosion's look, sound and damage once in Start, then removes it after two seconds.
 * Enemy damage runs only where isMine is set. When DmgRange is set, team damage lowers the room
 * health property of this client's players.
 */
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

		if (isMine)
		{
			// Size is both the visual scale and the hit radius, so an enemy with two hit boxes in
			// range is hit twice.
			foreach (Collider Col in Physics.OverlapSphere(transform.position, Size, LayerMask.GetMask("EnemyHitBox")))
			{
				EnemyVars _EnemyVars = Col.GetComponent<HitBox>().Enemy.GetComponent<EnemyVars>();
				_EnemyVars.DoHitEffect();
				_EnemyVars.DealDamage(Dmg);
			}
		}

		// DmgRange hurts the team: each of this client's own players inside once ("ExplosiveLove" removes it)
		if (DmgRange != null)
		{
			foreach (MyFunctions.PlayerComponents PlayerComponent in MainNetwork.PlayersComponents)
			{
				if (PlayerComponent._PhotonView.isMine && PlayerComponent._Player.isDead == false && Vector2.Distance(PlayerComponent._Transform.position, transform.position) < Size && Mathf.Abs(PlayerComponent._Transform.position.z - transform.position.z) < 5)
				{
					ExitGames.Client.Photon.Hashtable hash = new ExitGames.Client.Photon.Hashtable();
					// Always takes exactly one health, whatever Dmg is.
					hash.Add(PlayerComponent._PhotonView.viewID + "Health", (int)PhotonNetwork.room.CustomProperties[PlayerComponent._PhotonView.viewID + "Health"] - 1);
					PhotonNetwork.room.SetCustomProperties(hash);
					PlayerComponent._Player.HasTakenDamage = true;
				}
			}
		}

		Destroy(gameObject, 2);
	}
}
