/*
 * Marker that BuildRoom adds to boss portals; its flag is static and shared.
 */
using UnityEngine;

public class Portal_Boss : MonoBehaviour
{
	public static bool PlayerIsPorting = false;
}
