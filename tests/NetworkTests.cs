/*
 * These tests check networked play through the fake Photon server. The first follows a client that
 * joins a hosted room, receives the level index and level through room properties, gets the
 * master's player spawned with the master as owner, and is then ported to that player's room at z
 * 100. The second sends chat RPCs on the local player's view and checks the head messages, the
 * chat log, its fade and the skipping of an unknown view id.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class NetworkTests : GameTest
{
	[Fact]
	public void J10_AClientFollowsTheMasterIntoItsRoom()
	{
		Frames(1);
		PhotonServer.AddRoom("Hosted", 4, 1);
		PhotonNetwork.ConnectToRegion(CloudRegionCode.eu, MainNetwork.GameVersion);
		Frames(1);
		PhotonNetwork.JoinRoom("Hosted");
		Frames(1);
		// The room already had one player, so this client must join as a non-master.
		Assert.False(PhotonNetwork.isMasterClient);

		// what the master sends: its level, then its player
		SetProperty("LevelIndex", 1);
		SetProperty("Level", 42);
		WaitForLevel();
		PhotonPlayer master = PhotonNetwork.playerList.First(p => !p.IsLocal);
		// The callback sets the view id, the owner and the instantiation data before the object
		// starts, so the game sees a player owned by the master; MasterClientPlayer is then found
		// by the name "Host" given in that data.
		Engine.Instantiate(Resources.Load("Player"), new Vector3(5, 3, 100), Quaternion.identity, go =>
		{
			PhotonView view = go.GetComponent<PhotonView>();
			view.viewID = 1001;
			view.owner = master;
			view.instantiationData = new object[] { 0.1f, "Host", 0 };
		});
		Assert.Equal("Host", MainNetwork.MasterClientPlayer.name);

		// Two frames in, the port fade runs; after 0.8 s it is done and this client stands at the
		// master's position, with the camera colour of the room at z 100.
		Frames(2);
		Assert.True(Portal.PlayerIsPorting_Fade);
		Seconds(0.8f);
		Assert.False(Portal.PlayerIsPorting_Fade);
		Assert.Equal(new Vector3(5, 3, 100), MainNetwork.MyPlayer.position);
		Assert.Equal(((LevelSettings)LevelMaster._LevelSettings_Hash[100]).Cam_Color, Cam._Camera.backgroundColor);
		// The CurrentLevel room property is keyed by the local view id followed by "CurrentLevel".
		Assert.Equal(new Vector2(1, 0), (Vector2)Property(MainNetwork.MyPlayerPhotonView.viewID + "CurrentLevel"));

		// the master's room end reaches this client, which leaves the clear message to the master
		ChallengesManager.States.Remove("RoomClearTime");
		// The buffered RPC carries the room's z position (100) and its end time (7.5 s).
		MainNetwork._PhotonView.RPC("Set_RoomTimeEnd", PhotonTargets.AllBuffered, 100, 7.5f);
		Seconds(0.7f);
		Assert.Equal(7.5f, ((LevelSettings)LevelMaster._LevelSettings_Hash[100]).RoomTimer);
		Assert.False(ChallengesManager.States.ContainsKey("RoomClearTime"));
	}

	[Fact]
	public void J12_MessagesOverThePlayersHeadsAndTheChat()
	{
		PlayOffline();
		Player me = MainNetwork.MyPlayerScript;
		int id = MainNetwork.MyPlayerPhotonView.viewID;
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, id, "hello", 1f, true);
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, id, "again", 1f, true);
		// Each SendMsg with the last flag set appends one "P1: " line, joined by a newline, sets
		// ChatFade to 8 and plays the chat sound once.
		Assert.Equal("P1: hello\nP1: again", IngameGui.FullChat);
		Assert.Equal(8f, IngameGui.ChatFade);
		Assert.Equal(2, me.Audio_Chat.playCount);
		TextMesh said = GameObject.Find("ChatMsg(Clone)").GetComponent<TextMesh>();
		Assert.Equal("hello", said.text);
		Assert.Equal(me._Color, said.color);
		Frames(1);
		Assert.Contains(GUI.Drawn, d => d.text == "P1: hello\nP1: again");
		// Both head messages are destroyed at once so that the next Find returns only the message
		// created next.
		Object.DestroyImmediate(GameObject.Find("ChatMsg(Clone)"));
		Object.DestroyImmediate(GameObject.Find("ChatMsg(Clone)"));

		// The last argument false keeps this message out of the chat log; only the head text gets
		// the given colour and a PushUp of 2.
		MainNetwork._PhotonView.RPC("SendMsgColor", PhotonTargets.All, id, "ouch", Color.red, 2f, false);
		GameObject colored = GameObject.Find("ChatMsg(Clone)");
		Assert.Equal(Color.red, colored.GetComponent<TextMesh>().color);
		Assert.Equal(2f, colored.GetComponent<ChatMsg>().PushUp);
		Assert.Equal("P1: hello\nP1: again", IngameGui.FullChat);
		Object.DestroyImmediate(colored);

		MainNetwork._PhotonView.RPC("SendMsgAtPos", PhotonTargets.All, new Vector3(7, 8, 0), id, "here");
		Assert.Equal(new Vector3(7, 8, 0), GameObject.Find("ChatMsg(Clone)").transform.position);
		// An unknown view id must add nothing to the log.
		MainNetwork._PhotonView.RPC("SendMsg", PhotonTargets.All, 424242, "nobody", 1f, true);
		Assert.DoesNotContain("nobody", IngameGui.FullChat);

		// Head messages are gone after 3.1 s, and five more seconds hide the chat log from the
		// GUI.
		Seconds(3.1f);
		Assert.Null(GameObject.Find("ChatMsg(Clone)"));
		Seconds(5);
		Frames(1);
		Assert.DoesNotContain(GUI.Drawn, d => d.text == "P1: hello\nP1: again");
	}
}
