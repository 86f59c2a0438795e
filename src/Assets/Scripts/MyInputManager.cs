/*
 * Each frame, reads the keyboard, and on mobile the on-screen joystick, into slot 0 of the static
 * input arrays; the other slots are not written here.
 */
using UnityEngine;

public class MyInputManager : MonoBehaviour
{
	public static int[] PlayerInputType = new int[] { 0, 1, 1, 1 };
	public static Vector2[] Input_MoveDir = new Vector2[4];
	public static bool Input_Menu = false;
	public static bool[] Input_DropCoinsDown = new bool[4];
	public static bool[] Input_ConfirmDown = new bool[4];

	void Update()
	{
		// Opposite keys cancel: Left with Right gives x 0.
		Vector2 MoveDir = Vector2.zero;
		if (Input.GetKey(KeyCode.LeftArrow) || Input.GetKey(KeyCode.A)) MoveDir.x -= 1;
		if (Input.GetKey(KeyCode.RightArrow) || Input.GetKey(KeyCode.D)) MoveDir.x += 1;
		if (Input.GetKey(KeyCode.UpArrow) || Input.GetKey(KeyCode.W)) MoveDir.y += 1;
		if (Input.GetKey(KeyCode.DownArrow) || Input.GetKey(KeyCode.S)) MoveDir.y -= 1;

		bool ConfirmDown = Input.GetKeyDown(KeyCode.Return) || Input.GetKeyDown(KeyCode.Space);
		// Down or S both moves down and, on the frame it is pressed, drops coins.
		bool DropCoinsDown = Input.GetKeyDown(KeyCode.DownArrow) || Input.GetKeyDown(KeyCode.S);

		if (Application.isMobilePlatform)
		{
			// On mobile the joystick value replaces the keyboard x; y still comes from the keys.
			MoveDir.x = MobileJoystick.JoystickVal;
			ConfirmDown = ConfirmDown || MobileJoystick.Joystick_JumpDown;
		}

		Input_MoveDir[0] = MoveDir;
		Input_ConfirmDown[0] = ConfirmDown;
		Input_DropCoinsDown[0] = DropCoinsDown;
		Input_Menu = Input.GetKeyDown(KeyCode.JoystickButton7);
	}
}
