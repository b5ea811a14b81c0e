/*
 * Drives a mineral vein artifact with two uses, torch (index 0) and hammer (index 1), through
 * MineralVeinFSM. Entering USE_COMPLETED calls resolveAfterUsingActions. For the torch, it
 * discards the player's held item, shows the torch in its base and turns off the torch word's
 * activation. For the hammer, it waits until the step counter reaches zero, then drops the vein
 * either on the stopped cart or on the player and freezes player movement. The _cartStopper
 * trigger, registered in initializeFSM, stops a MinecartLvl1AI once per initialize, and the
 * resulting _cartAlreadyStopped flag decides which fall happens. The particle helpers stop a
 * system before hiding it and play it only once it is active.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano {
    //--------------------------------------------
    public class MineralVeinAI : ArtifactAI {

        //---------[ INSPECTOR ]------------------

        [SerializeField] private GameObject _torchInBase;

        [SerializeField] private FallingRubyVein _fallingRubyVein;
        [SerializeField] private Vector2 _rubyFallingForce;

        [SerializeField] private ColliderEventsController _cartDetector;
        [SerializeField] private ColliderEventsController _cartStopper;


        [SerializeField] private FallingStalactites[] _stalactites;

        [SerializeField] private ParticleSystem[] _stalactiteParticles;
        [SerializeField] private ParticleSystem _rubyFallParticles;
        [SerializeField] private ParticleSystem _rubyHurtParticles;

        //---------[ FIELDS ]--------------------

        public bool cartIsDown { get; private set; }

        private bool _cartAlreadyStopped;

        private Word _torchWord;

        //-----------[ INITIALIZE ]------------------

        protected override void initializeFSM() {

            _statesMachine = new MineralVeinFSM(_entity, this, _animations, _sounds);

           // The stopper callback is attached when the state machine is built, so it is in place
           // before initialize runs.
           _cartStopper.triggerEventHandler = (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) => {
                cartInStopZone(isTrigger, onEnter, hitObject, colliderId);
           };
        }

        #region public methods

        public override void initialize() {
            base.initialize();

            proposeNextState(WordEntityState.IDLE);

            _torchInBase.SetActive(false);

            cartIsDown = false;
            _cartAlreadyStopped = false;

            _entity.enableSensors(true);

            // The falling vein is handed this AI when initialized.
            _fallingRubyVein.initialize(this);

            for (int i = 0; i < _stalactites.Length; i++) {
                _stalactites[i].resetToInitialState();
            }

           // The first call also looks up and caches the torch word. Later calls only toggle it.
           enableTorchWordActivation(true);
           enableStalactitesParticles(false);
           enableRubyFallPartibles(false);
           enableRubyHurtPartibles(false);
        }

        public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null) {

            if (useIndex == 0) {
                // The torch use finalizes itself on a 0.6 s timer, because MineralVeinFSM plays no
                // use_start animation for index 0. The timer is set before base.startUse runs, so
                // it fires even if that call returns false.
                Invoke("startUseFinalized", 0.6f);
            }

            Debug.Log("--- startUse ---");
            
            if (useIndex == 1) {
                // Hurt particles start as soon as a hammer use is requested, before the base call
                // decides whether the use is accepted.
                enableRubyHurtPartibles(true);
            }
            
            return base.startUse(user, useIndex, activatorID);
        }


        public void resolveAfterUsingActions() {
            Debug.Log("_currentUseIndex: " + _currentUseIndex);

            switch (_currentUseIndex) {
                case 0://torch
                    putTorchInBase();
                    break;

                case 1://hammer
                    // While steps remain (currentUsingSteps above 0), a completed hammer use has
                    // no effect here.
                    if (_usingData[_currentUseIndex].currentUsingSteps > 0) {

                    }
                    else {
                        // If the cart was already stopped, the vein falls on the cart and movement
                        // returns after 2 s. Otherwise it falls on the player, with no restore
                        // scheduled here.
                        if (_cartAlreadyStopped) {
                            fallRockOverCart();
                            Invoke("enablePlayerMovement", 2.0f);
                        }
                        else {
                            fallRockOverPlayer();
                        }

                        // Both outcomes freeze player movement and turn off this vein's sensors.
                        disablePlayerMovement();
                        _entity.enableSensors(false);
                    }
                    break;
            }
        }

        public void resolveUseFailed() {
            proposeNextState(WordEntityState.IDLE);
        }

        private void putTorchInBase() {
            _player.discardHandItem();
            _torchInBase.SetActive(true);

            // LevelDark is optional; without it the torch is only shown and the word disabled.
            if (_entity.level.GetComponent<LevelDark>() != null) {
                _entity.level.GetComponent<LevelDark>().setAntorchInPlace();
            }

            enableTorchWordActivation(false);

            // MineralVeinFSM allows USE_COMPLETED to go to IDLE, which ends the torch use.
            proposeNextState(WordEntityState.IDLE);
        }

        //move the minestones like pendulum
        public void moveStalactitesInPendulum() {
            for (int i = 0; i < _stalactites.Length; i++) {
                _stalactites[i].moveLikePendulum();
            }
        }

        private void fallRockOverPlayer() {
           _fallingRubyVein.gameObject.SetActive(true);
            _fallingRubyVein.fallOverPlayer(_rubyFallingForce);

            // The stalactites fall 1.7 s after the vein, and their particles start at the same
            // moment.
            Invoke("fallStalactites", 1.7f);
        }

        void fallStalactites() {
            for (int i = 0; i < _stalactites.Length; i++) {
                _stalactites[i].fallOverPlayer();
            }

            enableStalactitesParticles(true);
        }

        private void fallRockOverCart() {
            _fallingRubyVein.gameObject.SetActive(true);
            _fallingRubyVein.fallOverCart(_rubyFallingForce);

            _player.inActionZone = false;
        }

        private void disablePlayerMovement() {
            // Movement is left alone while the player machine is in its DYING state.
            if (PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.DYING) return;

            _player.forceStopMovementAfterCompleteSquareProcess(false);
            _player.toPlayerMineCart().activeDash(false);
        }

        private void enablePlayerMovement() {
            // This is checked when the delayed call fires, 2 s after the fall, so a player who
            // died meanwhile is not given movement back.
            if (_player.isDying) return;

            _player.forceStopMovementAfterCompleteSquareProcess(true);
            _player.tutorialDetector.removeTutorials();
            _player.toPlayerMineCart().activeDash(true);
        }

        private void cartInOclusionZone(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
            if (hitObject.tag != "Detector") return;

            Debug.Log("<color=orange>Cart in OCLUSION Zone: </color>" + hitObject.name);

            if (onEnter) {
                _entity.enableSensors(false);
            }
            else {
                _entity.enableSensors(true);
            }
        }

        private void cartInStopZone(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
            // Only the first entry of a Detector-tagged object counts. The flag is set before
            // anything else, so later triggers are ignored until initialize.
            if (!onEnter || hitObject.tag != "Detector" || _cartAlreadyStopped) return;

            _cartAlreadyStopped = true;

            Debug.Log("<color=orange>Cart in STOP Zone: </color>" + hitObject.name);

            _entity.enableSensors(true);

            // The flag stays set even when the hit object has no WordEntity parent or is not a
            // MinecartLvl1AI artifact.
            WordEntity entity = hitObject.GetComponentInParent<WordEntity>();

            if (entity != null) {

                if (entity.isArtifact()) {
                    MinecartLvl1AI minecart = entity.GetComponent<MinecartLvl1AI>();

                    if (minecart != null) {
                        minecart.stopByMineralVein();
                    }
                }
            }
        }

        private void enableTorchWordActivation(bool activate) {
            // The torch word comes from the first level entity spawned from the prefab that
            // usingData[0] requires. If none exists yet, _torchWord stays null and the lookup is
            // retried on the next call.
            if (_torchWord == null) {
                List<WordEntity> entitysReferences = _entity.word.level.levelsManager.getEntityReferencesByPrefab(_entity.ToArtifact().usingData[0].required);

                if (entitysReferences != null && entitysReferences.Count > 0) {
                    _torchWord = entitysReferences[0].word;
                }
            }

            if (_torchWord != null) {
                _torchWord.enableActivation(activate);
            }
        }

        public void startPlayerCover() {
            _player.showCover();

            enableRubyFallPartibles(true);
        }

        /// <summary>
        /// When switching on, the object is activated before Play; when switching off, Stop runs
        /// before the object is hidden.
        /// </summary>
        private void enableStalactitesParticles(bool value) {
            for (int i = 0; i < _stalactiteParticles.Length; i++) {
                if (!value) {
                    _stalactiteParticles[i].Stop();
                }

                _stalactiteParticles[i].gameObject.SetActive(value);
                
                if (value) {
                    _stalactiteParticles[i].Play();
                }
            }
        }

        private void enableRubyFallPartibles(bool value) {
            if (!value) {
                _rubyFallParticles.Stop();
            }

            _rubyFallParticles.gameObject.SetActive(value);

            if (value) {
                _rubyFallParticles.Play();
            }
        }

        private void enableRubyHurtPartibles(bool value) {
            if (!value) {
                _rubyHurtParticles.Stop();
            }

            _rubyHurtParticles.gameObject.SetActive(value);

            if (value) {
                _rubyHurtParticles.Play();
            }
        }
        #endregion
    }
}
