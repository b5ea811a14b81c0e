/*
 * Runs a bookshelf that uses BeamAI's horizontal approach and then falls instead of firing a beam.
 * When the base Update reaches the player, the overridden detectedPlayer moves the shelf under a
 * word line and sets it falling. Update drops it until it hits the floor height, where
 * finishAttack swaps in the broken sprite and schedules reload. reload resets the position, sprite
 * and parent and deactivates the object. While falling, the trigger sensor damages the player on
 * contact.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class BookShelveAttackAI : BeamAI
    {
        public SpriteRenderer spriteRenderer;
        public Sprite spriteDestroyed;
        public ColliderEventsController attack;

        bool _isFall;
        bool _getGround;
        Vector3 _initPos;
        Sprite _fisrtSprite;
        WordEntitySounds _sounds;

        protected override void Awake()
        {
            base.Awake();
            _initPos = transform.position;
            _fisrtSprite = spriteRenderer.sprite;
            // While _getGround is false, a Player entering the trigger calls damagePlayer, which
            // still requires the 250-unit range.
            attack.triggerEventHandler = sensorTriggerEvent;
            _sounds = GetComponent<WordEntitySounds>();
        }

        void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex) {
            if (onEnter && hitObject.tag == "Player" && !_getGround ) {
                damagePlayer();
            }
        }

        protected override void Update()
        {
            base.Update();
            // Falls at 1500 units per second. For example, from y = 400 at 60 fps it drops 25
            // units a frame and reaches -200 in about 0.4 s. The frame that passes -200 is snapped
            // back to exactly -200 before finishAttack.
            if (_isFall && !_getGround)
            {
                if (transform.position.y >= -200f) { 
                    transform.Translate(0, -1500f* Time.deltaTime, 0);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, -200f,transform.position.z);
                    finishAttack();
                }
            }
        }
        private void finishAttack()
        {
            Debug.Log("--- finishAttack ---");
            _isFall = false;
            _getGround = true;
            spriteRenderer.sprite = spriteDestroyed;
            _sounds.play(WordEntityState.ATTACK);
            _animator.Play("LibrarySmash2", 0, 0f);
            // The broken shelf stays visible for 4 s before reload returns it to its start state.
            Invoke("reload", 4f);
        }

        public override void init(List<Word> listWords, List<WordEntity> listEntities)
        {
            // The base places the object at ±1200 on x; resetting to _initPos afterwards keeps the
            // shelf's authored start position.
            base.init(listWords, listEntities);
            _isFall = false;
            _getGround = false;
            transform.parent = _mainTrans;
            transform.position = _initPos;
        }

        private void reload() {
            transform.parent = _mainTrans;
            finalize();
            _entityMagic.finalize();
            _getGround = false;
            transform.position = _initPos;
            spriteRenderer.sprite = _fisrtSprite;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Replaces the beam attack entirely: no damage is scheduled here, and contact damage comes
        /// from the trigger sensor while falling.
        /// </summary>
        protected override void detectedPlayer()
        {
            Debug.Log("detectedPlayer");
            transform.parent = _entity.level.wordlines[1].transform;
            _isFall = true;
        }
    }
}
