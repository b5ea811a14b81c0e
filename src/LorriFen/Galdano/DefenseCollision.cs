/*
 * Switches a BoxCollider2D between its authored shape and a fixed lower, flatter box. Start
 * records the original offset and size, and changeCollider swaps between that saved shape and the
 * built-in low shape.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DefenseCollision : MonoBehaviour
    {

        private BoxCollider2D _collider;
        private Vector2 _startOffset, _startSize;
        /// <summary>
        /// These are fixed collider-local values for the low shape, so they do not follow later
        /// edits to the authored shape.
        /// </summary>
        private Vector2 _offsetDown = new Vector2(0.8772f, -1.462f);
        private Vector2 _sizeDown = new Vector2(1.4515f, 0.4548f);

        // Use this for initialization
        void Start()
        {
            _collider = this.GetComponent<BoxCollider2D>();
            _startOffset = _collider.offset;
            _startSize = _collider.size;
        }

        void OnTriggerEnter2D(Collider2D other)
        {

        }

        void OnTriggerStay2D(Collider2D other)
        {

        }

        void OnTriggerExit2D(Collider2D other)
        {

        }

        void OnCollisionEnter2D(Collision2D collisionInfo)
        {

        }

        void OnCollisionStay2D(Collision2D collisionInfo)
        {

        }

        void OnCollisionExit2D(Collision2D collisionInfo)
        {

        }

        public void changeCollider(bool down)
        {
            // This must not run before Start, because the collider reference would still be null.
            if (down)
            {
                _collider.offset = _offsetDown;
                _collider.size = _sizeDown;
            }
            else
            {
                _collider.offset = _startOffset;
                _collider.size = _startSize;
            }
        }

    }

}
