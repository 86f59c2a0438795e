/*
 * A networked item pickup. Awake reads its options and registers it in LevelMaster.LevelObjects;
 * on the master client it also marks "ItemSpawned<ID>" in the room. Each frame, the first living
 * player this client owns takes the item if it is within 2 units in X/Y and 5 in z, and matches
 * OnlyForPlayerID unless that is -1.
 */
using System.Collections.Generic;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class ItemNew : MonoBehaviour
{
	public int ItemID = 0;
	public int OnlyForPlayerID = -1;
	public bool CorruptItem_ResetStats = true;
	public bool IsPickedUp = false;
	PhotonView _PhotonView;

	void Awake()
	{
		_PhotonView = GetComponent<PhotonView>();
		foreach (object Option in _PhotonView.instantiationData)
		{
			// Each entry must be a Key:Value string, such as ItemID:12; other keys are ignored.
			string[] _Option = ((string)Option).Split(":"[0]);
			if (_Option[0] == "ItemID") ItemID = int.Parse(_Option[1]);
			if (_Option[0] == "OnlyForPlayerID") OnlyForPlayerID = int.Parse(_Option[1]);
		}
		LevelMaster.LevelObjects.Add(gameObject);

		if (PhotonNetwork.isMasterClient)
		{
			Hashtable hash = new Hashtable();
			hash.Add("ItemSpawned" + ItemID.ToString(), true);
			PhotonNetwork.room.SetCustomProperties(hash);
		}
	}

	void Update()
	{
		// Keeps the item from being taken twice before it is gone.
		if (IsPickedUp) return;

		foreach (MyFunctions.PlayerComponents PlayerComponent in MainNetwork.PlayersComponents)
		{
			int ViewID = PlayerComponent._PhotonView.viewID;
			if (PlayerComponent._PhotonView.isMine && !PlayerComponent._Player.isDead && (OnlyForPlayerID == -1 || OnlyForPlayerID == ViewID)
				&& Vector2.Distance(PlayerComponent._Transform.position, transform.position) < 2 && Mathf.Abs(PlayerComponent._Transform.position.z - transform.position.z) < 5)
			{
				IsPickedUp = true;
				List<short> PlayerItems = new List<short>();
				if (PhotonNetwork.room.CustomProperties.ContainsKey(ViewID + "ItemList"))
				{
					// The item list is a short[] room property that is copied, extended and
					// written back, so IDs must fit in a short.
					PlayerItems.AddRange((short[])PhotonNetwork.room.CustomProperties[ViewID + "ItemList"]);
				}
				PlayerItems.Add((short)ItemID);

				Hashtable hash = new Hashtable();
				hash.Add(ViewID + "ItemList", PlayerItems.ToArray());
				string Icon = (string)ItemList.Items[ItemID]["Icon"];
				if (CorruptItem_ResetStats && Icon.Contains("CorruptData"))
				{
					// Each pickup of a CorruptData item stores a new random number from 0 to 99998
					// under its icon name.
					hash.Add(Icon, Random.Range(0, 99999));
				}
				// items whose effect is the room's: read by DoExplode, SetCorruptItems and the chest reward
				if (Icon == "ExplosiveLove" || Icon == "UltimateCorruption" || Icon == "GlitchChests")
				{
					hash.Add(Icon, true);
				}
				PhotonNetwork.room.SetCustomProperties(hash);
				if (Icon == "UltimateCorruption")
				{
					MainNetwork._PhotonView.RPC("DoUltimateCorruption", PhotonTargets.All);
				}
				MainNetwork.GameOverStats("ItemsAquired", 1);
				PhotonNetwork.Destroy(gameObject);
				break;
			}
		}
	}
}
