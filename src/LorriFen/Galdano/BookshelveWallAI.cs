/*
 * Drives a bookshelf wall that drops to a fixed height when it goes idle and shows more damaged
 * sprites as it is hit. Awake installs a BookshelveFSM, which calls fallMovement, hurt and death
 * on entering IDLE, HURT and DYING. Update moves the wall down until y goes below -200, then snaps
 * it to -200 and plays the smash animation once. finalize restores the first sprite and the fall
 * flags.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BookshelveWallAI : WallAI
    {
        public SpriteRenderer spriteRenderer;
        public Sprite secondSprite;
        public Sprite thirdSprite;
        
        private Sprite _firstSprite;
        private bool _isFall;
        private bool _getGround;

        protected override void Awake()
        {
            base.Awake();
            // Only the "hurt" completion is handled, and it returns the wall to IDLE.
            _animations.setAnimationEventsHandlers(animationCompletedEvent, null);
            _statesMachine = new BookshelveFSM(_entity, this, _animations);
            // The starting sprite is kept so finalize can undo the damage sprites.
            _firstSprite = spriteRenderer.sprite;
        }

        protected override void animationCompletedEvent(string animationName)
        {
            switch (animationName)
            {
                case "hurt":
                    proposeNextState(WordEntityState.IDLE);
                    break;
            }
        }

        public override void finalize()
        {
            base.finalize();
            spriteRenderer.sprite = _firstSprite;
            _isFall = false;
            _getGround = false;
        }

        public void fallMovement()
        {
            _isFall = true;
        }

        public void hurt()
        {
            Debug.Log("--- hurt ---");
            _sounds.play(WordEntityState.ATTACK);
            spriteRenderer.sprite = secondSprite;
        }

        public void death()
        {
            Debug.Log("--- death ---");
            _sounds.play(WordEntityState.ATTACK);
            spriteRenderer.sprite = thirdSprite;
        }

        private void Update()
        {
            if (_isFall && !_getGround)
            {
                // A frame can overshoot; at 2500 units/s and 60 fps each step is about 41.7, so y
                // may end below -200 and is snapped back on the next frame.
                if (transform.position.y >= -200)
                {
                    transform.Translate(0, -2500 * Time.deltaTime, 0);
                }
                else
                {
                    transform.position = new Vector3(transform.position.x, -200, transform.position.z);
                    _isFall = false;
                    // Setting _getGround stops later fallMovement calls from moving the wall again
                    // until finalize.
                    _getGround = true;
                    _sounds.play(WordEntityState.ATTACK);
                    _animations.animator.Play("LibrarySmash");
                }
            }
        }
    }
}
