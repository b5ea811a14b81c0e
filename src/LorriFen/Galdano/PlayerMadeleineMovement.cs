/*
 * Applies walking, jumping and dash impulses to the Rigidbody2D, and keeps _direction in step with
 * the sign of the transform's x scale. The state machine drives it through moveHorizontal,
 * stopHorizontalMovement, jump and startDash. The movement multiplier scales walking, jump
 * carry-over and dash force, and can freeze horizontal motion. _isMoving and _movingDirection let
 * isMovingLeft and isMovingRight report the walking direction or the last dash direction.
 */
using System.Xml.Serialization;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerMadeleineMovement : MonoBehaviour
    {
        [SerializeField] private float _movementSpeed;

        protected const float JUMP_VELOCITY_VERTICAL = 600f;
        protected const float JUMP_VELOCITY_HORIZONTAL = 15f;
        protected const float DASH_FORCE_VERTICAL = 300f;
        protected const float DASH_FORCE_HORIZONTAL = 700f;

        /// <summary>
        /// +1 or -1; flipped only by turn, together with the scale.
        /// </summary>
        private int _direction;
        private Rigidbody2D _body;
        private float _movementMultiplier = 1f;

        private bool _isMoving;
        private int _movingDirection;


        private void Awake()
        {
            _body = GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// Facing is read from the scale sign and then turned if negative, so after initialize the
        /// character always faces positive x.
        /// </summary>
        public void initialize()
        {
            _body.simulated = true;
            _direction = (int)Mathf.Sign( transform.localScale.x );
            _body.velocity = Vector3.zero;
            _body.angularVelocity = 0;

            _isMoving = false;
            _movingDirection = 0;
            if(_direction < 0) turn();
        }

        public void finalize()
        {
            _body.velocity = Vector3.zero;
            _body.angularVelocity = 0;
            _movementMultiplier = 1f;
            _body.simulated = false;
            
            _isMoving = false;
        }

        /// <summary>
        /// Input of 0 or less is treated as left.
        /// </summary>
        public void moveHorizontal(float movementInput)
        {
            if(movementInput > 0) {
                if(_direction < 0) turn();
            }
            else {
                if(_direction > 0) turn();
            }
            // Only the horizontal speed is replaced; vertical velocity from jumps or gravity is
            // kept.
            _body.velocity = new Vector2(_direction * _movementSpeed * _movementMultiplier, _body.velocity.y);
            _isMoving = true;
        }

        private void turn()
        {
            Vector3 scale = transform.localScale;
            scale.x *= -1;
            transform.localScale = scale;

            _direction *= -1;
        }

        public void stopHorizontalMovement()
        {
            _body.velocity = new Vector2(0, _body.velocity.y);
            _isMoving = false;
            _movingDirection = 0;
        }

        public void jump() {
            // The vertical velocity is set outright to 600, not added, so jump height doesn't
            // depend on the current fall speed.
            _body.velocity = new Vector2(_body.velocity.x*_movementMultiplier, JUMP_VELOCITY_VERTICAL);
        }

        public void startDash(int dashDirection) {
            Debug.Log("startDash - _movementMultiplier: " + _movementMultiplier + " - dashDirection: " + dashDirection );
            _movingDirection = dashDirection;
            _isMoving = false;
            // Velocity is cleared first so the impulse gives the same dash every time; a zero
            // multiplier still leaves the 300 vertical push.
            _body.velocity = Vector3.zero;
            _body.AddRelativeForce(new Vector2(_movementMultiplier*dashDirection*DASH_FORCE_HORIZONTAL, DASH_FORCE_VERTICAL), ForceMode2D.Impulse);
        }

// ---------------------------------------------------------------------
        public void setMovementMultiplierTo_0()
        {
            // Stops horizontal motion now and makes later walking and dashing horizontally inert
            // until setMovementMultiplierTo_1.
            _movementMultiplier = 0f;
            _body.velocity = new Vector2(0, _body.velocity.y);
        }

        public void setMovementMultiplierTo_1()
        {
            _movementMultiplier = 1f;
        }

        public float direction { get { return _direction; } }

        public bool isMovingLeft { get { 
            // While walking the facing decides; otherwise the last dash direction, and after a
            // stop both report false.
            if(_isMoving) 
                return _direction < 0; 
            else
                return _movingDirection < 0; 
        } }

        public bool isMovingRight { get { 
           if(_isMoving) 
                return _direction > 0; 
            else
                return _movingDirection > 0; 
        } }
    }
}
