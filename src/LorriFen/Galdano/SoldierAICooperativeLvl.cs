/*
 * A stationary soldier in a cooperative level that holds a player blocker collider until it is
 * killed. It attacks or turns toward the player only while the player is near and _canAttackGuts
 * is true. A LIGHT hit from an entity carrying HandEquipment finalizes that equipment, clears the
 * flag, plays the Soldier_guts animation with two hurt sounds and tells the gryphowl controller to
 * attack. killSoldier proposes dying, moves the blocker far away and deactivates it shortly after;
 * initialize restores the blocker and the flag for reuse.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class SoldierAICooperativeLvl : MobAI
    {
        [SerializeField] Transform _playerBlocker;
        private HandEquipment _guts;
        /// <summary>
        /// Reports the same flag as getCanAttack: true from initialize until the first accepted
        /// LIGHT hit.
        /// </summary>
        public bool canAttackGuts { get { return _canAttackGuts; } }
        public GryphowlCooperativeController gryphowlCooperative;

        private Vector3 _blockerPosition;
        private bool _canAttackGuts = true;


        protected override void Awake()
        {
            base.Awake();
            // Saves the blocker's starting local position so initialize can undo the move made by
            // killSoldier; _playerBlocker must be assigned in the inspector or this line throws.
            _blockerPosition = _playerBlocker.localPosition;
        }
		public bool getCanAttack()
		{
			return _canAttackGuts;
		}


        public override void initialize()
        {
            base.initialize();

            proposeNextState(WordEntityState.IDLE, 0);
            // The same factor is written to the movement component and to the transform so the two
            // agree after reparenting under the word's parent.
            GetComponent<WordEntityMovement>().currentScale = new Vector3(3.5714285f, 3.5714285f, 3.5714285f);
            this.transform.parent = _entity.word.transform.parent;
            this.transform.localScale = Vector3.one * 3.5714285f;
            _canAttackGuts = true;

            _playerBlocker.localPosition = _blockerPosition;
            _playerBlocker.gameObject.SetActive(true);
        }

        protected override void idleState()
        {
			// Neither attack nor turn is proposed unless the player is near and the flag is still
			// set.
			if(_perception.playerIsNear && _canAttackGuts) {
				if(_perception.playerInAttackZone) {
					if(restTimeCompleted()) {
						proposeNextState(WordEntityState.ATTACK, 0);
					}
					
					return;
				}

                else
                {
					// The soldier turns only when the player is near but outside the attack zone
					// and not in front.
					if (!_perception.isTargetInfront)
                    {
						proposeNextState(WordEntityState.TURN, 0);
						return;
					}
                }
			}
		}

        public void killSoldier()
        {
            if(proposeNextState(WordEntityState.DYING, 1))
            {
                // Moving the blocker 10000 units up its local y axis takes it out of the player's
                // way at once; disableBlocker then deactivates it 0.1 s later.
                _playerBlocker.Translate(0, 10000, 0);

                _entity.modifyHitPoints(-100);
                Debug.Log("Se translada collider !!!");
                Invoke("disableBlocker", 0.1f);
            }
        }

        private void disableBlocker()
        {
            _playerBlocker.gameObject.SetActive(false);
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            // Non-LIGHT hits, and LIGHT hits after the flag is cleared, change nothing here,
            // including hit points. hitEntity must be non-null and carry HandEquipment, or the
            // next lines throw.
            if (element == WordEntity.Element.LIGHT && _canAttackGuts)
            {
                _guts = hitEntity.GetComponent<HandEquipment>();

                _guts.CancelInvoke();
                _guts.finalize();

                _canAttackGuts = false;
                _animations.animator.Play("Soldier_guts");
                _sounds.play(WordEntityState.HURT, 0);

                // The second hurt sound (substate 1) plays one second after the first (substate
                // 0).
                Invoke("playSoundHurt", 1);

                // The controller is told to attack only when it is assigned and its init flag is
                // true.
                if (gryphowlCooperative != null && gryphowlCooperative.init)
                {
                    gryphowlCooperative.attackSoilder();
                }
            }
        }

        private void playSoundHurt()
        {
            _sounds.play(WordEntityState.HURT, 1);
        }
    }
}
