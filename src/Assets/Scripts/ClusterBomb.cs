/*
 * A thrown bomb that starts at Dir × Speed and falls under gravity. It explodes when a ray along
 * its next step hits Default or EnemyHitBox, or after 1.5 seconds.
 */
using System.Collections.Generic;
using System.Globalization;
using UnityEngine;

public class ClusterBomb : MonoBehaviour
{
	public int PlayerID;
	public bool isMine = false;
	public float Speed = 6;
	public float Gravity = 15;
	public Vector3 Dir = Vector3.up;
	public float Size = 1;
	public float Damage = 2;
	Vector3 Velocity;
	float LifeTime = 0;

	void Start()
	{
		Velocity = Dir.normalized * Speed;
	}

	void Update()
	{
		if (MainNetwork.GamePaused) return;

		Velocity += Vector3.down * Gravity * Time.deltaTime;
		Vector3 Move = Velocity * Time.deltaTime;
		LifeTime += Time.deltaTime;

		RaycastHit hit;
		// The ray reaches 0.3 past the step, so a surface just ahead counts as a hit.
		if (Physics.Raycast(transform.position, Move, out hit, Move.magnitude + 0.3f, LayerMask.GetMask("Default", "EnemyHitBox")) || LifeTime >= 1.5f)
		{
			// Only the owner's copy sends DoExplodeNew, with double Size and the flag
			// DontDoClusterBombs. Every copy destroys itself.
			if (isMine)
			{
				List<string> SendData = new List<string>();
				// Invariant culture keeps the decimal point, as in "2.5", the same on every
				// machine.
				SendData.Add("Size:" + (2 * Size).ToString(CultureInfo.InvariantCulture));
				SendData.Add("Dmg:" + Damage.ToString(CultureInfo.InvariantCulture));
				SendData.Add("DontDoClusterBombs");
				MainNetwork._PhotonView.RPC("DoExplodeNew", PhotonTargets.All, PlayerID, transform.position, SendData.ToArray());
			}
			Destroy(gameObject);
			return;
		}
		transform.position += Move;
	}
}
