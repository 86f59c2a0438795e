/*
 * Coroutine that waits each frame until Photon reports ConnectedToMaster, then flags a rejoin and
 * rejoins the last room by name.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Remoting.Messaging;
using UnityEngine;
using Random = System.Random;

public partial class MainMenu : MonoBehaviour
{
    private IEnumerator ReenterLastRoom()
    {
        print("Rejoing room");
        // There is no timeout, so the coroutine keeps yielding until the master connection
        // arrives.
        while (PhotonNetwork.connectionStateDetailed != ClientState.ConnectedToMaster)
        {
			yield return new WaitForEndOfFrame();
        }
	    MainNetwork.DoRejoin = true;
	    PhotonNetwork.ReJoinRoom(PhotonNetwork.JoinRoom_LastRoomName);
    }
}
