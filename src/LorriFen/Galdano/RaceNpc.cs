/*
 * Moves the race NPC toward a finish at world x 1646, jumping over four obstacle types and being
 * knocked back by the pumpkin. RaceController starts it with startRunning, and Update then moves
 * it each frame. Once componentFinishRace reports the race finished while the NPC is past the
 * finish, finalizeRace calls RaceController.endRace a single time. Obstacle hits arrive through a
 * trigger callback wired in Start, and the fall ends when the animation events report that falling
 * is complete.
 */
using UnityEngine;
using System.Collections;


using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class RaceNpc : MonoBehaviour
    {
        public float speedNpc;

        public FinishRace componentFinishRace;

        private Rigidbody2D _rigidBody;
        private Animator _animator;

        private bool _canRun;
        private RaceController _raceController;

        /// <summary>
        /// Impulses: straight up by 700 for a jump, and 700 back-left with 500 up for the pumpkin
        /// knockback.
        /// </summary>
        private Vector2 _jumpForce = new Vector2(0, 700);
        private Vector2 _fallForce = new Vector2(-700, 500);
        private bool _isFinishHaimrik;
        private bool _isFinish;
        private bool _isJumping;

        // Use this for initialization
        void Start()
        {
            _rigidBody = GetComponent<Rigidbody2D>();
            _animator = GetComponentInChildren<Animator>();
            _raceController = GetComponentInParent<RaceController>();

            GetComponentInChildren<ColliderEventsController>().triggerEventHandler = sensorEventController;

            GetComponentInChildren<AnimationEventsController>().initialize(animationCompleted);

            _canRun = false;
            _animator.Play("villager_idle");
        }

        public void startRunning()
        {
            _canRun = true;
            _animator.Play("villager_run");
        }

        void Update()
        {
            if (!_canRun)
            {
                return;
            }
            if (Input.GetKey(KeyCode.J))
            {
                jumpMovement();
            }

            // Ends the race only when the NPC is past the finish (x below 1646) and the FinishRace
            // flag is set. _isFinish stops it from calling endRace again.
            if (transform.position.x < 1646 && componentFinishRace.finishRace && !_isFinish)
            {
                finalizeRace();
                _isFinish = true;
            }

            // Moves speedNpc units per second along local x while x is above 1646. At or below
            // 1646 the NPC flips its x scale and goes idle once, and _isFinishHaimrik records that
            // it reached the finish.
            if (transform.position.x > 1646)
            {
                transform.Translate(speedNpc * Time.deltaTime, 0, 0);
            }
            else if (!_isFinishHaimrik)
            {
                transform.localScale = new Vector3(-transform.localScale.x, transform.localScale.y, transform.localScale.z);
                _animator.Play("villager_idle");
                _isFinishHaimrik = true;

            }

        }

        void sensorEventController(bool isTrigger, bool onEnter, GameObject detectedObject, int triggerId)
        {
            if (!onEnter)
            {
                return;
            }

            // Dispatch uses the name of the detected object's parent, so the obstacle objects must
            // keep these exact names; any other name is ignored.
            switch (detectedObject.transform.parent.name)
            {
                case "pigHead":
                    jumpMovement();
                    break;
                case "banana":
                    jumpMovement();
                    break;
                case "shield":
                    jumpMovement();
                    break;
                case "birdCage":
                    jumpMovement();
                    break;
                case "pumpkin":
                    // Clearing _canRun pauses all of Update, including the finish check, until
                    // animationCompleted sees the falling animation end.
                    _canRun = false;
                    _animator.Play("villager_falling");
                    fallMovement();
                    break;
            }
        }

        /// <summary>
        /// At most one jump per second: _isJumping blocks further impulses until restartIsJumping
        /// runs 1 s later.
        /// </summary>
        private void jumpMovement()
        {
            if (_isJumping)
            {
                return;
            }
            _isJumping = true;
            _rigidBody.AddForce(_jumpForce, ForceMode2D.Impulse);
            Invoke("restartIsJumping", 1f);
        }

        private void restartIsJumping()
        {
            _isJumping = false;
        }

        private void fallMovement()
        {
            // Zeroing velocity first makes the knockback the same whatever the NPC's motion was.
            _rigidBody.velocity = Vector2.zero;
            _rigidBody.AddForce(_fallForce, ForceMode2D.Impulse);
            _raceController.soundBaldwinFall();
        }

        private void animationCompleted(string animationName)
        {
            if (animationName == "falling")
            {
                _canRun = true;
                _animator.Play("villager_run");
            }
        }

        private void finalizeRace()
        {
            _canRun = false;
            _animator.Play("villager_idle");
            _raceController.endRace();
        }

        public void endRaceEvent()
        {
            StartCoroutine(endRaceCorrutine());
        }

        /// <summary>
        /// Waits one frame, then checks Player.canMove each frame and switches the NPC to its
        /// back-facing animation once the player may move again.
        /// </summary>
        IEnumerator endRaceCorrutine()
        {
            yield return new WaitForEndOfFrame();
            Player _playerComponent = FindObjectOfType<Player>();
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _animator.Play("villager_backside");

        }

        public bool isFinishHaimrik
        {
            get { return _isFinishHaimrik; }
        }
    }
}
