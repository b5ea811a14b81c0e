/*
 * A portal artifact that sends the player to a paired destination word. init sets the destination
 * and an optional callback. canUse refuses while the portal is blocked and otherwise asks the
 * state machine. When the "portal" animation trigger fires in the use-completed state, the
 * destination plays its exit animation with its sensor hidden, and the player is moved above it
 * onto its line. The destination's sensor returns 0.1 s later, and then the callback runs.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class PortalAI : ArtifactAI
    {
        private Word _portalDestination;

        private System.Action<PortalAI> _actionAfterUsePortal;

        /// <summary>
        /// enableSensor and disableSensor change only this flag, which gates canUse. They do not
        /// touch the sensor object.
        /// </summary>
        private bool playerCanUse = true;

        public void init(Word portalDestination, System.Action<PortalAI> actionAfterPortal = null)
        {
            _portalDestination = portalDestination;
            _actionAfterUsePortal = actionAfterPortal;
            playerCanUse = true;
        }

        public void reset()
        {
            StopAllCoroutines();
            // Stops any pending resetSensor and shows the destination's sensor again, in case a
            // restart came before the 0.1 s delay ended.
            _portalDestination.entitiesData[0].entity.sensor[0].gameObject.SetActive(true);
            playerCanUse = true;
        }

        public override bool canUse(int useIndex)
        {
            if(playerCanUse)
                return _statesMachine.validateStateTransition(WordEntityState.USE_START, 0);
            return false;

        }

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "portal":
                    // Triggers that come in any other state do not teleport.
                    if (_statesMachine.currentState == WordEntityState.USE_COMPLETED)
                        teleport();
                    break;
                default:
                    break;
            }
        }

        private void teleport()
        {
            // The destination hides its sensor before the player lands, so the arrival does not
            // set the destination off at once.
            _portalDestination.entitiesData[0].entity.GetComponent<PortalAI>().playerOutPortal();
            _player.transform.position = _portalDestination.transform.position;
            _player.currentLine = _portalDestination.lineIndex;
            // The player ends up 35 units above the destination word and 45 units along z.
            _player.transform.position += new Vector3(0, 35, 45);
            StartCoroutine(resetSensor());
            if (_actionAfterUsePortal != null)
            {
                _actionAfterUsePortal(this);
            }
        }

        public void playerOutPortal()
        {
            _entity.sensor[0].gameObject.SetActive(false);
            _animations.animator.Play("Use_Completed", 0, 0f);
        }

        private IEnumerator resetSensor()
        {
            yield return new WaitForSeconds(0.1f);
            _portalDestination.entitiesData[0].entity.sensor[0].gameObject.SetActive(true);
        }

        public void enableSensor()
        {
            playerCanUse = true;
        }

        public void disableSensor()
        {
            playerCanUse = false;
        }

        public void showUsePortal()
        {
            // Plays the exit animation unless this portal is in the middle of a use.
            if(currentState != WordEntityState.USE_START)
                _animations.animator.Play("Use_Completed", 0, 0f);
        }
    }
}
