using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// This class is for the character dashing and or dying down features.
    /// </summary>
    [RequireComponent(typeof(Rigidbody2D))]
    public class DashMove : MonoBehaviour
    {

        private Rigidbody2D _rigi;
        private Player _player;

        private bool _isDashRight;
        private bool _isDashLeft;
        public float forceX = 700;
        public float forceY = 300;
        public bool canForceDash = true;

         // Use this for initialization
        void Start()
        {
            _rigi = this.GetComponent<Rigidbody2D>();
            _player = this.GetComponent<Player>();

        }


        /// <summary>
        /// Dash mechanica to the right.
        /// </summary>
        public void dashRight(int flip)
        {
            _isDashRight = true;
            _player.canDash = false;
            // The velocity is zeroed first, so the impulse gives the same dash every time,
            // whatever the speed before it.
            _rigi.velocity = Vector3.zero;
            _rigi.AddRelativeForce(new Vector2(forceX, forceY), ForceMode2D.Impulse);

            _player.soundControllerEntity.play(WordEntityState.TAUNT);

            // The dash lasts 0.5 s, and canDash comes back 0.5 s after that, so it is available
            // again 1 s after starting.
            Invoke("finished", .50f);
        }

        /// <summary>
        /// Dash mechanica to the left.
        /// </summary>
        public void dashLeft(int flip)
        {
            _isDashLeft = true;
            _player.canDash = false;
            _rigi.velocity = Vector3.zero;
            _rigi.AddRelativeForce(new Vector2(-forceX, forceY), ForceMode2D.Impulse);

            _player.soundControllerEntity.play(WordEntityState.TAUNT);

            Invoke("finished", .50f);
        }


        /// <summary>
        /// This method is to cancel the dashing mechanic if
        /// the characther colides with something
        /// </summary>
        public void cancelMovementDash()
        {

            // CancelInvoke also cancels the pending finished call. If that happens before finished
            // runs, delay is never scheduled, and canDash stays false until something else sets
            // it.
            CancelInvoke();
            if(_rigi != null)
                _rigi.velocity = Vector3.zero;

            if(_player != null)
                _player.isDashing = false;
        }


        /// <summary>
        /// This method gives the player permission to 
        /// dash again after an amount of time
        /// </summary>
        private void finished()
        {
            Invoke("delay", 0.5f);

            // The dash and locking flags are cleared here, when the dash ends, not when canDash
            // returns.
            _player.isDashing = false;
            _player.lockLeft = false;
            _player.lockRight = false;
            _isDashLeft = false;
            _isDashRight = false;
            
            _player.isMovingLeft = _player.isMovingRight = false;
            _player.canMove = true;
        }

        private void delay()
        {
            // When canForceDash is false, the dash is not re-enabled after a dash.
            if(canForceDash)
                _player.canDash = true;
        }

        /**
         * getters
         */

        public bool isDashRight
        {
            get
            {
                return _isDashRight;
            }
        }

        public bool isDashLeft
        {
            get
            {
                return _isDashLeft;
            }
        }

    }
}
