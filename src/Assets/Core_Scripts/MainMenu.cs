using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using Core_Scripts.Screenshot;
using DarkArtsStudios.ScreenshotCreator.Runtime;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Random = System.Random;

public partial class MainMenu : MonoBehaviour
{
    private IEnumerator ReenterLastRoom()
    {
        print("Rejoing room");
        while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
        {
			yield return new WaitForEndOfFrame();
        }
	    MainNetwork.DoRejoin = true;
	    PhotonNetwork.ReJoinRoom(PhotonNetwork.JoinRoom_LastRoomName);
    }
}
