/*
 * Bobbing motion for a Rigidbody2D. init records the current height and sets gravityScale to 50.
 * LateUpdate flips gravity's sign each time the body drifts more than 50 units from the height of
 * the last flip. For example, a body starting at y 0 falls to about -50, flips upward, rises to
 * about 0 and flips again. finalice stops the flipping but leaves gravityScale as it is.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class FloteBote : MonoBehaviour
    {
        bool _init;
        float distance = 50;
        float _posY;
        Rigidbody2D _rigi;

        private void Awake()
        {
            _rigi = GetComponent<Rigidbody2D>();
        }


        public void init()
        {
            // Repeated init calls are ignored until finalice, so the recorded height and gravity
            // are not reset mid-bob.
            if (_init)
            {
                return;
            }
            _posY = transform.position.y;
            _rigi.gravityScale = 50;
            _rigi.constraints = RigidbodyConstraints2D.None;
            _rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
            _init = true;
        }

        public void finalice()
        {
            _init = false;

        }
        private void LateUpdate()
        {
            if (_init)
            {
                if (Mathf.Abs(transform.position.y - _posY) > distance)
                {
                    _posY = transform.position.y;
                    _rigi.gravityScale *= -1;
                }
            }
        }

        void Update()
        {

        }
    }
}
