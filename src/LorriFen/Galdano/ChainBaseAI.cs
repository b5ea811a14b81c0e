/*
 * Artifact where the player builds a hanging chain in three uses: use 0 shows the stake, use 1
 * secures it into the wall, and use 2 shows and attaches the chain. canUse allows each use only
 * for a certain mix of active stake and chain objects, and refuses every use once the chain is
 * assembled. A use completed in startUseFinalized discards the player's hand item and applies that
 * use's effect. Attaching the chain to an unsecured stake lets both fall for three seconds, then
 * resets them to hidden. _chainAssembled survives initialize, which rebuilds the assembled look
 * when it is set.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChainBaseAI : ArtifactAI
    {
        [SerializeField]
        private Rigidbody2D _stakeObject;
        [SerializeField]
        private SheryanChainController _chainObject;

        /// <summary>
        /// True once the stake has been shifted into its secured spot; it stops the stake from
        /// being shifted twice.
        /// </summary>
        private bool _stakeSecured;
        /// <summary>
        /// Snapshot of the stake's transform taken in Awake, used to put the stake back on
        /// initialize and after a failed assembly.
        /// </summary>
        private TransformBackup _stakeBackup;

        /// <summary>
        /// Once true, every use is refused; neither initialize nor finalize clears it.
        /// </summary>
        private bool _chainAssembled;

        private int _lastUseIndex = -1;

        protected override void Awake()
        {
            base.Awake();
            _stakeBackup = new TransformBackup(_stakeObject.transform, true);
        }

        public override void initialize()
        {
            base.initialize();
            _stakeObject.gameObject.SetActive(false);
            _stakeSecured = false;
            // The stake is hidden, unsecured and returned to its saved transform before the
            // assembled case is rebuilt.
            _stakeBackup.pasteTransformData(_stakeObject.transform);

            _chainObject.gameObject.SetActive(false);
            _chainObject.initialize();

            if (_chainAssembled == true)
            {
                _stakeObject.gameObject.SetActive(true);
                // secureStake shifts from the restored position, so an assembled stake ends at the
                // same secured spot each time.
                secureStake();
                _chainObject.gameObject.SetActive(true);
            }
        }

        public override void finalize()
        {
            base.finalize();
            _chainObject.finalize();
            // Clears any motion left from a fall and restores the stake's kinematic, hinged setup.
            _stakeObject.velocity = Vector3.zero;
            _stakeObject.isKinematic = true;
            _stakeObject.GetComponent<HingeJoint2D>().enabled = true;

            // Unparents the last user's transform if a user has been recorded.
            if (_player != null)
            {
                _player.transform.parent = null;
            }
        }

        public override bool canUse(int useIndex)
        {
            if (_chainAssembled == true)
            {
                return false;
            }
            else
            {
                Debug.Log("<color=magenta>useIndex: " + useIndex + "</color>");
                // Example: stake and chain hidden allows use 0 and rejects uses 1 and 2; stake
                // shown and chain hidden allows uses 1 and 2 and rejects use 0. Use 2 does not
                // check _stakeSecured, and other indices skip these checks, so the FSM check
                // decides.
                switch (useIndex)
                {
                    case 0:     //USO PARA TOMAR UNA ESTAQUILLA QUE HAY EN EL SUELO
                        if (_stakeObject.gameObject.activeSelf == true ||
                            _chainObject.gameObject.activeSelf == true)
                        {
                            return false;
                        }
                        break;
                    case 1:     //USO PARA CLAVAR UNA ESTAQUILLA EN LA PARED DE PIEDRA
                        if (_stakeObject.gameObject.activeSelf == false ||
                            _chainObject.gameObject.activeSelf == true)
                        {
                            return false;
                        }
                        break;
                    case 2:     //USO PARA AGREGAR LA CADENA AL SOPORTE CON LA ESTAQUILLA (YA CLAVADA)
                        if (_stakeObject.gameObject.activeSelf == false ||
                            _chainObject.gameObject.activeSelf == true)
                        {
                            return false;
                        }
                        break;
                }
                return _statesMachine.validateStateTransition(WordEntityState.USE_START, useIndex);
            }
        }
        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
        {
            Debug.Log("startUse");
            _player = user;
            _playerCompletedUse = false;
            // The transition is checked with substate 0 whatever the use index.
            if (_statesMachine.validateStateTransition(WordEntityState.USE_START, 0))
            {
                _currentUseIndex = useIndex;
                // For STEPS usage each call takes one step, and the use completes when the count
                // reaches zero or below; for example, 3 steps need three startUse calls.
                if (_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS)
                {
                    _usingData[_currentUseIndex].currentUsingSteps--;
                    if (_usingData[_currentUseIndex].currentUsingSteps <= 0)
                    {
                        _playerCompletedUse = true;
                    }
                    Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
                }

                _lastUseIndex = useIndex;
                proposeNextState(WordEntityState.USE_START);
                Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
                return true;
            }
            else
            {
                return false;
            }
        }

        public override void startUseFinalized()
        {
            Debug.Log("Start Use Finalized: " + currentState + " - _playerCompletedUse: " + _playerCompletedUse);
            // Late callbacks are ignored once the state has left USE_START.
            if (currentState != WordEntityState.USE_START)
            {
                return;
            }
            if (_playerCompletedUse == true)
            {
                proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
                _usingEndedHandler(_currentUseIndex);
                enableScenaryObjects();
            }
            else
            {
                proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
            }
            // Cleared so the next use starts uncompleted.
            _playerCompletedUse = false;
        }

        private void enableScenaryObjects()
        {
            // The hand item is discarded on every completed use, before its effect is applied.
            _player.discardHandItem();
            switch (_currentUseIndex)
            {
                case 0: //USO PARA TOMAR UNA ESTAQUILLA QUE HAY EN EL SUELO
                    _stakeObject.gameObject.SetActive(true);
                    break;
                case 1: //USO PARA CLAVAR UNA ESTAQUILLA EN LA PARED DE PIEDRA
                    if (_stakeSecured == false)
                    {
                        secureStake();
                    }
                    break;
                case 2: //USO PARA AGREGAR LA CADENA AL SOPORTE CON LA ESTAQUILLA (YA CLAVADA)
                    _chainObject.gameObject.SetActive(true);
                    _chainObject.initialize();
                    if (_stakeSecured == false)
                    {
                        // The chain was attached to an unsecured stake, so both fall and are later
                        // reset instead of assembling.
                        startObjectsFalling();
                    } else
                    {
                        _chainAssembled = true;
                    }
                    break;
            }
        }

        private void secureStake()
        {
            Debug.Log("Se aseguro la cadena.");
            _stakeSecured = true;
            // Moves the stake 10 units against its own up direction in world space.
            _stakeObject.transform.Translate(-_stakeObject.transform.up * 10, Space.World);
        }

        private void startObjectsFalling()
        {
            _stakeObject.isKinematic = false;
            _stakeObject.GetComponent<HingeJoint2D>().enabled = false;
            _chainObject.startFalling();
            // Invoke uses the method name as a string, so renaming stopFalling would leave the
            // call without a target.
            Invoke("stopFalling", 3f);
        }

        private void stopFalling()
        {
            // Leaves the stake and chain as initialize does when unassembled, so use 0 is
            // available again.
            _stakeObject.velocity = Vector3.zero;
            _stakeObject.isKinematic = true;
            _chainObject.stopFalling();
            _chainObject.finalize();

            _stakeObject.velocity = Vector3.zero;
            _stakeObject.isKinematic = true;
            _stakeObject.GetComponent<HingeJoint2D>().enabled = true;
            _stakeObject.gameObject.SetActive(false);
            _stakeSecured = false;
            _stakeBackup.pasteTransformData(_stakeObject.transform);

            _chainObject.gameObject.SetActive(false);
            _chainObject.initialize();
        }
    }
}
