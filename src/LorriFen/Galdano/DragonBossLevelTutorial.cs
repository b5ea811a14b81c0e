/*
 * Guides the player through the dragon boss's cannon sequence by highlighting one word at a time.
 * startCannonBallTutorial makes the cannon ball glow and blink, turns off forced dashing and zooms
 * the camera to a fixed spot. Taking the cannon ball moves the highlight to the cannon, and
 * startCannonTutorial moves it to the torch. Level events are subscribed in setWordReferences and
 * removed in finalizeEvents once this tutorial's own level is achieved.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class DragonBossLevelTutorial : WordsLevelTutorial {
        [SerializeField]
        private Word _cannonBall;
        [SerializeField]
        private Word _torch;
        [SerializeField]
        private Word _cannon;
        [SerializeField]
        private Transform _tutorialCameraSpot;
        private bool _zoomInCannonBallActivated;
        /// <summary>
        /// Set on the first pickup of the cannon ball, so the highlight moves from cannon ball to
        /// cannon only once; nothing in this class sets it back to false.
        /// </summary>
        private bool _cannonShowed;


        protected override void initialize(WordsLevel level) {
            base.initialize(level);
        }

        public void startCannonBallTutorial(Action middleHandler = null) {
            _cannonBall.effects.showBlinkingEffect(true, 0f);
            _cannonBall.effects.showGlowingEffect(true, 0f);
            _player.GetComponent<DashMove>().canForceDash = false;
            // middleHandler goes unchanged to the camera zoom, so the caller can hook into the
            // zoom; it may be null.
            _camera.zoomToPointEffect(_tutorialCameraSpot.position, 2f, 0f, 2f, null,middleHandler);
        }

        public void startCannonTutorial()
        {
            _torch.effects.showGlowingEffect(true, 0f);
            _torch.effects.showBlinkingEffect(true, 0f);
            _cannon.effects.showGlowingEffect(false, 0f);
            _cannon.effects.showBlinkingEffect(false, 0f);
        }

        protected override void setWordReferences()
        {
            // Removing these in finalizeEvents with new delegate instances works because C#
            // delegates compare equal by target and method.
            _level.initializeEvent += new wordsLevelEventDelegate(initializeCameraZoom);
            _level.levelsManager.levelAchievedEvent += new wordsLevelEventDelegate(finalizeEvents);
        }

        protected override void wordTaken(Word word)
        {
            if (word == null)
                return;

            if (word == _cannonBall)
            {
                if (_cannonShowed)
                    return;

                _cannonShowed = true;
                _cannon.effects.showGlowingEffect(true, 0f);
                _cannon.effects.showBlinkingEffect(true, 0f);
                _cannonBall.effects.showGlowingEffect(false, 0f);
                _cannonBall.effects.showBlinkingEffect(false, 0f);
            }
            if(word == _torch)
            {
                _torch.effects.showGlowingEffect(false, 0f);
                _torch.effects.showBlinkingEffect(false, 0f);
            }
        }

        private void initializeCameraZoom(WordsLevel level) {
            _zoomInCannonBallActivated = false;
        }

        private void finalizeEvents(WordsLevel level) {
            // levelAchievedEvent belongs to the shared levels manager, so other levels'
            // completions also arrive here and are ignored.
            if (level != _level)
                return;
            _level.initializeEvent -= new wordsLevelEventDelegate(initializeCameraZoom);
            _level.levelsManager.levelAchievedEvent -= new wordsLevelEventDelegate(finalizeEvents);
        }


    }

}
