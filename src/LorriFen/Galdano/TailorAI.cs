/*
 * Runs a tailor artifact that changes the colour of the player's clothes. startUse stores the
 * player and use index and always accepts; playerProcessingCompleted then enters USE_START and
 * maps the use index to a clothes colour; the "use" animation trigger starts a coroutine that
 * moves the player, raises biombo's sorting layer while the colour is swapped, and lowers it
 * again. The three steps share _player, _currentUseIndex and _colorClothes, so they must run in
 * that order.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
public class TailorAI : ArtifactAI
{

    public SpriteRenderer biombo;

    public Transform posPlayer;

    ColorsClothes _colorClothes;

    /// <summary>
    /// Accepts every use without checking state or calling the base method; the state change
    /// happens later in playerProcessingCompleted.
    /// </summary>
    public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
    {
        _currentUseIndex = useIndex;
        _player = user;
        return true;
    }

    protected override void animationTriggerEvent(string animationName, int triggerIndex)
    {
        switch (animationName)
        {
            case "use":
                // The coroutine reads _player and _colorClothes, so those must be set before this
                // trigger fires.
                StartCoroutine(changeColorPlayer());
                break;
        }
    }

    public override void initialize()
    {
        base.initialize();
        // Resets biombo to the Default layer at every initialization.
        biombo.sortingLayerName = "Default";
    }

    /// <summary>
    /// Timeline after the move starts: 4.5 s to raise biombo, 1 s more to change the colour, 2 s
    /// more to lower it, 1 s more to end the zoom, 8.5 s in all.
    /// </summary>
    IEnumerator changeColorPlayer()
    {
        _player.initZoomCameraEffect();
        
        _player.moveToPoint(posPlayer.position);

        yield return new WaitForSeconds(4.5f);
        biombo.sortingLayerName = "TownFont";

        yield return new WaitForSeconds(1);

        _player.toPlayerTailor().changeColorClothes(_colorClothes);
        yield return new WaitForSeconds(2);
        biombo.sortingLayerName = "Default";
        yield return new WaitForSeconds(1);
        _player.finishedZoomCameraEffect();

    }


    public override void playerProcessingCompleted()
    {
        base.playerProcessingCompleted();
        // If USE_START is not allowed, nothing happens, including no colour choice.
        if (_statesMachine.validateStateTransition(WordEntityState.USE_START))
        {
            proposeNextState(WordEntityState.USE_START);

            _player.forceStopMovementAfterCompleteSquareProcess(true);
            _player.tutorialDetector.removeTutorials();
            _player.discardHandItem();

           

            // Indexes 0 to 7 map to eight colours; any other index leaves _colorClothes at its
            // previous value.
            switch (_currentUseIndex)
            {
                case 0:
                    _colorClothes = ColorsClothes.WHITE;
                    break;
                case 1:
                    _colorClothes = ColorsClothes.RED;
                    break;
                case 2:
                    _colorClothes = ColorsClothes.BLUE;
                    break;
                case 3:
                    _colorClothes = ColorsClothes.YELLOW;
                    break;
                case 4:
                    _colorClothes = ColorsClothes.PURPLE;
                    break;
                case 5:
                    _colorClothes = ColorsClothes.ORANGE;
                    break;
                case 6:
                    _colorClothes = ColorsClothes.GREEN;
                    break;
                case 7:
                    _colorClothes = ColorsClothes.BLACK;
                    break;
            }
        }
    }

    public override void startUseFinalized()
    {
        // Proposes USE_COMPLETED and then IDLE at once, with the current substate.
        proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
        proposeNextState(WordEntityState.IDLE, currentSubStateId);
    }
}
}
