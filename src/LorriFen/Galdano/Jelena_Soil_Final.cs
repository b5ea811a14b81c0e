/*
 * The same push-back and slide-away trap as Jelena_Soil, built on JelenaSoilFinalFSM. It also
 * clears the attack-hand flag when pushing. A tool can kill it only while the first referenced
 * entity's SoilFinalAI is not poisoned. It has a timed attack retry: setAttackRestTime proposes
 * IDLE, and three seconds later validateAttackConditions proposes ATTACK if any player is still
 * detected.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Jelena_Soil_Final : TrapAI
	{
        private float _dis = 0;
        public float velMove;
        private bool _catchWord = true;

        protected override void initializeFSM()
		{
			_statesMachine = new JelenaSoilFinalFSM(_entity, this, _animations, _sounds);
        }

        protected override void Awake()
        {
            base.Awake();
        }

        public override void initialize()
        {
            base.initialize();            
            StopAllCoroutines();
            _catchWord = true;
        }

        protected override void registerDamageToTargets()
        {
            
            for (int i = 0; i < _detectedPlayers.Count; i++)
            {
                _detectedPlayers[i].rigibody.AddForce(new Vector2(-500, 0), ForceMode2D.Impulse);                
                _entity.level.levelsManager.player.setCanMove(false);
                // Attack, attack-hand and throw flags are cleared at the push and again in
                // afterPush.
                _entity.level.levelsManager.player.isAttack = false;
                _entity.level.levelsManager.player.isAttackHand = false;
                _entity.level.levelsManager.player.isThrow = false;
                _detectedPlayers[i].animationManager.play("Haimrik__pushed", afterPush);
                Debug.Log("Entro a sobrescribir el ataque en Jelena_Soil");
            }
        }
        void afterPush(string msg)
        {
            _entity.level.levelsManager.player.animationManager.play("Idle", null);
            _entity.level.levelsManager.player.setCanMove(true);
            _entity.level.levelsManager.player.isAttack = false;
            _entity.level.levelsManager.player.isAttackHand = false;
            _entity.level.levelsManager.player.isThrow = false;
        }
        public void afterDead()
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);            
            StartCoroutine(moveToWord());
        }
        IEnumerator moveToWord()
        {
            // x grows by velMove * 2.7 * deltaTime each frame and stops once it reaches 1000; with
            // velMove zero or negative that point is never reached.
            while(transform.position.x < 1000)
            {
                _dis = transform.position.x + velMove * 2.7f * Time.deltaTime;
                transform.position = new Vector3(_dis, transform.position.y, transform.position.z );
                yield return new WaitForEndOfFrame();
            }
        }
        protected override void hitByUsing(WordEntity tool)
        {
            
            Debug.Log("<color=red>entityHitByUsing.....en el Jelena final </color>" + tool);
            // existingEntityReferences[0] must carry a SoilFinalAI. While its poisonSoil is true,
            // tool hits are ignored and hit points stay unchanged.
            if (!_entity.ToAutonomousEntity().existingEntityReferences[0].GetComponent<SoilFinalAI>().poisonSoil)
            {
                _entity.setHitPointsToZero();
                proposeNextState(WordEntityState.DYING);
            }
            
        }
        
        public void setAttackRestTime()
        {
            proposeNextState(WordEntityState.IDLE);
            // Invoke finds the method by its name string, so renaming validateAttackConditions
            // would stop this delayed call.
            Invoke("validateAttackConditions",3f);
        }
        public void validateAttackConditions()
        {
            // The check runs only once per setAttackRestTime; if no player is detected it stays in
            // IDLE.
            if (_detectedPlayers.Count > 0)
            {
                proposeNextState(WordEntityState.ATTACK);
            }
        }
    }

}
