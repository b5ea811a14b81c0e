/*
 * Holds methods for animation events on this GameObject and passes them on to the Player, Boss and
 * PlayerMask in the hierarchy. Start fills player and the mask from parent objects. boss is filled
 * only from outside, such as the Inspector. Several methods check their target first and log when
 * it is missing, so a clip that fires before setup logs instead of throwing in those methods.
 */
using UnityEngine;
namespace LorriFen.Galdano {
    public class AnimationEvents : MonoBehaviour {

        public Player player;
        public Boss boss;

        private PlayerMask _playerMask;

        void Start() {
            // GetComponentInParent searches this object and its ancestors and overwrites any value
            // set in the Inspector, leaving null when no Player is found.
            player = GetComponentInParent<Player>();
            _playerMask = GetComponentInParent<PlayerMask>();
        }

        public void throwItem() {
            if (player != null) {
                player.throwItem();
            } else {
                Debug.LogError("No se ha seteado el player a la clase AnimationEvents");
            }
        }

        public void swapItem() {
            if (player != null) {
                // The flag is set before activateWord runs, so that call already sees the down
                // press as completed.
                player.downPressCompleted = true;
                player.activateWord();
            } else {
                Debug.Log("No se ha seteado el player a la clase AnimationEvents");
            }

            // Independent of the player branch: a set boss receives takeItem even when no player
            // is set.
            if (boss != null){
                boss.takeItem();
            }
        }

        public void deathByBoss() {
            if (boss != null) {
                player.playerDeathByBoss();
                Debug.Log("takeItem");
            } else {
                Debug.Log("No se ha seteado el boss a la clase AnimationEvents");
            }
        }

        public void handBoss() {
            if (boss != null) {
                boss.appearHand();
            } else {
                Debug.Log("No se ha seteado el boss a la clase AnimationEvents");
            }
        }

        public void customAttackTrigger() {
            player.customAttackTrigger();
        }

        public void putMask(PlayerMask.SideMask side) {
            // With no PlayerMask among the parents, the event is ignored without a log.
            if (_playerMask == null) return;
            _playerMask.putMask(side);
        }
    }
}
