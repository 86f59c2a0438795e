/*
 * A networked coin stack. Awake reads its options and registers it in LevelMaster.LevelObjects.
 * Each frame, the first eligible living local player within 2 units in X/Y and 5 in z adds
 * CoinCount to its Coins room property. The AddCoins RPC grows the stack.
 */
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class MultCoins : MonoBehaviour
{
	public int CoinCount = 1;
	public int OnlyForPlayerID = -1;
	public int DroppedByPlayerID = -1;
	public bool IsPickedUp = false;
	public TextMesh _TextMesh;
	PhotonView _PhotonView;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		foreach (object Option in _PhotonView.instantiationData)
		{
			string[] _Option = ((string)Option).Split(":"[0]);
			if (_Option[0] == "CoinCount") CoinCount = int.Parse(_Option[1]);
			if (_Option[0] == "OnlyForPlayerID") OnlyForPlayerID = int.Parse(_Option[1]);
			if (_Option[0] == "DroppedByPlayerID") DroppedByPlayerID = int.Parse(_Option[1]);
		}
		LevelMaster.LevelObjects.Add(gameObject);
	}

	void Update()
	{
		_TextMesh.text = CoinCount.ToString();
		if (IsPickedUp) return;

		foreach (MyFunctions.PlayerComponents PlayerComponent in MainNetwork.PlayersComponents)
		{
			int ViewID = PlayerComponent._PhotonView.viewID;
			// The player whose view dropped the stack can never take it back.
			if (PlayerComponent._PhotonView.isMine && !PlayerComponent._Player.isDead && ViewID != DroppedByPlayerID && (OnlyForPlayerID == -1 || OnlyForPlayerID == ViewID)
				&& Vector2.Distance(PlayerComponent._Transform.position, transform.position) < 2 && Mathf.Abs(PlayerComponent._Transform.position.z - transform.position.z) < 5)
			{
				IsPickedUp = true;
				Hashtable hash = new Hashtable();
				// Example: 3 coins held plus a stack of 5 writes 8; the key must already hold an
				// int.
				hash.Add(ViewID + "Coins", (int)PhotonNetwork.room.CustomProperties[ViewID + "Coins"] + CoinCount);
				PhotonNetwork.room.SetCustomProperties(hash);
				MainNetwork.GameOverStats("CoinsCollected", CoinCount);
				PhotonNetwork.Destroy(gameObject);
				break;
			}
		}
	}

	[PunRPC]
	void AddCoins(int _Count)
	{
		CoinCount += _Count;
	}
}
