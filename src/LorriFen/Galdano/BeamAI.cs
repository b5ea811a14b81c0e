/*
 * Runs a beam attack that starts off to one side of the player and slides along x until it reaches
 * them. init places it and plays Idle, startBeam begins the slide, and Update hands over to
 * detectedPlayer once the beam is close. That step plays Attack and queues the player damage and
 * the hits on nearby entities, each 0.8 s later. When the Attack state exits, the animator
 * callback wired in Awake runs complete. complete puts the object back under its stored parent and
 * finalizes it.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class BeamAI : GenericAI
    {

        public float time = 0.1f;
        private GameObject _target;

        protected Magic _entityMagic;
        bool _initializedBeam;

        StateAnimation _animation;
        private Vector3 _boundsInit;
        private List<Word> _listWords;
        private List<WordEntity> _listEntities;
        protected Transform _mainTrans;

        protected Animator _animator;

        WordEntitySounds _soundControllerBeam;
        /// <summary>
        /// Routes the child AnimationStateManager's exit event to complete, so leaving the Attack
        /// state ends the beam.
        /// </summary>
        protected override void Awake()
        {
            base.Awake();
            _entityMagic = GetComponent<Magic>();
            AnimationStateManager animationStateManager = GetComponentInChildren<AnimationStateManager>();
            animationStateManager.OnExitEvent = complete;
            _animator = animationStateManager.gameObject.GetComponent<Animator>();
            _animation = new StateAnimation(_animator);
            _soundControllerBeam = GetComponent<WordEntitySounds>();
        }

        protected virtual void Update()
        {
            if (_initializedBeam)
            {

                // Only the sign of dif is used, so the beam moves at a fixed 600 units per second
                // toward the target whatever the gap. For example, with dif = 1500 it closes the
                // distance in about 2.5 s.
                float dif = _target.transform.position.x - gameObject.transform.position.x;
                Vector3 myPos = gameObject.transform.position;
                myPos.x += Mathf.Sign(dif) * 600 * Time.deltaTime;
                gameObject.transform.position = myPos;
                // The stop test measures against player, not _target. Clearing the flag first
                // makes detectedPlayer run once per startBeam.
                if (Mathf.Abs(player.transform.position.x - transform.position.x) < 50)
                {
                    _initializedBeam = false;
                    detectedPlayer();
                }
            }
        }

        /// <summary>
        /// Called with the hash of the animator state being exited; only the Attack exit does work,
        /// and Idle and unknown states are ignored.
        /// </summary>
        protected virtual void complete(int hashName)
        {
            switch (States.getName(hashName))
            {
                case "Idle":
                    break;
                case "Attack":
                    // Restores the parent saved in detectedPlayer and resets scale before
                    // finalizing, so the pooled object comes back as it was placed.
                    transform.parent = _mainTrans;
                    transform.localScale = Vector3.one;
                    _animator.enabled = false;
                    finalize();
                    _entityMagic.finalize();
                    gameObject.SetActive(false);
                    break;
            }
        }

        public virtual void init(List<Word> listWords, List<WordEntity> listEntities)
        {
            Debug.Log("init laser");
            _listWords = listWords;
            _listEntities = listEntities;
            _animator.enabled = true;
            _animator.Play("Idle", 0, 0f);
            _target = player.gameObject;
            
            // The start side is chosen from the sign of the player's x: -1200 when the player is
            // right of zero, otherwise 1200.
            if (player.transform.position.x > 0)
            {
                gameObject.x(-1200f);
            }
            else
            {
                gameObject.x(1200f);
            }

            _soundControllerBeam.play(WordEntityState.IDLE);
        }

        /// <summary>
        /// Order matters: the parent is saved into _mainTrans before reparenting under the first
        /// word's parent, so complete can restore it. _listWords must hold at least one word.
        /// </summary>
        protected virtual void detectedPlayer()
        {
            Invoke("damagePlayer", 0.8f);
            attackPlayer();
            _mainTrans = transform.parent;
            _target = _listWords[0].gameObject;
            transform.parent = _target.transform.parent;
        }

        public void startBeam()
        {
            _initializedBeam = true;
        }

        protected void damagePlayer()
        {
            // Damage applies only if the player is within 250 units on x when the delayed call
            // fires; a player who moved away in the 0.8 s takes none.
            float myDistance = Mathf.Abs(player.transform.position.x - transform.position.x);
        
            if (Mathf.Abs(myDistance) < 250)
            {
                player.showDamage(_entityMagic.elementalAttackStrength[0], (int)_entityMagic.damage, true);
            }
        }

        void attackPlayer()
        {
            _animator.enabled = true;
            _animator.Play("Attack");
            player.resetCollision();
            _soundControllerBeam.play(WordEntityState.ATTACK);
            Invoke("destroyIcebergs", 0.8f);
        }

        /// <summary>
        /// Hits each initialized autonomous entity within 255 units on x, passing the magic's
        /// damage and elemental strengths.
        /// </summary>
        void destroyIcebergs () {
            for (int i = 0; i < _listEntities.Count; i++)
            {
                if (_listEntities[i].isAutonomousEntity() && _listEntities[i].ToAutonomousEntity().initialized)
                {
                    float myDistance = Mathf.Abs(_listEntities[i].transform.position.x - transform.position.x);
                    if (myDistance < 255)
                    {
                        _listEntities[i].ToAutonomousEntity().hitWithElement(_entityMagic.ToMagic().damage, _entityMagic.elementalAttackStrength, _entity);
                    }
                }
            }
        }
    }
}
