/*
 * A block's type number and its 2D position.
 */
using UnityEngine;

public class Block
{
	public int type;
	public Vector2 pos;
}
