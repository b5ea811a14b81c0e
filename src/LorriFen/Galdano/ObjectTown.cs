/*
 * Makes a pickup that the player collects by holding button index 4 while inside its trigger.
 * Until the object is caught, Update routes button down to holdButton and button up to
 * cancelButton. holdButton starts a 1.5-second hold through ProcessButtons with takeObject as its
 * completion callback. takeObject either starts the dagger sequence, attaches the item to _hand,
 * or hides it, and then sets wasCatch, which ObjectBook polls. The isBook, isDaga and isTorch
 * flags choose how the player is locked during the hold and restored on cancel.
 */
using UnityEngine;
using System;
using Rewired;

namespace LorriFen.Galdano
{
    /// <summary>
    /// The trigger collider defines the pickup zone. OnTriggerEnter2D and OnTriggerExit2D toggle
    /// _canCatch for colliders tagged Player.
    /// </summary>
    [RequireComponent(typeof(BoxCollider2D))]
    public class ObjectTown : MonoBehaviour
    {
        public Vector3 startPosition = new Vector3(0, 0, 0);
        public GameObject _hand;
        public float angleZ;
        public GameObject tutorialCol;
        public bool isBook;
        public bool finalMove;
        public bool blockJump;
        public bool isDaga;
        public bool isTorch;
        bool _canCatch;
        bool _wasCatch;
        bool _isProccess;
        bool _isInCollider;
        GameObject _playerTown;
        GameController _gameController;
        Player _playerComponent;
        Action _actionHoldButton;
        Control _control;
        ProcessButtons _processButtons;

        void Start()
        {
            _control = new Control();
            _gameController = GameController.instance;
            _playerComponent = _gameController.playerComponent;
            _processButtons = _playerComponent.processButtons;
            // Subscribes to the pause event so that a hold in progress can be cancelled. OnDestroy
            // removes the handler so the static event no longer calls into a destroyed object.
            MenuActions.PauseEvent += activePause;
        }

        void OnDestroy()
        {
            MenuActions.PauseEvent -= activePause;
        }
        void activePause(bool value)
        {
            // Cancels a hold in progress only when the pause event passes false.
            if (!value && _isProccess)
            {
                cancelButton(string.Empty);
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (col.tag == "Player")
            {
                _canCatch = true;
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (col.tag == "Player")
            {
                _canCatch = false;
            }
        }

        void takeObject()
        {
            // Clears the in-progress flag first so that Update and the pause handler no longer
            // cancel a hold that has completed.
            _isProccess = false;
            // The dagger path completes only when tutorialCol is set. It hides the tutorial and
            // child index 2, passes child index 3 to InitFinalTown.startSequenceDaga, and returns
            // before the generic handling. Without tutorialCol nothing changes and wasCatch stays
            // false.
            if (isDaga)
            {
                if(tutorialCol!= null)
                {
                    tutorialCol.SetActive(false);
                    _playerComponent.tutorialDetector.tutorial.gameObject.SetActive(false);
                    transform.GetChild(2).gameObject.SetActive(false);
                    FindObjectOfType<InitFinalTown>().startSequenceDaga( transform.GetChild(3));
                    _wasCatch = true;
                }
                return;
            }
            if (isTorch)
            {
                _playerComponent.canMove = true;
                _playerComponent.canFlip = true;
            }
            if (_hand != null)
            {
                transform.parent = _hand.transform;
                transform.localPosition = Vector3.zero;
                // Once parented to the hand, startPosition is used as the local scale, the
                // sprite's sorting order becomes 15, and angleZ sets the z rotation.
                transform.localScale = startPosition;
                GetComponent<SpriteRenderer>().sortingOrder = 15;
                transform.eulerAngles = new Vector3(0, 0, angleZ);
            }
            else
            {
                // With no hand target, the item is simply hidden and the player's left and right
                // locks are released.
                gameObject.SetActive(false);
                _playerComponent.lockLeft = false;
                _playerComponent.lockRight = false;
            }
            _wasCatch = true;
            if(tutorialCol!= null)
            {
                tutorialCol.SetActive(false);
                _playerComponent.tutorialDetector.tutorial.gameObject.SetActive(false);
            }
            _playerComponent.animationManager.play("Idle");
            // finalMove decides whether the player can move after the pickup, and blockJump
            // decides whether jumping stays disabled.
            _playerComponent.setCanMove(finalMove);
            _playerComponent.canJump = !blockJump;
        }

        void holdButton(string message)
        {
            _isProccess = true;
            _actionHoldButton = takeObject;
            if (isBook)
            {
                _playerComponent.animationManager.play("Haimrik_itemCatch");
                _playerComponent.setCanMove(false);
                _playerComponent.canJump = !blockJump;
            }
            else if (isDaga)
            {
                _playerComponent.animationManager.play("Haimrik_itemCatch");
                _playerComponent.setCanMove(false);
                _playerComponent.canJump = false;
            }
            else if (isTorch)
            {
                _playerComponent.setCanMove(false);
                _playerComponent.canMove = false;
                _playerComponent.canFlip = false;
            }
            // takeObject runs only if ProcessButtons completes the 1.5-second hold. cancelButton
            // stops the hold through cancelAnimations.
            _processButtons.playSquareProcess(1.5f, _actionHoldButton);
        }

        void cancelButton(string message)
        {
            _isProccess = false;
            if (isBook)
            {
                _playerComponent.animationManager.play("Idle");
                _playerComponent.setCanMove(true);
            }
            else if (isDaga)
            {
                _playerComponent.animationManager.play("Idle");
                _playerComponent.setCanMove(true);
                _playerComponent.canJump = false;
            }
            else if (isTorch)
            {
                _playerComponent.setCanMove(true);
                _playerComponent.canMove = true;
                _playerComponent.canFlip = true;
                _playerComponent.canJump = false;
                _playerComponent.animationManager.play("Idle");
            }
            _processButtons.cancelAnimations();
        }

        void Update()
        {
            if (_canCatch && !_wasCatch)
            {
                // Both button detectors run only while the player is in range and the item has not
                // been caught.
                _control.detectButtonDown(4, holdButton);
                _control.detectButtonUp(4, cancelButton);
            }
            // Leaving the trigger in the middle of a hold cancels it and restores the player's
            // state for the item type.
            if(!_canCatch && _isProccess && !_wasCatch)
            {
                cancelButton(string.Empty);
            }
        }

        /// <summary>
        /// Becomes true in takeObject and is never reset in this class.
        /// </summary>
        public bool wasCatch
        {
            get
            {
                return _wasCatch;
            }
        }
    }
}
