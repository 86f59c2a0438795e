/*
 * Marker component whose one static flag is shared by all instances.
 */
using UnityEngine;

public class Portal_Secret : MonoBehaviour
{
	public static bool PlayerIsPorting = false;
}
