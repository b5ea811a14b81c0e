/*
 * Serves as the abstract base for entity movement components. Awake caches the required
 * Rigidbody2D and the starting local scale. initialize sets both the transform scale and
 * _currentScale back to that starting scale and marks the component initialized. finalize restores
 * the scale and clears the flag.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(Rigidbody2D))]
    public abstract class WordEntityMovement : MonoBehaviour
    {
        protected Rigidbody2D _rigidBody;
        protected Vector3 _initialScale, _currentScale;
        protected bool _initialized;

        protected WordEntityMovement() { }

        public virtual void Awake()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            _initialScale = transform.localScale;
        }

        public virtual void initialize()
        {
            transform.localScale = _currentScale = _initialScale;
            _initialized = true;
        }

        public virtual void finalize()
        {
            transform.localScale = _initialScale;
            _initialized = false;
        }

        /// <summary>
        /// The setter only stores the value and does not apply it to the transform.
        /// </summary>
        public virtual Vector3 currentScale
        {
            get
            {
                return _currentScale;
            }
            set
            {
                _currentScale = value;
            }
        }
    }
}
