/*
 * After the base scrolling step, an "Npc"-tagged actor also drags its word line: unless
 * floorIsLocked for its facing sign, the line and its other elements slide at info.speed per
 * second opposite to the getMovementSide result.
 */
using UnityEngine;
using LorriFen.Galdano;

public class ControllerWitterMadeleineLines : ScrollableLevelController
{
	protected override void moveFloor(ScrollableLevelController.ScrollingFloorInfo info)
	{
		base.moveFloor(info);

		if(info.actor.tag == "Npc")
		{
			// Facing sign from scale x: a scale of -3 gives -1.
			int _signTochangeScale = (int)Mathf.Sign( info.actor.transform.localScale.x );
			if(!floorIsLocked(info, _signTochangeScale))
			{
				if(getMovementSide(info.actor.position.x) == -1)
				{
					info.wordline.transform.position += Vector3.right * info.speed * Time.deltaTime;
					moveOtherLineElements(Vector3.right, info);
					return;
				}
			}
			
			if(!floorIsLocked(info, _signTochangeScale))
			{
				if(getMovementSide(info.actor.position.x) == 1)
				{
					info.wordline.transform.position += Vector3.left * info.speed * Time.deltaTime;
					moveOtherLineElements(Vector3.left, info);
				}
			}
		}
	}
}
