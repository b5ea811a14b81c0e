/*
 * Drives a troll that guards a base point. It chases the player within 900 units of that point
 * horizontally and walks back when the player leaves. Each per-state method reads _perception and
 * proposes the next state, and TURN and BACK_TO_BASE are proposed only while the CircleCollider2D
 * is enabled. On a lethal hit, hitWithElement records the attacker in killedByEntity once the
 * DYING transition is accepted.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TrollAI : TankAttackerAI
    {
        private CircleCollider2D _colliderComponent;

        public WordEntity killedByEntity { get; private set; }

        private void Awake()
        {
            _colliderComponent = GetComponent<CircleCollider2D>();

            base.Awake();

        }

        private void OnEnable()
        {
            // Every enable resets rotation to identity.
            transform.rotation = Quaternion.Euler(0f, 0f, 0f);
        }

        public override void finalize()
        {
            base.finalize();
            // Restores the collider and kinematic body for reuse and forgets the killer.
            GetComponent<CircleCollider2D>().enabled = true;
            GetComponent<Rigidbody2D>().isKinematic = true;
            killedByEntity = null;
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            // A hit that leaves hit points above zero only applies damage and hurt effects. For
            // example, 10 HP hit for 4 leaves 6, with no state change.
            if (_entity.hitPoints - points > 0.0f)
            {
                Debug.Log("<color=red>El enemigo recibe daño: </color>" + points);

                if (_changeColorWord != null) _changeColorWord.updateDamageMobWord(points);
                if (_lifeBar != null) _lifeBar.cropSprite(points);
                _entity.modifyHitPoints(-points);
                _animations.putRedColor();
                _animations.effects.showBloodSplash();
                _sounds.play(WordEntityState.HURT);
            }
            else
            {
                // A lethal hit, such as 10 HP hit for 10, applies damage only if DYING is
                // accepted. If the transition is refused, the hit is dropped and hit points stay
                // unchanged.
                if (proposeNextState(WordEntityState.DYING))
                {
                    killedByEntity = hitEntity;
                    _entity.modifyHitPoints(-points);
                    if (_changeColorWord != null) _changeColorWord.updateDamageMobWord(points);
                    if (_lifeBar != null) _lifeBar.cropSprite(points);
                }
            }
        }

        protected override void idleState()
        {
            if (_entity.level.levelsManager.player.inDyingProcess)
                return;

            if (_perception.playerIsNear)
            {
                if (_perception.playerInAttackZone)
                {
                    if (restTimeCompleted())
                    {
                        proposeNextState(WordEntityState.ATTACK);
                    }
                }
                else
                {
                    if (!_perception.isTargetInfront)
                    {
                        if(_colliderComponent.enabled == true)
                            proposeNextState(WordEntityState.TURN);
                    }
                    else
                    {
                        // Example: a distanceToBase.x of -300 gives 300, which is within 900, so
                        // the troll chases. At -1000 it heads back to base instead.
                        if (Mathf.Abs(_perception.distanceToBase.x) <= 900f)
                        {
                            proposeNextState(WordEntityState.CHASE);
                        }
                        else
                        {
                            if (_colliderComponent.enabled == true)
                                proposeNextState(WordEntityState.BACK_TO_BASE);
                        }
                    }
                }
            } else
            {
                // With the player away, the troll stays idle within 10 units of base and otherwise
                // walks back.
                if(Mathf.Abs(_perception.distanceToBase.x) > 10f)
                {
                    if (_colliderComponent.enabled == true)
                        proposeNextState(WordEntityState.BACK_TO_BASE);
                }
            }
            
            
        }

        protected override void chaseState()
        {
            // The chase ends when the player is no longer near or the troll is beyond 900 units
            // from base. Otherwise it attacks on reaching the attack zone, without the rest check
            // used in IDLE.
            if (!(_perception.playerIsNear && Mathf.Abs(_perception.distanceToBase.x) <= 900f))
            {
                if (_colliderComponent.enabled == true)
                    proposeNextState(WordEntityState.BACK_TO_BASE);
            } else
            {
                if (_perception.playerInAttackZone)
                {
                    proposeNextState(WordEntityState.ATTACK);
                    return;
                }
            }
            
        }

        protected override void backToBaseState()
        {
            if (!_perception.baseInfront) {
                proposeNextState(WordEntityState.TURN);
                return;
            }

            // Turns back toward a player who is near and behind, but only between 10 and 250 units
            // from base.
            if (_perception.playerIsNear && !_perception.isTargetInfront)
            {
                if (Mathf.Abs(_perception.distanceToBase.x) < 250f && Mathf.Abs(_perception.distanceToBase.x) >= 10f)
                {
                    if (_colliderComponent.enabled == true)
                        proposeNextState(WordEntityState.TURN);
                    return;
                }
            }
            if (_perception.baseInfront)
            {
                // On arrival within 10 units the troll turns around.
                if (Mathf.Abs(_perception.distanceToBase.x) < 10f)
                {
                    if (_colliderComponent.enabled == true)
                        proposeNextState(WordEntityState.TURN);
                    return;
                }
            }

        }
    }
}
