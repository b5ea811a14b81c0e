/*
 * Shows an animated button prompt for timed interactions and reports when it finishes. Each play
 * method activates the object, hides the scene tutorial, starts an Animator state and stores an
 * optional callback. When the AnimationEventsController reports that the clip has completed, the
 * callback runs and cancelAnimations hides the prompt, restores its position and shows the
 * tutorial again. initialize must run before the process methods, because it captures the rest
 * position and the atlas that supplies their sprites.
 */
using UnityEngine;

using System;

namespace LorriFen.Galdano
{

    public class ProcessButtons : MonoBehaviour
    {

        Animator _animator;

        Action _actionHandlerArtifact;

        Vector3 _initPosition;
        Vector3 _positionPressF;
        

        public SpriteRenderer processButton;

        AtlasController _atlasController;
        const float SQUARE_PROCESS_DURATION = 0.8f;
        TutorialCreator _tuto;

        void Awake()
        {
            _animator = GetComponent<Animator>();

            GetComponent<AnimationEventsController>().initialize(animationCompletedHandler, animationTriggerHandler);

            _tuto = transform.root.GetComponentInChildren<TutorialCreator>();

            // Raises every direct child's sorting order by 2; each child needs a SpriteRenderer.
            foreach (Transform tran in transform) {
                SpriteRenderer sprite = tran.GetComponent<SpriteRenderer>();
                sprite.sortingOrder += 2;
            }
        }

        public void initialize() {
            _positionPressF = new Vector3(-0.161f, 0f, 0f);

            _initPosition = transform.localPosition;
            _atlasController = AtlasController.instance;
            gameObject.SetActive(false);
        }

        public void playTriangleIdle(float animationSpeed) {
            gameObject.SetActive(true);
            if (_tuto != null) {
                _tuto.showTuto(false);
            }
            _animator.Play("S_Idle");
        }

        public void playSquareIdle(float animationSpeed, Action actionFunction = null) {
            gameObject.SetActive(true);
            if (_tuto != null) {
                _tuto.showTuto(false);
            }
            _animator.Play("F_Idle");
            _actionHandlerArtifact = actionFunction;
        }

        /// <summary>
        /// When the grandparent is mirrored, the prompt moves to a fixed offset, and
        /// cancelAnimations moves it back to the rest position.
        /// </summary>
        public void playSquareProcess(float animationSpeed = 1f, Action actionFunctionArtifact = null) {
            if (transform.parent.transform.parent != null) {
                if (transform.parent.transform.parent.transform.localScale.x < 0f) {
                    transform.localPosition = _positionPressF;
                }
            }
            
            if (_tuto != null)
            {
                _tuto.showTuto(false);
            }

            gameObject.SetActive(true);
            _animator.speed = animationSpeed;
            processButton.sprite = _atlasController.getKeySprite("ProcessButtonUse");
            _animator.Play("S_Process");
            _actionHandlerArtifact = actionFunctionArtifact;

        }

        /// <summary>
        /// Converts a duration into an animator speed: with a 0.8-second clip, a time of 1.6 gives
        /// speed 0.5 and a time of 0.4 gives speed 2.
        /// </summary>
        public void playSquareProcessTime(float animationTime, Action actionFunctionArtifact = null) {
            playSquareProcess(SQUARE_PROCESS_DURATION / animationTime, actionFunctionArtifact);
        }

        public void playTriangleProcess(float animationSpeed, Action actionFunction = null) {
            if (_tuto != null) {
                _tuto.showTuto(false);
            }
            gameObject.SetActive(true);
            processButton.sprite = _atlasController.getKeySprite("ProcessButtonActivate");
            _animator.speed = animationSpeed;
            _animator.Play("S_Process");
            _actionHandlerArtifact = actionFunction;
        }

        public void playFButtonProcess(float animationSpeed, Action actionFunction = null) {
            
            // Unlike playSquareProcess, this method does not check that a grandparent exists, so
            // one is required.
            if (transform.parent.transform.parent.transform.localScale.x < 0f) {
                transform.localPosition = _positionPressF;
            }
            
            if (_tuto != null)
            {
                _tuto.showTuto(false);
            }

            gameObject.SetActive(true);
            _animator.Play("F_Process");
            _actionHandlerArtifact = actionFunction;
        }

        public void cancelAnimations() {
            if (_tuto != null) {
                _tuto.showTuto(true);
            }

            transform.localPosition = _initPosition;
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The stored callback runs before the prompt is hidden and its position restored.
        /// </summary>
        void animationCompletedHandler(string animationName) {
            if (_actionHandlerArtifact != null) {
                _actionHandlerArtifact();
            }
            cancelAnimations();
        }

        void animationTriggerHandler(string animationName, int triggerId) { }
    }
}
