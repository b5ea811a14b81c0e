/*
 * Runs a scripted cutscene once, when the player first enters this trigger. Two coroutines start
 * together. Jelena runs off while eventMom walks the player, then stops her and opens the mom
 * conversation. waitConversation chains the remaining steps: turns, a camera zoom, a second
 * conversation, a short walk and a third conversation. Each step waits in a loop until canMove
 * becomes true from outside this class. The chain ends with the madeleine animations, a fade wired
 * to load the next act, and a camera zoom-in that runs alongside the fade.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{

    public class MomDyingActController : MonoBehaviour
    {
        public ConversationController _conversationMom;
        public Animator book;
        public Animator masamba;
        private Animator _animator;
        private MoveCamereTown _moveCameraTown;
        private Camera _townCamera;
        /// <summary>
        /// These are the target and end positions passed to zoomToPointEffect after the mom
        /// conversation.
        /// </summary>
        public Vector3 targetPosition = new Vector3(735f, 200f, 0);
        public Vector3 endPosition = new Vector3(0, 0, 0);
        private Player _playerComponent;
        private Transform _playerTransform;
        private Fade _fadeComponent;
        private bool _stopCoroutine;
        public GameObject tempMsg;
        public ConversationController _secondConversation;
        public ConversationController _thirdConversation;
        public GameObject jelena;
        /// <summary>
        /// Latch set as soon as eventMom starts, so later player entries do not restart the
        /// cutscene.
        /// </summary>
        private bool _isEnter;
        private float _initPosX;
        private float _initPosJel;
        private float _dis;
        private float _disJel;
        private GameObject _letrero;
        public float velHaimrik;
        private Coroutine _moveJelenaCoroutine;

        // Use this for initialization
        void Start()
        {
            _playerComponent = FindObjectOfType<Player>();
            _playerTransform = _playerComponent.transform;
            _conversationMom.GetComponent<TownNPC>().init(null);
            _fadeComponent = Camera.main.GetComponent<Fade>();
            _secondConversation.GetComponent<TownNPC>().init(null);
            _thirdConversation.GetComponent<TownNPC>().init(null);
            _moveCameraTown = Camera.main.GetComponent<MoveCamereTown>();
            _townCamera = Camera.main;

            // GameObject.Find matches an active object by exact name and returns null if there is
            // none.
            _letrero = GameObject.Find("CurrentObjectiveUI(Clone)");
        }

        private void OnTriggerEnter2D(Collider2D other)
        {
            if (other.tag == "Player" && _isEnter==false)
            {
                StartCoroutine(eventMom());
                // The handle is kept so eventMom can stop Jelena's run. eventMom first runs
                // synchronously before this assignment, but it only reads the handle after
                // yielding, by which time the handle is set.
                _moveJelenaCoroutine = StartCoroutine(moveJelena());
            }
        }

        private IEnumerator moveJelena() 
        {
            jelena.GetComponent<Animator>().Play("JalennaHurryRun");
            _initPosJel = jelena.transform.position.x;
            // The loop ends only when Jelena's x has fallen 250 below its start. Each second she
            // moves velHaimrik × 2, so velHaimrik must be negative for her to get there. With -100
            // the step is -200 units per second and the run takes about 1.25 seconds.
            while (jelena.transform.position.x > _initPosJel - 250)
            {
                // Both calls are repeated on every frame of the run.
                _playerComponent.setCanMove(false);
                _playerComponent.enabled = false;
                _disJel = jelena.transform.position.x + (velHaimrik * 2f * Time.deltaTime);
                // Assigning a Vector2 to a position sets z to 0.
                jelena.transform.position = new Vector2(_disJel,jelena.transform.position.y);
                yield return new WaitForEndOfFrame();
            }
        }    

        private IEnumerator eventMom()
        {
            _isEnter = true;
            Debug.Log("Entro a eventMom");
            _initPosX = _playerTransform.position.x;
            _playerComponent.animationManager.play("Haimrik_walkShock");

            // The same sign rule applies to the player's walk. With velHaimrik at -100, the step
            // is -270 units per second, so the 300-unit walk takes about 1.1 seconds.
            while(_playerTransform.position.x > _initPosX - 300)
            {
                // If the animation manager has fallen back to "Idle", the shock walk is requested
                // again so the whole walk keeps that clip.
                if (_playerComponent.animationManager.currentAnimation == "Idle")
                {
                    _playerComponent.animationManager.play("Haimrik_walkShock");
                }
                _dis = _playerTransform.position.x + (velHaimrik * 2.7f * Time.deltaTime);
                _playerTransform.position = new Vector2(_dis, _playerTransform.position.y);
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.animationManager.play("Idle");
            // Stops Jelena wherever she is, even if she has not yet covered her 250 units.
            if (_moveJelenaCoroutine != null)
            {
                StopCoroutine(_moveJelenaCoroutine);
            }
            jelena.GetComponent<Animator>().Play("jelena_sad");
            jelena.GetComponent<WordEntitySounds>().play(WordEntityState.HURT);
            _conversationMom.canShowConversationEvent = true;
            _conversationMom.showConversation(string.Empty);
            
            StartCoroutine(waitConversation());
        }

        private IEnumerator waitConversation()
        {
            var waitFixedUpdate = new WaitForFixedUpdate();
            _playerComponent.canFlip = false;
            _playerComponent.animationManager.play("Idle");
            _stopCoroutine = false;
            // First gate: the loop re-applies setCanMove(false) each frame and exits once canMove
            // reads true.
            while (_playerComponent.canMove == false)
            {               
                _stopCoroutine = true;
                _playerComponent.setCanMove(false);
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.canFlip = true;
            // Flipping is unlocked only long enough to turn the player away from the left, then
            // locked again.
            if (_playerComponent.isLeft)
            {
                _playerComponent.setFlip();
            }
            _playerComponent.canFlip = false;
            // Negating the x scale mirrors Jelena. The same negation before the final walk mirrors
            // her back.
            jelena.transform.localScale = new Vector3(jelena.transform.localScale.x * -1, jelena.transform.localScale.y, jelena.transform.localScale.z);            
            _moveCameraTown.zoomToPointEffect(targetPosition, endPosition,1.5f, 3f, 1.5f, true, false, false);
            // Second gate, after the zoom has been requested. It behaves like the first.
            while (_playerComponent.canMove == false)
            {
                _stopCoroutine = true;
                _playerComponent.setCanMove(false);
                yield return new WaitForEndOfFrame();
            }
            _stopCoroutine = false;
            _secondConversation.canShowConversationEvent = true;
            _secondConversation.showConversation(string.Empty);
            while (_playerComponent.canMove == false)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            _playerComponent.canFlip = true;
            // The player is flipped here unconditionally, with no isLeft check.
            _playerComponent.setFlip();
            _playerComponent.canFlip = false;
            yield return new WaitForSeconds(1);
            _initPosX = _playerTransform.position.x;
            _playerComponent.animationManager.play("Haimrik_walkShock");
            jelena.transform.localScale = new Vector3(jelena.transform.localScale.x * -1, jelena.transform.localScale.y, jelena.transform.localScale.z);
            // The final walk covers 80 units. At velHaimrik -100 that takes about 0.3 seconds.
            while (_playerTransform.position.x > _initPosX-80)
            {
                _dis = _playerTransform.position.x + (velHaimrik * 2.7f * Time.deltaTime);
                _playerTransform.position = new Vector2(_dis, _playerTransform.position.y);
                yield return new WaitForEndOfFrame();
            }
            _thirdConversation.canShowConversationEvent = true;
            _thirdConversation.showConversation(string.Empty);
            while (_playerComponent.canMove == false)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            _conversationMom.questController.hideSignboard();
            _playerComponent.animationManager.play("Haimrik_madeleineStart");
            yield return new WaitForSeconds(3);
            _playerComponent.animationManager.play("Haimrik_madeleineIdle");            
            // changeScene is handed to the fade as its callback. The loop below keeps moving the
            // camera while the fade runs.
            _fadeComponent.startFade(false, 0.5f, 6, ()=>changeScene());
            float initSize = _townCamera.orthographicSize;

            // Orthographic size drops by 0.5 per fixed step, so shrinking it by 300 takes 600
            // steps. Meanwhile the camera pans down at 27 and right at 18 units per second.
            while (_townCamera.orthographicSize > initSize-300)
            {
                _townCamera.orthographicSize -= .5f;

                float _disCameraY = _townCamera.transform.position.y - (27 * Time.deltaTime); ;
                float _disCameraX = _townCamera.transform.position.x + (18 * Time.deltaTime);

                _townCamera.transform.position = new Vector2(_disCameraX, _disCameraY);
                yield return waitFixedUpdate;
            }
        }

        private void showMessage()
        {
            Debug.Log("<color=green> aca cambia de Scene </color>");
            // Stops every coroutine on this component, including the cutscene chain, before
            // scheduling the scene load half a second later.
            this.StopAllCoroutines();
            Invoke("changeScene", 0.5f);
        }

        private void changeScene()
        {
            // LoadSceneAsync needs the scene name to be in the build's scene list.
            SceneManager.LoadSceneAsync("Town_Act2_0");
        }
    }
}
