/*
 * Extends the scrolling level so that it starts and stops the cooperative character together with
 * the level. It saves the character's transform in Awake and restores it on finalize. While the
 * character runs toward one side, moveFloor scrolls the character's wordline the other way and
 * sets the character's own speed to zero, so the world moves instead of the character.
 */
using UnityEngine;
using LorriFen.Galdano;

public class EmileCooperativeLevelController : ScrollableLevelController
{
    [SerializeField] EmileCooperative _emile;

    TransformBackup _emileBackup;

    //================================================
    #region protected and private funcions.

    protected new void Awake() 
    {
        base.Awake ();
        // The copy is taken once, so every finalize returns the character to its starting
        // placement.
        _emileBackup = new TransformBackup(_emile.transform, false);
    }

    protected override void initialize (WordsLevel level)
    {
        base.initialize (level);
        _emile.initialize ();

        _playerReference = _level.levelsManager.player;

        _initialized = true;
    }

    protected override void finalize (WordsLevel level)
    {
        base.finalize (level);
        _emile.finalize ();

        // Restored after the character's finalize, so its pending timed calls cannot move it again
        // afterwards.
        _emileBackup.pasteTransformData (_emile.transform);
    }

    protected void Update()
    {
        base.Update ();
        if (!_initialized) return;
    }

    protected override void moveFloor(ScrollingFloorInfo info)
    {
        base.moveFloor (info);

        if (info.actor.tag == "Npc")
        {
            int holderSign = (int)Mathf.Sign ( info.actor.transform.localScale.x );   // Devuelve 1 si el holder mira a Derecha, -1 si mira a Izq.
            // Scrolling applies only when the character reports a run in one direction and the
            // floor is not locked for the holder's facing; otherwise the character moves itself at
            // full speed.
            if (_emile.isMovingLeft && !floorIsLocked(info, holderSign))
                {
                    // A side of -1 for the actor's x shifts the wordline right at info.speed, and
                    // the character's speed goes to 0. Any other side leaves the character walking
                    // by itself.
                    if (getMovementSide(info.actor.position.x) == -1)
                    {
                        info.wordline.transform.position += Vector3.right * info.speed * Time.deltaTime;
                        _emile.speedMultiplier = 0;

                        moveOtherLineElements(Vector3.right, info);
                    }
                    else _emile.speedMultiplier = 1;
                }
                else if (_emile.isMovingRight && !floorIsLocked(info, holderSign))
                {
                    // This mirrors the left case: a side of 1 shifts the wordline left and stops
                    // the character's own movement.
                    if (getMovementSide(info.actor.position.x) == 1)
                    {
                        info.wordline.transform.position += Vector3.left * info.speed * Time.deltaTime;
                        _emile.speedMultiplier = 0;

                        moveOtherLineElements(Vector3.left, info);
                    }
                    else _emile.speedMultiplier = 1;
                }
                else _emile.speedMultiplier = 1;
        }
    }
    #endregion
    //================================================
    #region public funcions.

    #endregion
}
