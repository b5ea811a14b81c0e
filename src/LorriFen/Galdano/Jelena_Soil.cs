/*
 * A trap AI that pushes detected players back instead of using the default damage, then slides
 * away after death. registerDamageToTargets gives each detected player an impulse of -500 on x,
 * stops the level player's movement and plays the pushed animation. That animation's callback,
 * afterPush, restores idle and movement. afterDead mirrors the sprite and starts moveToWord, and
 * initialize stops that coroutine.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class Jelena_Soil : TrapAI
	{
        private float _dis = 0;
        /// <summary>
        /// Base speed for the slide after death; it is scaled by 2.7 per second.
        /// </summary>
        public float velMove;
        private bool _catchWord = true;

        protected override void initializeFSM()
		{
			_statesMachine = new JelenaSoilFSM(_entity, this, _animations, _sounds);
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
                // The push always points toward negative x, whatever the trap's facing.
                _detectedPlayers[i].rigibody.AddForce(new Vector2(-500, 0), ForceMode2D.Impulse);                
                _entity.level.levelsManager.player.setCanMove(false);
                _detectedPlayers[i].animationManager.play("Haimrik__pushed", afterPush);
                Debug.Log("Entro a sobrescribir el ataque en Jelena_Soil");
            }
        }
        void afterPush(string msg)
        {
            _entity.level.levelsManager.player.animationManager.play("Idle", null);
            _entity.level.levelsManager.player.setCanMove(true);
            _entity.level.levelsManager.player.isAttack = false;
            _entity.level.levelsManager.player.isThrow = false;
        }
        public void afterDead()
        {
            transform.localScale = new Vector3(transform.localScale.x * -1, transform.localScale.y, transform.localScale.z);            
            StartCoroutine(moveToWord());
        }
        IEnumerator moveToWord()
        {
            // With velMove 100, x grows by 270 per second until it reaches 1000.
            while(transform.position.x < 1000)
            {
                _dis = transform.position.x + velMove * 2.7f * Time.deltaTime;
                transform.position = new Vector3(_dis, transform.position.y, transform.position.z );
                yield return new WaitForEndOfFrame();
            }
            
        }
    }

}
