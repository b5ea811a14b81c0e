/*
 * A bandit mob that adds two behaviours to the base MobAI state machine: waiting to chase, and
 * escaping. gotoCoins arms the wait, after which idle switches to chasing once the mob faces
 * negative direction near its base. Touching a coin word makes it taunt and run the stored
 * callback. scape makes it crouch, then idle, turn and chase, optionally zooming the camera while
 * the player is told a zoom is running. Touching a LimitMove-tagged object finalizes the entity.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class SubBanditMobAI : MobAI
    {
        #region Private Variables
        
        private Action _cb;
        
        private bool _isWaiting;

        private bool _isScaping;
        
        private CameraWordsLevel _cameraMotion;

        #endregion

        #region Public Methods

        public override void initialize()
        {
            base.initialize();

            _isWaiting = false;
            _isScaping = false;
            _cameraMotion = FindObjectOfType<CameraWordsLevel>();

            // Set after base.initialize, so it replaces any value the base assigned.
            _maxDistanceToBase = 40;

            // Both handlers are attached only when the entity has more than three sensors; sensor
            // 2 watches for coins and sensor 3 for the movement limit.
            if (_entity.sensor.Length > 3)
            {
                _entity.sensor[2].triggerEventHandler = triggerWithCoin;
                _entity.sensor[3].triggerEventHandler = finishChase;
            }

        }

        #endregion

        #region Handle Animations Events

        protected override void animationCompletedEvent(string animationName)
        {
            switch (animationName)
            {
                // The crouch started by scape ends in idle sub-state 1, which idleState turns into
                // a turn while escaping.
                case "crounch":
                    proposeNextState(WordEntityState.IDLE, 1);
                    break;
                default:
                    base.animationCompletedEvent(animationName);
                    break;
            }
        }


        #endregion
        #region Private Methods

        private void triggerWithCoin(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            // Only the first entity of the entered word is checked for CoinsAI.
            if (onEnter && hitObject.GetComponent<Word>() != null && hitObject.GetComponent<Word>().entitiesData.Length > 0)
            {
                var wordData = hitObject.GetComponent<Word>().entitiesData[0];
                var wEntity = wordData.entity;

                if (wEntity.GetComponent<CoinsAI>() != null)
                {
                    Debug.Log("<color=purple>Coin Component: " + hitObject.name + "</color>");
                    proposeNextState(WordEntityState.TAUNT, 0);

                    if (_cb != null)
                    {
                        _cb();
                    }
                }
            }
        }

        private void finishChase(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (onEnter && hitObject.tag == "LimitMove")
            {
                _entity.finalize();
            }
        }
        #endregion

        #region States

        protected override void idleState()
        {
            // This check runs first, so once gotoCoins was called it takes priority over the other
            // branches. A sqrMagnitude under 2000 means a distance under about 44.7 units.
            if (_isWaiting && _movement.currentDirection < 0 && _perception.distanceToBase.sqrMagnitude < 2000)
            {
                proposeNextState(WordEntityState.CHASE, 1);
            }
            else if (currentSubStateId == 0)
            {
                base.idleState();
            }
            else if (_isScaping)
            {
                // Escape sequence: idle sub-state 1, after the crouch, proposes a turn in
                // sub-state 2; idle sub-state 2 proposes the chase in sub-state 2.
                if (currentSubStateId == 1)
                {
                    proposeNextState(WordEntityState.TURN, 2);
                }
                else if (currentSubStateId == 2)
                {
                    proposeNextState(WordEntityState.CHASE, 2);
                }
            }
        }

        protected override void chaseState()
        {
            // Only sub-state 0 runs the base chase; the sub-state 1 and 2 chases do nothing in
            // this method.
            if (currentSubStateId == 0)
            {
                base.chaseState();
            }
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// The callback is kept and runs again on every later coin contact, not just the first.
        /// </summary>
        public void gotoCoins(Action cb = null)
        {
            _cb = cb;
            _isWaiting = true;
        }

        public void scape(bool showZoom = false)
        {
            proposeNextState(WordEntityState.CROUCH, 0);
            _isScaping = true;

            if (showZoom)
            {
                // Fixed world point for the escape zoom; completeMovement ends the player's zoom
                // mode when the camera is done.
                var pointReference = new Vector3(100, -290, -950);
                _cameraMotion.zoomToPointEffect(pointReference, 2, 1, 5, completeMovement);
                _player.initZoomCameraEffect();
            }
        }

        #endregion

        #region HandlerEvents

        private void completeMovement()
        {
            _player.finishedZoomCameraEffect();
        }


        #endregion
    }
}
