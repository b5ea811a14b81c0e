/*
 * Runs a trap-style halberdier enemy that attacks a player standing in its effector trigger and
 * dies only to specific causes. A projectile on the first defense collider, an acid bomb on the
 * second, and a thunder element hit each propose DYING with their own sub-state: 1, 0 and 2.
 * Animation completion moves the enemy back to IDLE, or from dying to DEAD. Damage is dealt only
 * to the player currently tracked by the effector.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    public class HalberdierSoldierMadeleineAI : TrapAI
    {        
        protected PlayerMadeleine _playerMadeleine;

        protected override void Awake()
        {            
            base.Awake();
            // Handlers and the FSM are set up after base.Awake, before the defense colliders are
            // wired.
            _animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);
            initializeFSM();
            Debug.Log("<color=blue>HalberdierSoldierMadeleineAI.Awake()</color>");
            _entity.defense[0].triggerEventHandler = defenseHit;
            // The acid bomb handler is wired only when exactly two defense colliders exist.
            if(_entity.defense.Length == 2){
                _entity.defense[1].triggerEventHandler = defenseHit2D;
            }            
        }

        public override void initialize()
        {
            base.initialize();
            // Clears any player remembered from a previous use, so no attack fires before the
            // player enters the trigger again.
            _playerMadeleine = null;
        }

        private void defenseHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
            if(!onEnter){
                return;
            }
            Debug.Log("<color=blue>RECIBE SU CAÑONAZO</color>");
            // Only objects tagged "Projectile" kill through the first collider. This uses
            // sub-state 1.
            if(hitObject.tag == "Projectile"){
                this.proposeNextState(WordEntityState.DYING, 1);
            }
        }

        private void defenseHit2D(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
            if(!onEnter){
                return;
            }
            // Identifies an acid bomb by its parent's clone name, then finalizes the bomb even if
            // the DYING proposal is refused.
            if(hitObject.transform.parent.name == "AcidBomb(Clone)"){
                this.proposeNextState(WordEntityState.DYING, 0);
                hitObject.transform.parent.GetComponent<HandEquipment>().finalize();
            }
        }

        protected override void effectorTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
        {
            if (hitObject.tag == "Player")
            {
                // The player is remembered on entering the trigger and forgotten on leaving it.
                if (onEnter)
                {
                    _playerMadeleine = hitObject.GetComponentInParent<PlayerMadeleine>();
                }
                else
                {
                    _playerMadeleine = null;
                }
            }
        }

        //Implements here the attack system based in materials instead energies ----------------------------
        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
        {          
            // Only thunder has any effect here, and all other elements are ignored. Thunder
            // removes the full initial hit points, but only if DYING is accepted.
            if(element == WordEntity.Element.THUNDER){                
                if(this.proposeNextState(WordEntityState.DYING, 2)){
                    _entity.modifyHitPoints(-_entity.initialHitPoints);
                    if (_changeColorWord != null)
                    {
                        _changeColorWord.updateDamageMobWord(points);
                    }
                }
                return;
            }
        }

        protected override void animationCompletedEvent(string animationName)
        {
            switch(animationName){
                case "appear":
                    this.proposeNextState(WordEntityState.IDLE, 0);
                    break;
                case "attack":
                    this.proposeNextState(WordEntityState.IDLE, 0);
                    break;
                case "dying":
                    // Keeps the dying sub-state, so the dead pose matches the cause of death.
                    this.proposeNextState(WordEntityState.DEAD, currentSubStateId);
                    break;
                case "hurt":
                    this.proposeNextState(WordEntityState.IDLE, 0);
                    break;
            }
        }

        protected override void registerDamageToTargets()
        {
            if (_playerMadeleine != null)
            {
                // The damage value is cast to int, which truncates it. For example, 12.7 becomes
                // 12.
                _playerMadeleine.registerDamage((int)_entity.ToAutonomousEntity().damage, false);
            }
        }

        public override void validateAttackConditions()
        {
            // An attack is proposed only while a player is inside the trigger.
            if (_playerMadeleine != null)
            {
                proposeNextState(WordEntityState.ATTACK, 0);
            }
        }


    }

}
