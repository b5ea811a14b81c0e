/*
 * Runs a bridge artifact with two uses: use 0 sets the bridge, and use 1 takes it down and plays a
 * short fire sequence. Its sensors stay off until canBeActivated is called. initialize gives the
 * level's first loose-earth instance a reference back to the bridge. A completed use toggles the
 * floor collider and the _bridgeIsSetted flag. The use_completed animation event flips the idle
 * sub-state between 0 and 1, so the visuals follow the bridge's state.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class HangingBridgeAI : ArtifactAI
    {
        [SerializeField]
        GameObject _floorCollider;

        [SerializeField]
        WordEntity _looseEarthPrefab;

        [SerializeField]
        GameObject[] _fires;

        bool _bridgeIsSetted;
        LooseEarthAI _looseEarth;
        public override void initialize()
        {
            base.initialize();
            proposeNextState(WordEntityState.IDLE, 0);
            _bridgeIsSetted = false;
            _floorCollider.SetActive(false);
            _entity.enableSensors(false);
            // Requires at least one registered instance of the loose-earth prefab; the first one
            // gets this bridge as its reference.
            _looseEarth = _entity.level.levelsManager.getEntityReferencesByPrefab(_looseEarthPrefab)[0].GetComponent<LooseEarthAI>();
            _looseEarth.setBridgeReference(this);
            // Exactly three fire objects are expected; all start hidden.
            _fires[0].SetActive(false);
            _fires[1].SetActive(false);
            _fires[2].SetActive(false);
           
        }
        public override bool canUse(int useIndex)
        {
            // Use 0 is allowed only while the bridge is down and use 1 only while it is set.
            // Otherwise availability rests on the USE_START transition check.
            if ((useIndex == 0 && _bridgeIsSetted) || (useIndex == 1 && !_bridgeIsSetted))
            {
                return false;
            }
            return _statesMachine.validateStateTransition(WordEntityState.USE_START, 0);
        }

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
        {
            Debug.Log("startUse");
            _player = user;
            _playerCompletedUse = false;
            if (_statesMachine.validateStateTransition(WordEntityState.USE_START, 0))
            {
                _currentUseIndex = useIndex;
                // For STEPS usage each start spends one step, and the use counts as completed once
                // the counter reaches zero. For example, with 3 steps the third start completes
                // it. Other usage types leave completion to be set elsewhere.
                if (_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS)
                {
                    _usingData[_currentUseIndex].currentUsingSteps--;
                    if (_usingData[_currentUseIndex].currentUsingSteps <= 0)
                    {
                        _playerCompletedUse = true;
                    }
                }
                proposeNextState(WordEntityState.USE_START, _currentUseIndex);
                return true;
            }
            return false;
        }

        protected override void useCompletedStart()
        {
            // Use 0 sets the bridge, enables its floor and consumes the held item. Any other index
            // removes the floor without touching the hand item.
            if (_currentUseIndex == 0)
            {
                _floorCollider.SetActive(true);
                _bridgeIsSetted = true;
                _player.discardHandItem();
            } else {
                _floorCollider.SetActive(false);
                _bridgeIsSetted = false;
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            switch (animationName)
            {
                case "appear":
                case "hurt":
                case "use_failed":
                case "attack":
                    proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;
                case "use_completed":
                    // Completing a use flips the idle sub-state, 0 to 1 or 1 to 0, to match the
                    // bridge's new state.
                    if (currentSubStateId == 0)
                        proposeNextState(WordEntityState.IDLE, 1);
                    else
                        proposeNextState(WordEntityState.IDLE, 0);
                    break;
                case "use_start":
                    // The fire plays only when use 1 has completed; the coroutine starts before
                    // startUseFinalized handles the outcome.
                    if(_currentUseIndex == 1 && _playerCompletedUse)
                    {
                        StartCoroutine("startFire");
                    }
                    startUseFinalized();
                    break;
                case "dying":
                    proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break;
            }
        }

        public void canBeActivated()
        {
            Debug.Log("<color=red>--- canBeActivated ---</color>");
             _entity.enableSensors(true);
        }

        /// <summary>
        /// Fire 0 appears at once, fires 1 and 2 after 0.3 s, and all three go out 0.8 s later,
        /// about 1.1 s after the start.
        /// </summary>
        IEnumerator startFire() {
            _fires[0].SetActive(true);
            yield return new WaitForSeconds(0.3f);
            _fires[1].SetActive(true);
            _fires[2].SetActive(true);
            yield return new WaitForSeconds(0.5f);
            yield return new WaitForSeconds(0.3f);
            _fires[0].SetActive(false);
            _fires[1].SetActive(false);
            _fires[2].SetActive(false);
        }
    }
}
