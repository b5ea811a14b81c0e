/*
 * Points the player at the key when the door word comes into danger. The key glows and blinks, the
 * tutorial object is shown, and the camera zooms to the key once per level initialization. When
 * the door's entity dies, the key highlight is switched off and the death handler is unsubscribed.
 * Level events hook initializeCameraZoom, which clears the zoom flag, and finalizeEvents, which
 * unhooks both when this level is achieved.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class DreamLevel1Tutorial : WordsLevelTutorial {

        public GameObject activateTutorial;
        public Word _key;
        public Word _door;
        private bool _zoomInKeyActivated;



        protected override void initialize(WordsLevel level) {
            base.initialize(level);
            activateTutorial.SetActive(false);
        }

        protected override void setWordReferences() {
            _level.initializeEvent += new wordsLevelEventDelegate(initializeCameraZoom);
            _level.levelsManager.levelAchievedEvent += new wordsLevelEventDelegate(finalizeEvents);
        }
        

        protected override void overDanger(Word word) {
            if(word == null)
                return;

            
            // The hint only fires while the door is alive and the key's entity has not yet been
            // initialized. The first element of each word's entitiesData is the one checked.
            if(word == _door && _door.entitiesData[0].entity.isLive && !_key.entitiesData[0].entity.initialized) {
                _key.effects.showGlowingEffect(true, 0f);
                _key.effects.showBlinkingEffect(true, 0f);
                activateTutorial.SetActive(true);
                _door.entitiesData[0].entity.ToAutonomousEntity().deadEvent += new entityEventDelegate(killedEntities);

                if (!_zoomInKeyActivated) {
                    _player.initZoomCameraEffect();
                    // The key's x and y are kept and z is forced to -1000 for the camera target.
                    // finishedZoomKey runs when the zoom ends and hands control back.
                    _camera.zoomToPointEffect(new Vector3(_key.transform.position.x, _key.transform.position.y, -1000f), 2f, 0f, 2f, finishedZoomKey);
                    _zoomInKeyActivated = true;
                }
                    
            }
        }

        /// <summary>
        /// Re-enables both dash modes and ends the player's zoom state, which initZoomCameraEffect
        /// started before the zoom.
        /// </summary>
        private void finishedZoomKey() {
            _player.GetComponent<DashMove>().canForceDash = true;
            _player.canDash = true;
            _player.finishedZoomCameraEffect();
        }

        protected void killedEntities(WordEntity entity) {
            if(entity.word == _door) {
                _door.entitiesData[0].entity.ToAutonomousEntity().deadEvent -= new entityEventDelegate(killedEntities);
                _key.effects.showGlowingEffect(false, 0f);
                _key.effects.showBlinkingEffect(false, 0f);
            }
        }

        private void initializeCameraZoom(WordsLevel level) {
            Debug.Log("initializeCameraZoom");
            // Allows the key zoom to play again after the level is re-initialized.
            _zoomInKeyActivated = false;
        }

        private void finalizeEvents(WordsLevel level) {
            if (level != _level)
                return;
            _level.initializeEvent -= new wordsLevelEventDelegate(initializeCameraZoom);
            _level.levelsManager.levelAchievedEvent -= new wordsLevelEventDelegate(finalizeEvents);
        }
    }

}
