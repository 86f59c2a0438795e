/*
 * Keeps the orthographic camera 50 units behind the local player on z and adds a slide offset that
 * eases back to zero, plus a random shake while Shake_Timer runs. The statics let other scripts
 * reach the camera.
 */
using System.Collections;
using UnityEngine;

public class Cam : MonoBehaviour
{
	public static Camera _Camera;
	public static Cam _Cam_Script;
	public static float minOrthographicSize = 36;
	public static Behaviour _Blur;
	public static float Shake_Timer = 0;
	public static float Shake_Intensity = 0;
	public Behaviour Blur;
	Vector3 SlideOffset = Vector3.zero;

	void Awake()
	{
		_Camera = GetComponent<Camera>();
		_Cam_Script = this;
		_Blur = Blur;
	}

	void Update()
	{
		_Camera.orthographicSize = minOrthographicSize;
	}

	void LateUpdate()
	{
		// Lerp by deltaTime·5: at 60 fps each frame keeps about 92% of the offset.
		SlideOffset = Vector3.Lerp(SlideOffset, Vector3.zero, Time.deltaTime * 5);

		Vector3 Shake = Vector3.zero;
		if (Shake_Timer > 0)
		{
			Shake_Timer -= Time.deltaTime;
			Shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0) * Shake_Intensity;
		}

		if (MainNetwork.MyPlayer != null)
		{
			transform.position = new Vector3(MainNetwork.MyPlayer.position.x, MainNetwork.MyPlayer.position.y, MainNetwork.MyPlayer.position.z - 50) + SlideOffset + Shake;
		}
	}

	// Fades out, moves my player to that place in the other room, takes its colour, slides in from that direction.
	public IEnumerator CamFade(Vector3 _Pos, Color _Color, Vector3 _Dir)
	{
		IngameGui.ScreenFadeColor = Color.black;
		IngameGui.LevelLoadFade = 1;
		yield return new WaitForSeconds(0.3f);

		if (MainNetwork.MyPlayerPhotonView != null)
		{
			MainNetwork.MyPlayerPhotonView.RPC("DoTeleportTo", PhotonTargets.All, _Pos);
		}
		_Camera.backgroundColor = _Color;
		// The offset starts 20 units against _Dir, so the view slides in along it.
		SlideOffset = -_Dir * 20;
		yield return new WaitForSeconds(0.3f);

		Portal.PlayerIsPorting_Fade = false;
	}
}
