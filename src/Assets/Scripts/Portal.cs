/*
 * Marker that BuildRoom adds to portals; its static flags are shared by all portals, not kept per
 * portal.
 */
using UnityEngine;

public class Portal : MonoBehaviour
{
	public static bool PlayerIsPorting = false;
	public static bool PlayerIsPorting_Fade = false;
}
