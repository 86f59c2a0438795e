/*
 * Draws an immediate-mode GUI menu, moves its selection with gamepad, keyboard and mouse input,
 * and handles Photon callbacks that update it. MyButton draws each labelled button, adds its
 * position key to AllButtons and returns which label was activated. GamepadMoveButton walks those
 * keys to move CurrentButton. Menu changes go through DoSwitchMenu, and FindCurrentButton with its
 * countdown lets callbacks reselect a button by its first label after a list changes. PingRegions
 * measures each region's ping over its own connection, disconnecting between regions.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public partial class MainMenu : MonoBehaviour {
	
	/// <summary>
	/// Moves CurrentButton one step in _dir over the position keys in AllButtons. A zero Vector2
	/// means no target, so nothing changes when no candidate is found or GamepadButtonRestrictToDir
	/// blocks the move.
	/// </summary>
	private void GamepadMoveButton(Vector2 _dir)
	{
		GamepadJustPressed = true;
		
		Vector2 MoveButtonDest = Vector2.zero;
		
		// Vertical moves. Screen y grows downward here, so Vector2.down (y < 0) looks for keys
		// with larger y. Example: current (100,300) with keys (100,400), (100,500) and (150,200):
		// only the first two share the column (x within 1), and the one nearest in y, (100,400),
		// is chosen.
		if (_dir == Vector2.up || _dir == Vector2.down)
		{
			List<Vector2> ListInLine = new List<Vector2>();
			
			foreach (Vector2 pTry in AllButtons)
			{
				if (pTry != CurrentButton && (Mathf.Abs(pTry.x - CurrentButton.x) <= 1))
				{
					if (_dir.y < 0 && pTry.y > CurrentButton.y || _dir.y > 0 && pTry.y < CurrentButton.y)
					ListInLine.Add(pTry);
				}
			}
			
			// When GamepadButtonFix is "fix1", the same-column search is skipped and the search
			// across all columns below is used instead.
			if (ListInLine.Count > 0 && GamepadButtonFix != "fix1")
			{
				// The far-away seed lets the first candidate win the first comparison. Because of
				// <=, a later candidate at equal distance replaces an earlier one.
				Vector2 ListMinDistance = -Vector2.one * 9999;
				
				foreach (Vector2 pTry in ListInLine)
				if (Mathf.Abs(pTry.y - CurrentButton.y) <= Mathf.Abs(ListMinDistance.y - CurrentButton.y))
				ListMinDistance = pTry;
				
				// Keys with y at or below zero are never taken as targets.
				if (ListMinDistance.y > 0)
				MoveButtonDest = ListMinDistance;
			}
			else
			{
				float CurrentDistance = 99999f;
				// Multiplying by the absolute _dir keeps only the y component, so distances are
				// pure vertical gaps and buttons in every column compete. Gaps of 10 or less are
				// ignored, and the angle test keeps only buttons on the side _dir points to.
				Vector2 PosA = new Vector2(CurrentButton.x*Mathf.Abs(_dir.x), CurrentButton.y * Mathf.Abs(_dir.y));
				
				foreach (Vector2 pTry in AllButtons)
				{
					if (pTry != CurrentButton)
					{
						Vector2 PosB = new Vector2(pTry.x*Mathf.Abs(_dir.x), pTry.y * Mathf.Abs(_dir.y));
						
						if (Vector2.Distance(PosA, PosB) < CurrentDistance && Vector2.Distance(PosA, PosB) > 10)
						{
							if (Vector2.Angle(_dir, (PosA - PosB).normalized) < 90)
							{
								CurrentDistance = Vector2.Distance(PosA, PosB);
								MoveButtonDest = pTry;
							}
						}
					}
				}
			}
			
			// Restricting to "X" discards any vertical result.
			if ( GamepadButtonRestrictToDir == "X")
			MoveButtonDest = Vector2.zero;
		}
		else
		{
			// Horizontal moves prefer buttons in the same row (y within 1) ahead of the current x.
			// Buttons in other rows ahead of it are the fallback.
			List<Vector2> ListInLine = new List<Vector2>();
			List<Vector2> ListInRow = new List<Vector2>();
			
			foreach (Vector2 pTry in AllButtons)
			{
				if (pTry != CurrentButton)
				{
					if (Mathf.Abs(pTry.y - CurrentButton.y) <= 1)
					{
						if (_dir.x > 0 && pTry.x > CurrentButton.x || _dir.x < 0 && pTry.x < CurrentButton.x)
						ListInLine.Add(pTry);
					}
					else
					{
						if (_dir.x > 0 && pTry.x > CurrentButton.x || _dir.x < 0 && pTry.x < CurrentButton.x)
						ListInRow.Add(pTry);
					}
				}
			}
			
			bool ListIsEmpty = false;
			Vector2 ListMinDistance = Vector2.zero;
			
			// Finds the nearest same-row key by x gap. The flag seeds ListMinDistance with the
			// first candidate, and ties go to the later one.
			foreach (Vector2 pTry in ListInLine)
			{
				if (!ListIsEmpty)
				{
					ListIsEmpty = true;
					ListMinDistance = pTry;
				}
				
				if (Mathf.Abs(pTry.x - CurrentButton.x) <= Mathf.Abs(ListMinDistance.x - CurrentButton.x))
				ListMinDistance = pTry;
			}
			
			// Runs only when the row is empty and picks the other-row key with the smallest y gap.
			// ListMinDistance is still zero here, so a candidate is taken only if its gap is no
			// larger than the absolute value of CurrentButton.y.
			if (ListInLine.Count <= 0)
			foreach (Vector2 pTry in ListInRow)
			if (Mathf.Abs(pTry.y - CurrentButton.y) <= Mathf.Abs(ListMinDistance.y - CurrentButton.y))
			ListMinDistance = pTry;
			
			// ListMinDistance still being zero means nothing was found.
			if (ListMinDistance.y > 0)
			MoveButtonDest = ListMinDistance;
			
			if (GamepadButtonRestrictToDir == "Y") MoveButtonDest = Vector2.zero;
		}
		
		if (MoveButtonDest != Vector2.zero)
		{
			// MapPlayerAnimScale is reset on every selection change, as it is on activation in
			// MyButton.
			CurrentButton = MoveButtonDest;
			MapPlayerAnimScale = 0f;
		}
	}
	
	//Button functions
	
	private int MyButton(Vector2[] _pos, string[] _text, int _size, Color _color, Vector2[] _align, bool _clickable)
	{
		// Stays -1 when nothing was activated. Otherwise it holds the activated label's index: 0
		// for the main label, 1 or 2 for side entries.
		int Clicked = -1;
		
		// Rounding x to the nearest 50 turns 127 into 150, while y is kept as is. Buttons with
		// equal keys share the selection.
		Vector2 ButtonPos = _pos[0]; //button key based on leftside pos
		ButtonPos.x = Mathf.Round(ButtonPos.x / 50) * 50;
		
		// Only clickable buttons enter AllButtons, so navigation never lands on disabled ones.
		// Contains keeps repeated draws from adding duplicates.
		if (!AllButtons.Contains(ButtonPos) && _clickable) AllButtons.Add(ButtonPos);
		
		LastButton = ButtonPos;
		
		//Last button rect for bounding area
		Bounds LastRect = new Bounds();
		
		GUI.skin.label.alignment = TextAnchor.MiddleCenter;
		
		// _align needs at least as many entries as _text, since _align[i] is read for every line.
		for (int i=0; i<_text.Length; i++)
		{
			GUI.skin.label.fontSize = _size;
			
			Vector2 TextSize = GUI.skin.label.CalcSize(new GUIContent(_text[i])); //size
			
			//Position line
			Vector2 Pos = Vector2.zero;
			
			if (i < _pos.Length)
			{
				// The offset is measured in the label's own size, so an align of -0.5 centres the
				// label on its position.
				Pos.x = _pos[i].x + TextSize.x * _align[i].x;
				Pos.y = _pos[i].y + TextSize.y * _align[i].y;
			}
			else ///this needed for the settings menu narrator button
			{
				Vector2 NextTextSize = GUI.skin.label.CalcSize(new GUIContent(_text[0])); //size
				
				// The extra line's centre sits (half the first label's width + 70) times
				// _align[i].x from _pos[0].x, on the first line's row.
				Pos.x = _pos[0].x - TextSize.x * 0.5f + (NextTextSize.x * 0.5f + 70) * _align[i].x;
				Pos.y = _pos[0].y + NextTextSize.y * _align[0].y + 0f;
			}
			
			Rect BoxRect = new Rect(Pos.x, Pos.y, TextSize.x, TextSize.y);
			
			// LastRect starts at the first line's top-left corner and grows to cover every line,
			// giving the area later stored in CurrentButtonRect.
			if (i == 0)
			LastRect = new Bounds(new Vector3(BoxRect.x, BoxRect.y, 0), new Vector3(0, 0, 0));
			
			LastRect.Encapsulate(new Vector3(BoxRect.x, BoxRect.y, 0));
			LastRect.Encapsulate(new Vector3(BoxRect.x + BoxRect.width, BoxRect.y + BoxRect.height, 0));
			
			// Side entries get a hit area 50 wider on each side. This runs after LastRect was
			// grown, so it changes clicking and highlighting but not the stored rectangle.
			if (i > 0)
			{
				BoxRect.x -= 50;
				BoxRect.width += 100;
			}
			
			//Drop shadow
			if (_color.a > 0) 
			{	
				// A fully transparent _color draws nothing, yet the button still registers,
				// hit-tests and can be clicked. The black copies offset by 5 in each direction
				// form the outline.
				GUI.color = new Color(0, 0, 0, 1);
				GUI.Label(new Rect(Pos.x-5, Pos.y+0, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+0, TextSize.x, TextSize.y), _text[i]);
				
				GUI.Label(new Rect(Pos.x+0, Pos.y-5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y-5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y-5, TextSize.x, TextSize.y), _text[i]);
				
				GUI.Label(new Rect(Pos.x+0, Pos.y+5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y+5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+5, TextSize.x, TextSize.y), _text[i]);
				
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 8 * (_size / 90f) + 5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y+1 + 8 * (_size / 90f) + 5, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+1 + 8 * (_size / 90f) + 5, TextSize.x, TextSize.y), _text[i]);
				
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 8 * (_size / 90f) + 4, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y+-4, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y+-3, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+-4, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+-3, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+5, Pos.y+1 + 8 * (_size / 90f) + 1, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x-5, Pos.y+1 + 8 * (_size / 90f) + 1, TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 8 * (_size / 90f) + 1, TextSize.x, TextSize.y), _text[i]);
			}
			
			// Input.mousePosition counts y from the bottom and GUI from the top, hence the flip.
			// The point is then scaled by 1/ry before it is tested against the rects.
			Vector2 MousePos = new Vector2(Input.mousePosition.x, Screen.height - Input.mousePosition.y);
			
			if (_color.a > 0) 
			{
				//Highlights
				GUI.color = new Color(0.2f, 0.2f, 0.2f, 1);
				
				// Hover only counts when PlayerInputType[0] is 0. The gamepad-selected button
				// highlights its first line only.
				if (BoxRect.Contains(MousePos * (1 / ry)) && MyInputManager.PlayerInputType[0] == 0 || CurrentButton == ButtonPos && i == 0)
				GUI.color = new Color(0.3f, 0.3f, 0.3f, 1);
				
				// Disabled buttons draw the raised layers at half the colour's brightness and the
				// face in the plain colour, ignoring hover.
				if (_clickable == false)
				GUI.color = _color - new Color(_color.r * 0.5f, _color.g * 0.5f, _color.b * 0.5f, 0);
				
				// Copies shifted down by 3 to 8 times _size/90 give the text a raised look under
				// the face drawn last.
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 8 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 7 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 6 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 5 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 4 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				GUI.Label(new Rect(Pos.x+0, Pos.y+1 + 3 * (_size / 90f), TextSize.x, TextSize.y), _text[i]);
				
				GUI.color = _color;
				
				if (BoxRect.Contains(MousePos * (1 / ry)) && MyInputManager.PlayerInputType[0] == 0 || CurrentButton == ButtonPos && i == 0)
				GUI.color = new Color(0.97f, 0.97f, 0.97f, 1f);
				
				if (_clickable == false)
				GUI.color = _color;
				
				GUI.Label(new Rect(Pos.x, Pos.y, TextSize.x, TextSize.y), _text[i]);
			}
			
			//Get click index
			if (BoxRect.Contains(MousePos * (1 / ry)) && MyInputManager.PlayerInputType[0] == 0 && Input.GetMouseButtonUp(0) && (_pos.Length == 1 || i > 0) && !MouseClicked && _clickable) 
			{
				// A mouse click needs the button released inside the box. With several positions,
				// only side entries (i > 0) react, so a selector's middle label is not a click
				// target. MouseClicked stops a second button from taking the same release.
				MouseClicked = true;
				Clicked = i;
				MapPlayerAnimScale = 0;
			}
		}
		
		// Restores the shared label alignment changed above, so later GUI calls are unaffected.
		GUI.skin.label.alignment = TextAnchor.UpperLeft;
		
		//Gamepad input
		if (CurrentButton == ButtonPos && GamepadButtonForward) 
		{
			// Consuming the flag keeps it from reaching another button in the same pass.
			GamepadButtonForward = false;
			Clicked = 0;
			MapPlayerAnimScale = 0;
		}
		
		// Backward and Escape act on any button whose first label contains "back" in any case,
		// whether or not it is selected. Backward is consumed by the first such button drawn,
		// while Escape is gated by MouseClicked.
		if (GamepadButtonBackward && _text [0].ToLower ().Contains ("back")) 
		{
			GamepadButtonBackward = false;
			Clicked = 0;
			MapPlayerAnimScale = 0;
		}
		
		if (Input.GetKeyDown(KeyCode.Escape) && _text[0].ToLower().Contains("back") && !MouseClicked)  /// NOTE: this can't take mouse input from main input manager
		{
			MouseClicked = true;
			Clicked = 0;
			MapPlayerAnimScale = 0;
		}
		
		// Left and right act only on buttons with at least three labels and return side index 1 or
		// 2. Unlike the other inputs, they leave MapPlayerAnimScale alone.
		if (CurrentButton == ButtonPos && GamepadButtonLeft && _text.Length >= 3)
		{
			GamepadButtonLeft = false;
			Clicked = 1;
		}
		
		if (CurrentButton == ButtonPos && GamepadButtonRight && _text.Length >= 3) 
		{
			GamepadButtonRight = false;
			Clicked = 2;
		}
		
		//Click noise
		if (Clicked >= 0) MainNetwork.ButtonClick.Play();
		
		//Set current button for gamepad input
		if (Clicked >= 0 || CurrentButton == ButtonPos || 
			(_clickable && CurrentButton.y < 0 && (MyInputManager.PlayerInputType[0] == 1 || KeyboardInput > 0)) 
			|| FindCurrentButton == _text[0])
		{
			// A button becomes current when just activated or already current (refreshing its
			// rect). It also does when nothing is selected (negative y) and gamepad or keyboard
			// input is in use, so the first clickable button drawn takes the selection. Otherwise
			// it needs its first label to match FindCurrentButton.
			CurrentButton = ButtonPos;
			// The stored rectangle spans LastRect horizontally, is _size tall and is centred on
			// LastRect's vertical middle.
			CurrentButtonRect = new Rect(LastRect.center.x - LastRect.extents.x, LastRect.center.y - _size * 0.5f - 0, LastRect.size.x, _size);
			CurrentButtonName = _text[0];
			
			if (FindCurrentButton == _text[0])
			{
				// The callbacks below set the countdown to 5, so the name pulls the selection for
				// five matching draws before it is cleared.
				FindCurrentButtonAgainFix--;
				if (FindCurrentButtonAgainFix <= 0) FindCurrentButton = string.Empty;
			}
		}
		
		return Clicked;
	}
	
	private void MyBox(Rect _rect, Color _color)
	{
		// Outside Level_ID -1, alpha is raised by 10%, so 0.5 becomes 0.55.
		if (LevelMaster.Level_ID != -1) _color.a *= 1.1f;
		
		GUI.color = _color;
		GUI.DrawTexture(_rect, whitePixel, ScaleMode.StretchToFill);
		
		GUI.color = new Color(0, 0, 0, 0.6f);
		// Negative heights and widths draw the top and left strips outward from those edges. The
		// other two strips start at the bottom and right edges.
		GUI.DrawTexture(new Rect(_rect.x, _rect.y, _rect.width, -10), BoxShadow, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(_rect.x, _rect.y+_rect.height, _rect.width, 10), BoxShadow, ScaleMode.StretchToFill);
		
		GUI.DrawTexture(new Rect(_rect.x, _rect.y, -10, _rect.height), BoxShadowB, ScaleMode.StretchToFill);
		GUI.DrawTexture(new Rect(_rect.x+_rect.width, _rect.y, 10, _rect.height), BoxShadowB, ScaleMode.StretchToFill);
	}
	
	//Section functions
	
	void DoSwitchMenu(string _menu)
	{
		// CurrentMenu changes immediately, so code testing it sees the new menu at once.
		SwitchMenu = _menu;
		SwitchMenuState = 1;
		CurrentMenu = SwitchMenu;
	}
	
	public static string GamepadInputToIcon (string _input)
	{
		// Names other than the six below are returned unchanged as label text.
		string Icon = _input;
		
		if (_input == "Action1")
		Icon = "\x8F"; //This is a PROPER hack, it's just the wingdings symbols in the order for the buttons
		
		if (_input == "Action2")
		Icon = "\x8E";
		
		if (_input == "Action3")
		Icon = "\x8D";
		
		if (_input == "Action4")
		Icon = "\x81";
		
		if (_input == "LeftTrigger")
		Icon = "\x9D";
		
		if (_input == "RightTrigger")
		Icon = "\x9E";
		
		return Icon;
	}
	
	string GetAspectRatio(Resolution _Resolution)
	{
		// Returns the first ratio within 0.002 of width/height, or an empty string when none
		// matches, including at zero height. Example: 1920x1080 gives 1.77778, within 0.0001 of
		// 1.7777, so the result is "16/9". For 1360x768 the value is 1.7708, which the 1.770833
		// entry catches.
		string ReturnVal = string.Empty;
		
		float AspectRatio = (float)_Resolution.width / _Resolution.height;
		
		float Aspect_Vague = 0.002f;
		
		if (Mathf.Abs(AspectRatio - (5f/4f)) <= Aspect_Vague) ReturnVal = "5/4";
		else if (Mathf.Abs(AspectRatio - (1.3333f)) <= Aspect_Vague) ReturnVal = "4/3";
		else if (Mathf.Abs(AspectRatio - (3f/2f)) <= Aspect_Vague) ReturnVal = "3/2";
		else if (Mathf.Abs(AspectRatio - (1.5555f)) <= Aspect_Vague) ReturnVal = "14/9";
		else if (Mathf.Abs(AspectRatio - (25f/16f)) <= Aspect_Vague) ReturnVal = "25/16";
		else if (Mathf.Abs(AspectRatio - (16f/10f)) <= Aspect_Vague) ReturnVal = "16/10";
		else if (Mathf.Abs(AspectRatio - (1.66666f)) <= Aspect_Vague) ReturnVal = "5/3";
		else if (Mathf.Abs(AspectRatio - (1.770833f)) <= Aspect_Vague) ReturnVal = "16/9";
		else if (Mathf.Abs(AspectRatio - (1.7777f)) <= Aspect_Vague) ReturnVal = "16/9";
		else if (Mathf.Abs(AspectRatio - (1.778645f)) <= Aspect_Vague) ReturnVal = "16/9";
		else if (Mathf.Abs(AspectRatio - (2.08333f)) <= Aspect_Vague) ReturnVal = "25/12";
		else if (Mathf.Abs(AspectRatio - (2.3703f)) <= Aspect_Vague) ReturnVal = "21/9";
		
		return ReturnVal;
	}
	
	IEnumerator PingRegions()
	{
		//Ping selected servers
		IsPingingServers = true;
		// Setting StopPingingServers while this runs cuts each wait short and skips regions not
		// yet reached. The disconnect loops still run.
		StopPingingServers = false;
		
		// Each region needs a fresh connection, so Disconnect is repeated every frame until the
		// client is back in PeerCreated.
		while (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			PhotonNetwork.Disconnect();
			yield return new WaitForEndOfFrame();
		}
		
		//EU 
		if (EU_Ping >= 999 && !StopPingingServers)
		{
			//Go to EU
			PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, MainNetwork.GameVersion);
			
			//Wait for EU
			while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated && !StopPingingServers)
			yield return new WaitForEndOfFrame();
			
			//Get ping
			if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
			{
				// This is reached only if the wait ended connected, not by falling back to
				// PeerCreated or a stop. A ping of 999 or more marks a region as unmeasured, so a
				// measured region is skipped on later runs. The player count excludes this client
				// and never drops below zero.
				EU_Ping = PhotonNetwork.GetPing();
				EU_PlayerCount = Mathf.Clamp(PhotonNetwork.countOfPlayers - 1, 0, 99999);
			}
		}
		
		while (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			PhotonNetwork.Disconnect();
			yield return new WaitForEndOfFrame();
		}
		
		//US 
		if (US_Ping >= 999 && !StopPingingServers)
		{
			//Go to US
			PhotonNetwork.ConnectToRegion(CloudRegionCode.us, MainNetwork.GameVersion);
			
			//Wait for US
			while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated && !StopPingingServers)
			yield return new WaitForEndOfFrame();
			
			//Get ping
			if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
			{
				US_Ping = PhotonNetwork.GetPing();
				US_PlayerCount = Mathf.Clamp(PhotonNetwork.countOfPlayers - 1, 0, 99999);
			}
		}
		
		while (PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated)
		{
			PhotonNetwork.Disconnect();
			yield return new WaitForEndOfFrame();
		}
		
		//JP
		if (JP_Ping >= 999 && !StopPingingServers)
		{
			//Go to JP
			PhotonNetwork.ConnectToRegion(CloudRegionCode.jp, MainNetwork.GameVersion);
			
			//Wait for JP
			while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster && PhotonNetwork.connectionStateDetailed != ClientState.PeerCreated && !StopPingingServers)
			yield return new WaitForEndOfFrame();
			
			//Get ping
			if (PhotonNetwork.connectionStateDetailed == ClientState.ConnectedToMaster)
			{
				JP_Ping = PhotonNetwork.GetPing();
				JP_PlayerCount = Mathf.Clamp(PhotonNetwork.countOfPlayers - 1, 0, 99999);
			}
		}
		
		// Leaves the client disconnected and clears IsPingingServers once every region has been
		// tried or skipped.
		PhotonNetwork.Disconnect();
		IsPingingServers = false;
		
		yield break;
	}
	
	/// <summary>
	/// The error code arrives as the first element and is compared as a string. Each error field
	/// holds Time.time plus 3, a moment three seconds ahead.
	/// </summary>
	void OnPhotonCreateRoomFailed(object[] codeAndMsg) 
	{ if (codeAndMsg[0].ToString() == "32766") RoomError_AlreadyExists = Time.time + 3; }
	
	void OnPhotonJoinRoomFailed(object[] codeAndMsg) 
	{ 
		
		if (codeAndMsg[0].ToString() == "32765") RoomError_IsFull = Time.time + 3;
		
		// A rejoin starts for this code only when a last room name is known.
		if (codeAndMsg[0].ToString() == "32749" && PhotonNetwork.JoinRoom_LastRoomName != string.Empty)
		{
			StartCoroutine(DoRejoin());
		} 
		
		if (codeAndMsg[0].ToString() == "32758") RoomError_DoesNotExist = Time.time + 3;
		
		// SelectedRoom is cleared after every join failure, whatever the code.
		SelectedRoom = string.Empty;
	}
	
	
	
	IEnumerator DoRejoin()
	{
		print("Rejoing room");
		
		//Wait for connection first
		while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
		yield return new WaitForEndOfFrame();
		
		// Runs only once the master connection is reached. The flag is set before ReJoinRoom is
		// called.
		MainNetwork.DoRejoin = true;
		
		PhotonNetwork.ReJoinRoom(PhotonNetwork.JoinRoom_LastRoomName);
	}
	
	
	
	void OnPhotonRandomJoinFailed(object[] codeAndMsg) 
	{ if (codeAndMsg[0].ToString() == "32760") RoomError_RandomFail = Time.time + 3; }
	
	void OnReceivedRoomListUpdate()
	{
        // Stores the fresh list, leaves the lobby and opens Room List with "Refresh List"
        // reselected for the next five matching draws.
        RoomList = PhotonNetwork.GetRoomList();
		
		//Manually leave lobby and go to room list, SetRoomList just updates room list
		PhotonNetwork.LeaveLobby();
		DoSwitchMenu("Room List");
		
		FindCurrentButton = "Refresh List"; FindCurrentButtonAgainFix = 5;
    }
	
	void OnPhotonPlayerConnected(PhotonPlayer newPlayer) 
	{
		if (CurrentMenu == "OnlineLobby") 
		{ 
			// Re-entering the same menu rebuilds it for the changed player list. Button keys are
			// positions, so a selected button whose label is no player's nickname is found again
			// by that label.
			DoSwitchMenu("OnlineLobby");
			bool FoundButton = false;
			foreach (PhotonPlayer pTry in PhotonNetwork.playerList)
			if (pTry.NickName == CurrentButtonName) FoundButton = true;
			
			if (!FoundButton) { FindCurrentButton = CurrentButtonName; FindCurrentButtonAgainFix = 5; }
		}
	}
	
	void OnPhotonPlayerDisconnected(PhotonPlayer otherPlayer) 
	{
		if (CurrentMenu == "OnlineLobby") 
		{ 
			// Handled the same way as a joining player.
			DoSwitchMenu("OnlineLobby");
			bool FoundButton = false;
			foreach (PhotonPlayer pTry in PhotonNetwork.playerList)
			if (pTry.NickName == CurrentButtonName) FoundButton = true;
			
			if (!FoundButton) { FindCurrentButton = CurrentButtonName; FindCurrentButtonAgainFix = 5; }
		}
	}

    void OnEnable()
    {
        // Each enable starts on the Main menu.
        Open = true;

        DoSwitchMenu("Main");
    }

    void OnDisable()
    {
        Open = false;

        // Turns off the _Blur component on Cam when the menu closes.
        Cam._Blur.enabled = false;
    }
}
