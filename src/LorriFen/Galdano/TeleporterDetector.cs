/*
 * Detects when the player and an autonomous enemy are inside different child trigger zones of a
 * teleporter at the same time. It then sends the player back through
 * WordsLevelTeleporter.backToSameLine. Awake routes every child ColliderEventsController to one
 * handler and tags each with its array index. initialize must supply the teleporter and level
 * before any trigger event arrives, since resolving a match uses both. Each enter or exit event
 * updates a flag and the id of the zone it came from, then re-checks the pair.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TeleporterDetector : MonoBehaviour
    {
        private ColliderEventsController[] _triggers;
        private bool _isPlayerInside;
        private bool _enemyComesInTheOtherSide;
        private WordsLevelTeleporter _teleporter;
        private WordsLevel _level;

        private int _playerDetectorIndex;
        private int _enemyDetectorIndex;

        public TeleporterDetector()
        {
        }

        private void Awake()
        {
            _triggers = GetComponentsInChildren<ColliderEventsController>();

            for (int i = 0; i < _triggers.Length; i++) {
                _triggers[i].triggerEventHandler = triggerEventHandler;
                // Each child reports its events with an id, registered here as its array index, so
                // the handler can tell which zone fired.
                _triggers[i].registerID(i);
            }
        }
        public void initialize(WordsLevelTeleporter teleporter, WordsLevel level) {
            _teleporter = teleporter;
            _level = level;
            _isPlayerInside = false;
            _enemyComesInTheOtherSide = false;
        }


        private void triggerEventHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
            
            
            if (hitObject.tag == "Player") {
                Player player = hitObject.GetComponentInParent<Player>();
                if (player) {
                    // An exit event sets the flag to false, so the flag reflects the most recent
                    // player event from any zone.
                    _isPlayerInside = onEnter;
                    _playerDetectorIndex = colliderId;
                    player.control.stopVibration();
                }
                   
            }
            else if (hitObject.tag == "WordEntity") {
                WordEntity enemy = hitObject.GetComponentInParent<WordEntity>();
                // Only autonomous word entities count as enemies. Other objects tagged WordEntity
                // are ignored.
                if (enemy && enemy.isAutonomousEntity()) {
                    _enemyComesInTheOtherSide = onEnter;
                    _enemyDetectorIndex = colliderId;
                }
                   
            }

            resolveDetectorRelation();
        }
        private void resolveDetectorRelation() {
            if (_isPlayerInside && _enemyComesInTheOtherSide) {
                // The player is sent back only when the two were seen in different zones. Both
                // inside the same zone does nothing.
                if (_playerDetectorIndex != _enemyDetectorIndex) {
                    DetectCollision player = _level.levelsManager.player.transform.GetComponentInChildren<DetectCollision>();
                    _teleporter.backToSameLine(player.gameObject);
                }
            }
        }
    }
}
