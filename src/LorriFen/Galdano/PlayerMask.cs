/*
 * Swaps the mask sprite and its local position for the requested side; SIDEL and HAND also move
 * the side sprite off or onto the hand renderer.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class PlayerMask : MonoBehaviour 
{
	public SpriteRenderer spriteMask;
	public SpriteRenderer spriteHand;

	public Sprite mask;
	public Sprite maskB;
	public Sprite maskL;

	public enum SideMask {
		NONE,
		NORMAL,
		SIDEB,
		SIDEL,
		HAND
	}

	public void putMask(SideMask side)
	{
		// Without the mask bone nothing changes; an error is logged instead.
		if(spriteMask == null) {
			Debug.LogError( "Bone de la mascara no seteado" );
			return;
		}

		switch(side) {
			// NONE clears the sprite but leaves its last position.
			case SideMask.NONE:
				spriteMask.sprite = null;
			break;

			case SideMask.NORMAL:
				spriteMask.sprite = mask;
				spriteMask.transform.localPosition = new Vector3(-0.5f, -0.04f, 0);
			break;

			case SideMask.SIDEB:
				spriteMask.sprite = maskB;
				spriteMask.transform.localPosition = new Vector3(-0.16f, 0.57f, 0);
			break;

			case SideMask.SIDEL:
				spriteHand.sprite = null;
				spriteMask.sprite = maskL;
				spriteMask.transform.localPosition = new Vector3(-0.5f, -0.04f, 0);
			break;

			case SideMask.HAND:
				spriteHand.sprite = maskL;
			break;
		}
	}
}
}
