// Stand-in for RageTools' RageSpriteFrame: one frame of a sprite animation, the object shown for it.
using UnityEngine;

public class RageSpriteFrame
{
	public GameObject gO;
}
