/*
 * Drives an on-screen joystick on mobile only: touches on the left half of the screen steer and
 * touches on the right half jump. Each frame it recenters the base when the screen size changes
 * and places the pad under the left-half touch, clamped to 7 units. It publishes the horizontal
 * offset and jump edges through static fields.
 */
using UnityEngine;

public class MobileJoystick : MonoBehaviour
{
    public static float JoystickVal = 0;
	private int OldScreenWidth;
	private int OldScreenHeight;
	public Camera _MainCamera;
	public Transform Joystick;
	public Transform JoystickPad;
	public static bool Joystick_JumpDown;
	public static bool Joystick_JumpUp;
	private Vector2 Center;

	void Start ()
	{
		if(!Application.isMobilePlatform)
		{
			Destroy(gameObject);		
		}
	}

	void Update ()
	{
		if(OldScreenWidth != Screen.width || OldScreenHeight != Screen.height)
		{
			OldScreenWidth = Screen.width;
			OldScreenHeight = Screen.height;
			// The base sits at 15% of the width and 20% of the height; e.g. 1920×1080 gives (288,
			// 216) pixels.
			Center = new Vector2(Mathf.RoundToInt(Screen.width * .15f), Mathf.RoundToInt(Screen.height * .2f));
			Vector3 newpos = _MainCamera.ScreenToWorldPoint(new Vector3(Center.x, Center.y, 10));
			Joystick.transform.position = new Vector3(newpos.x, newpos.y, Joystick.transform.position.z);
		}

		// Jump flags are per-frame edges, cleared before touches are read.
		Joystick_JumpDown = false;
		Joystick_JumpUp = false;
		
		Vector2 NewPos = new Vector2(0, 0);

		for(int i = 0; i < Input.touchCount; i++)
		{
			// With several left-half touches, the last one in touch order wins.
			if(Input.GetTouch(i).position.x < Screen.width / 2)
			{
				NewPos = Input.GetTouch(i).position;
			}
			else
			{
				if(Input.GetTouch(i).phase == TouchPhase.Began)
				{
					Joystick_JumpDown = true;
				}
				if(Input.GetTouch(i).phase == TouchPhase.Ended)
				{
					Joystick_JumpUp = true;
				}
			}
		}
        

		// With no left touch, or one exactly at pixel (0,0), the pad returns to center.
		if(NewPos.x == 0 && NewPos.y == 0)
		{
			NewPos = Center;		
		}

        Vector3 TouchPos = _MainCamera.ScreenToWorldPoint(new Vector3(NewPos.x, NewPos.y, 10));
		JoystickPad.position = new Vector3(TouchPos.x, TouchPos.y, JoystickPad.position.z);
		if(Vector3.Distance(Joystick.position, JoystickPad.position) > 7)
		{
			JoystickPad.position = Joystick.position + (JoystickPad.position - Joystick.position).normalized * 7;
		}

		// Dividing the offset by the 7-unit radius gives -1..1; e.g. 3.5 units right yields 0.5.
		JoystickVal = (JoystickPad.position.x - Joystick.position.x) / 7;
	}
}
