/*
 * Boat that floats on water and, depending on the state set through changetState, is either pushed
 * along by the player in WIND or sunk by lightning in STORM. FloteBote supplies the bobbing, and
 * LateUpdate turns the _move and _sink flags into forces each frame. Chained Invoke calls
 * (fallStorm or fallRock, then restart) play out each sinking and end in finalice, which cancels
 * pending invokes, restores the boat and deactivates it. init must run before a state change,
 * because it records _posInit, which checkState and finalice return to.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class Boat : MonoBehaviour
    {
        bool _move;
        bool _sink;
        public Sprite boatDestroyed;
        public GameObject thunder;
        public Animator _anim;
        public GameObject smoke;
        public Transform center;
        public Sprite boatBroke;
        Vector3 _posInit;
        bool _sinkRock;
        Rigidbody2D _rigi;
        public Transform forcePos;
        PlayerGrab _player;
        Sprite _boatNormal;
        FloteBote _floteBote;
        public GameObject effectBroke;
        public Animator _explosionEffect;
        bool _finished;
        public enum State
        {
            NONE,
            WIND,
            STORM
        }

        State _currentState;

        bool _isDestroyed;
        WordEntitySounds _entitySound;
        private void Awake()
        {
            // Awake turns off the scene's PlayerGrab and hides the GrabLateralPlatform, so both
            // must exist in the scene or these calls throw on null.
            FindObjectOfType<PlayerGrab>().enabled = false;
            FindObjectOfType<GrabLateralPlatform>().gameObject.SetActive(false);
            _rigi = GetComponent<Rigidbody2D>();
            _floteBote = GetComponent<FloteBote>();
            if (_floteBote == null)
            {
                // FloteBote is added at runtime when absent, so the boat always has one to drive
                // its bobbing.
                _floteBote = gameObject.AddComponent<FloteBote>();
            }
            _boatNormal = GetComponent<SpriteRenderer>().sprite;
            _entitySound = GetComponent<WordEntitySounds>();

        }
        public void init()
        {
            GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR);
            _posInit = gameObject.transform.localPosition;
            smoke.SetActive(true);
            initFlote();
            _explosionEffect.gameObject.SetActive(false);
        }

        void initFlote()
        {
            _rigi.mass = 100; ;
            _finished = false;
            _rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
            _floteBote.init();
            if (_currentState == State.WIND || _currentState == State.STORM)
            {
                _anim.enabled = true;
                _anim.Play("Idle");
            }
            else
            {
                _anim.enabled = false;
            }

        }
        /// <summary>
        /// In STORM, a boat already being pushed by the player or knocked by the shield is left
        /// alone. Otherwise WIND and STORM snap it back to _posInit with no rotation before
        /// applyEffect runs.
        /// </summary>
        void checkState()
        {
            if (_currentState == State.STORM)
            {
                if (_sinkRock || _move)
                {
                    return;
                }
            }
            if (_currentState == State.WIND || _currentState == State.STORM)
            {
                _anim.enabled = true;
                _anim.Play("Idle");
                gameObject.transform.localPosition = _posInit;
                transform.localEulerAngles = Vector3.zero;
                _finished = false;
            }
            else
            {
                _anim.enabled = false;
            }
            applyEffect();
        }

        public void changetState(State state)
        {
            _currentState = state;
            checkState();
        }
        private void OnCollisionEnter2D(Collision2D col)
        {
            // Only WIND reacts to contacts; in STORM and NONE, collisions have no scripted effect
            // here.
            if (_currentState == State.WIND)
            {
                // The player is matched by object name, not tag, so the colliding object must be
                // named exactly "Player".
                if (col.gameObject.name == "Player" && !_finished && !_isDestroyed)
                {
                    _entitySound.play(WordEntityState.CHASE);
                    _move = true;
                }
                // A shield hit ends the chase: the boat is flung left, shows the broken sprite
                // and, half a second later, fallRock lets it drop.
                if (col.gameObject.tag == "Shield" && !_finished)
                {
                    _rigi.AddForce(new Vector2(-700, 0), ForceMode2D.Impulse);
                    _rigi.velocity = new Vector2(-700, 0);
                    _move = false;
                    _finished = true;
                    _sinkRock = true;
                    effectBroke.SetActive(true);
                    _entitySound.play(WordEntityState.HURT);
                    GetComponent<SpriteRenderer>().sprite = boatBroke;

                    Invoke("fallRock", 0.5f);
                }


            }
        }
        public void applyEffect()
        {

            if (_currentState == State.STORM)
            {
                _rigi.constraints = RigidbodyConstraints2D.None;
                // Moving the center of mass to the center child, together with the force
                // LateUpdate applies at forcePos, makes the now free-rotating boat tip over.
                _rigi.centerOfMass = center.localPosition;
                _sink = true;
                Invoke("fallStorm", 0.5f);
            }
            else
            {
                initFlote();

            }
        }
        void boatDown()
        {
            _rigi.AddForce(new Vector2(-700, 0), ForceMode2D.Impulse);
            _rigi.velocity = new Vector2(-700, 0);
        }

        /// <summary>
        /// Runs 0.5 s after applyEffect in STORM. It stops the bobbing, freezes rotation again and
        /// sets gravityScale to 100 so the wreck drops fast, then schedules removeThunder after 0.5
        /// s and restart after 5 s.
        /// </summary>
        void fallStorm()
        {
            thunder.SetActive(true);
            _floteBote.finalice();
            _rigi.AddForce(new Vector2(-700, 0), ForceMode2D.Impulse);
            _rigi.velocity = new Vector2(-700, 0);
            GetComponent<SpriteRenderer>().sprite = boatDestroyed;
            _rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
            _rigi.mass = 100;
            _rigi.gravityScale = 100;
            _sink = false;
            _finished = true;
            _isDestroyed = true;
            _entitySound.play(WordEntityState.HURT, 1);
            _explosionEffect.gameObject.SetActive(true);
            _explosionEffect.Play("BoatRayExplotion");
            Invoke("restart", 5);
            Invoke("removeThunder", 0.5f);
        }

        void removeThunder()
        {
            thunder.SetActive(false);
        }


        void restartBoatAfterSink()
        {
            transform.position = _posInit;
            gameObject.SetActive(false);
            _isDestroyed = false;
            _sink = false;
            _finished = false;
        }

        /// <summary>
        /// Second half of the shield hit: it frees rotation and raises gravity to 100 so the broken
        /// boat sinks, then restart, and through it finalice, follows 3 s later.
        /// </summary>
        void fallRock()
        {
            _rigi.constraints = RigidbodyConstraints2D.None;
            if (_floteBote != null)
            {
                _floteBote.finalice();
            }
            _rigi.gravityScale = 100;
            _sink = false;
            _finished = true;
            _rigi.isKinematic = false;
            Invoke("restart", 3f);
        }

        void restart()
        {
            _explosionEffect.gameObject.SetActive(false);
            finalice();
        }

        public void finalice()
        {
            // CancelInvoke drops every pending Invoke on this component, so no scheduled
            // fallStorm, fallRock or restart reaches the reset boat.
            CancelInvoke();
            effectBroke.SetActive(false);
            GetComponent<SpriteRenderer>().sprite = _boatNormal;
            smoke.SetActive(false);
            if (_floteBote != null)
            {
                _floteBote.finalice();
            }

            if (_rigi != null)
            {
                _rigi.constraints = RigidbodyConstraints2D.FreezePositionY;
                _rigi.constraints = RigidbodyConstraints2D.FreezeRotation;
                _rigi.mass = 100; ;
                _rigi.isKinematic = false;
                _rigi.gravityScale = 1;
            }
            transform.localPosition = _posInit;
            transform.eulerAngles = Vector3.zero;
            gameObject.SetActive(false);
            _sinkRock = false;
            _sink = false;
            _move = false;
            _finished = false;
            _isDestroyed = false;
            // Returning to NONE means the next changetState starts from the idle pose.
            _currentState = State.NONE;
        }

        private void LateUpdate()
        {
            // Velocity is overwritten each frame after the force, so a chasing boat moves right at
            // a steady 200 whatever its mass.
            if (_move)
            {
                _rigi.AddForce(Vector2.right * 200);
                _rigi.velocity = new Vector2(200, 0);
            }
            if (_sink)
            {
                _rigi.AddForce(Vector2.down * 150);
                // The tipping force at forcePos applies only while _finished is false; after that,
                // only the downward pull remains.
                if (!_finished)
                {
                    _rigi.AddForceAtPosition(new Vector2(5, -1500), forcePos.position);
                }
            }
        }
    }
}
