using UnityEngine;

namespace MyFunctions
{
	public class PlayerComponents
	{
		public Transform _Transform;
		public PhotonView _PhotonView;
		public Player _Player;
	}
}
