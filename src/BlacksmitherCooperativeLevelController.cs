/*
 * Runs the cooperative blacksmith level on top of a scrolling level controller. Awake saves the
 * helper's transform, and finalize puts it back after finalizing the helper and the volcano.
 * initialize passes itself to the helper, stores the player and resets the volcano. moveFloor
 * scrolls the word line instead of moving the helper when it nears the side it walks toward.
 * moveBlacksmitterFloor serves the helper's scrolling before it has the pickaxe.
 */
using UnityEngine;

using LorriFen.Galdano;

public class BlacksmitherCooperativeLevelController : ScrollableLevelController 
{
	[SerializeField] BlacksmitherCooperative _blacksmither; 
	[SerializeField] VolcanosMouth _volcano;


	private TransformBackup _emileBackup;


	protected void Awake ()
	{
		base.Awake();
		// Taken in Awake, before any run moves the helper, so every finalize restores the same
		// starting transform.
		_emileBackup = new TransformBackup(_blacksmither.transform, false);
	}




	protected override void initialize(WordsLevel level)
	{
		base.initialize(level);

		_blacksmither.initialize(this);

		_playerReference = _level.levelsManager.player;

		_volcano.initialize();

		_initialized = true;
	}

	protected override void finalize(WordsLevel level)
	{
		base.finalize(level);

		_blacksmither.finalize();
		_emileBackup.pasteTransformData(_blacksmither.transform);

		_volcano.finalize();

		CancelInvoke();
	}


	protected void Update()
	{
		base.Update();

		if (!_initialized) return;

		

	}



	protected override void moveFloor(ScrollingFloorInfo info)
	{
		base.moveFloor(info);


		if (info.actor.tag == "Npc")
		{			

			// The facing sign from the actor's horizontal scale, passed to floorIsLocked.
			int sign = (int)Mathf.Sign(info.actor.transform.localScale.x);

			// When the helper walks left on the left side of the screen, the line moves right
			// instead. The multiplier 0 stops the helper's own walking so it is not moved twice.
			if (_blacksmither.isMovingLeft && !floorIsLocked(info, sign) && getMovementSide(info.actor.position.x) == -1)
			{
				info.wordline.transform.position += Vector3.right * info.speed * Time.deltaTime;
				_blacksmither.speedMultiplier = 0;
				moveOtherLineElements(Vector3.right, info);
			}
			else if (_blacksmither.isMovingRight && !floorIsLocked(info, sign) && getMovementSide(info.actor.position.x) == 1 && _blacksmither.pickaxeReceived)
			{
				info.wordline.transform.position += Vector3.left * info.speed * Time.deltaTime;
				_blacksmither.speedMultiplier = 0;
				moveOtherLineElements(Vector3.left, info);
			}
			else
			{
				// Any other case lets the helper walk by itself again.
				_blacksmither.speedMultiplier = 1;
			}

		

		}

	}


	/// <summary>
	/// Called every frame from the helper's Update before it has the pickaxe. It always scrolls the
	/// first floor element leftward and holds the helper in place.
	/// </summary>
	public void moveBlacksmitterFloor()
	{
		_floorElements[0].wordline.transform.position += Vector3.left * _floorElements[0].speed * Time.deltaTime;
		_blacksmither.speedMultiplier = 0;
		moveOtherLineElements(Vector3.left, _floorElements[0]);
	}		
}
