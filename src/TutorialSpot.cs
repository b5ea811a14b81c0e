/*
 * Inspector data for a tutorial spot: the hint `Type` plus an optional custom scale and sprite.
 * Requires a `BoxCollider2D` and a `ScenePositionIndicator`.
 */
using UnityEngine;

[RequireComponent(typeof(BoxCollider2D))]
[RequireComponent(typeof(ScenePositionIndicator))]
public class TutorialSpot : MonoBehaviour 
{
	public enum Type
	{
		RUN,
		GET_WORD,
		DROP,
		HIT,
		USE,
		DASH,
		JUMP,
		STAIRS,
		USE_BUTTON,
		SPACE_JUMP,
		AIM_AND_SHOOT,
		ACTIVATOR,
		CUSTOM_SPRITE
	};

	public Type type;
	public bool useCustomScale;
	public Vector3 scale = Vector3.one;

	public Sprite customSprite;
}
