/*
 * Drives a castle window scene in one of two modes chosen by winOrInit. With winOrInit 1, entering
 * the trigger disables Player and hands control to PlayerLaid. Otherwise, entering shows a
 * tutorial, and while inside, button index 4 calls callFunction once. callFunction zooms the main
 * camera, starts a fade and after 1.5 seconds runs afterFirstFade, which moves the fade renderer
 * to the second camera, switches cameras and starts zoomSecondCamera. That coroutine plays four
 * conversations between camera zooms and walks three characters off. changeCameraToNormal and
 * afterZoom then restore the main camera, the fade renderer and crawling movement.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;


namespace LorriFen.Galdano
{
    public class WindowsCastel : MonoBehaviour
    {
        Player _playerComponent;
        PlayerLaid _playerLaid;
        MoveCamereTown _camera;
        Vector3 _zoomPosInit;
        Fade _fade;
        Camera _secondCamera;
        Camera _principalCamera;
        Transform _initParent;
        Animator _witterAnim;
        Animator _algernonAnim;
        Animator _snakeAnim;
        Control _control;
        bool _isEnter;
        bool _doZoom;
        public Renderer blackWall;
        public Renderer whiteWall;
        public ChangeCameraTown _changeCamera;
        public ConversationController kingConversation;
        public ConversationController firstConversation;
        public ConversationController secondConversation;
        public ConversationController kingFinalConversation;
        public GameObject witterWordWarrior;
        public GameObject algernonWordWarrior;
        public GameObject snakeWordWarrior;
        public GameObject tutorial;
        public int winOrInit;
        /// <summary>
        /// The main camera's zoom target used by callFunction.
        /// </summary>
        Vector3 _zoomPos = new Vector3(900, -324, 900);
        public MusicEventController musicEvent;

        void Start()
        {
            _control = new Control();
            _playerComponent = FindObjectOfType<Player>();
            _playerLaid = _playerComponent.GetComponent<PlayerLaid>();
            _camera = Camera.main.GetComponent<MoveCamereTown>();
            _fade = Camera.main.GetComponent<Fade>();
            // Optional references are looked up only when assigned. The cutscene path later uses
            // _secondCamera and the three animators, so that mode needs all of them set.
            if (_changeCamera != null)
            {
                _secondCamera = _changeCamera.GetComponent<Camera>();
            }
            _principalCamera = Camera.main;

            if (witterWordWarrior != null)
            {
                _witterAnim = witterWordWarrior.GetComponent<Animator>();
            }
            if (algernonWordWarrior != null)
            {
                _algernonAnim = algernonWordWarrior.GetComponentInChildren<Animator>();
            }
            if (snakeWordWarrior != null)
            {
                _snakeAnim = snakeWordWarrior.GetComponent<Animator>();
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            // No tag is checked, so any collider starts this. Mode 1 disables Player, sets the
            // camera's leftLimit to 0 and enables and initializes PlayerLaid.
            if (winOrInit == 1)
            {
                _playerComponent.enabled = false;
                _camera.leftLimit = 0;
                _playerLaid.enabled = true;
                _playerLaid.init();
            }
            else
            {
                // _isEnter turns on button polling in Update. Exiting the trigger clears it, in
                // this mode only.
                _isEnter = true;
                tutorial.SetActive(true);
                // PlayerLaid movement stays off while the prompt shows, and afterZoom turns it
                // back on.
                _playerLaid.canMove = false;
            }
        }

        void OnTriggerExit2D(Collider2D col)
        {
            if (winOrInit != 1)
            {
                _isEnter = false;
            }
        }

        void whiteFade()
        {
            _fade.startFade(false, 8, 0, afterFirstFade);
        }

        /// <summary>
        /// Moves the fade renderer under the second camera so fades show after the switch. It sets
        /// timeInCamera to 20, switches cameras, restarts the fade, and starts the zoom coroutine
        /// alongside it.
        /// </summary>
        void afterFirstFade()
        {
            Debug.Log("----Se realizaria el evento del conversaciones etc----");
            musicEvent.changeMusic("reunionWordWarriors");
            _fade.blackFade.transform.parent = _secondCamera.transform;
            _fade.blackFade.transform.localPosition = Vector3.zero;
            _changeCamera.timeInCamera = 20;
            _changeCamera.changeCamera(false);
            _fade.cancelAll();
            _fade.startFade(true, 2, 0);
            StartCoroutine(zoomSecondCamera(true));
        }

        /// <summary>
        /// Each conversation step ends when the player's canMove turns true. The coroutine polls
        /// for this every frame and relocks movement right away, so the player stays still between
        /// steps.
        /// </summary>
        IEnumerator zoomSecondCamera(bool zoom)
        {
            WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();
            float initSize = _secondCamera.orthographicSize;

            float _disCamera;
            // Shrinks the orthographic size by 5 per fixed step until it is 300 below the start,
            // which takes 60 steps, while raising the camera 60 units per second.
            while (_secondCamera.orthographicSize > initSize - 300)
            {
                _secondCamera.orthographicSize -= 5;
                _disCamera = _secondCamera.transform.position.y + 60 * Time.deltaTime;
                _secondCamera.transform.position = new Vector2(_secondCamera.transform.position.x, _disCamera);
                yield return waitFixedUpdate;
            }
            // Passes the second camera's transform to changeConversationUi before showing, so the
            // king's dialogue is set up for that view.
            kingConversation.changeConversationUi(new Vector3(80, 80, 80), new Vector3(0, 60, 0), _secondCamera.transform, 6);

            kingConversation.canShowConversationEvent = true;
            kingConversation.showConversation(string.Empty);
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            // Zooms back out by 5 per step until the original size is reached.
            while (_secondCamera.orthographicSize < initSize)
            {
                _secondCamera.orthographicSize += 5;
                yield return waitFixedUpdate;
            }

            firstConversation.changeConversationUi(new Vector3(100, 100, 100), new Vector3(0, 60, 0), _secondCamera.transform, 8);

            firstConversation.canShowConversationEvent = true;
            firstConversation.showConversation(string.Empty);
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);
            // The alert animation holds for 1.5 seconds before returning to idle and the second
            // conversation.
            _witterAnim.Play("Witter_alert");
            yield return new WaitForSeconds(1.5f);
            _witterAnim.Play("Witter_idleA");
            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            // Zooms in by 300 again for the final king conversation, whose UI is set up with a
            // zero offset.
            while (_secondCamera.orthographicSize > initSize - 300)
            {
                _secondCamera.orthographicSize -= 5;
                yield return waitFixedUpdate;
            }
            kingFinalConversation.changeConversationUi(new Vector3(80, 80, 80), Vector3.zero, _secondCamera.transform, 6);

            kingFinalConversation.canShowConversationEvent = true;
            kingFinalConversation.showConversation(string.Empty);
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            while (_secondCamera.orthographicSize < initSize)
            {
                _secondCamera.orthographicSize += 5;
                yield return waitFixedUpdate;
            }
            // The first character's start x bounds the walk-off loop, and the snake object's start
            // y bounds its descent.
            float _initPosX = witterWordWarrior.transform.position.x;
            float _initPosY = snakeWordWarrior.transform.position.y;
            float _disSnakeY = 0;
            float velBaldwin = 50f;

            firstConversation.changeConversationUi(new Vector3(100, 100, 100), new Vector3(0, -140, 900), _principalCamera.transform, 8);
            _witterAnim.Play("Witter_walkA");
            _snakeAnim.Play("Leofrick_walk");
            // Negates the x scale of two characters to flip them horizontally before they walk.
            snakeWordWarrior.transform.localScale = new Vector3(-snakeWordWarrior.transform.localScale.x, snakeWordWarrior.transform.localScale.y, snakeWordWarrior.transform.localScale.z);
            algernonWordWarrior.transform.localScale = new Vector3(-algernonWordWarrior.transform.localScale.x, algernonWordWarrior.transform.localScale.y, algernonWordWarrior.transform.localScale.z);
            // The first character moves right and the second moves left at 50 * 3 = 150 units per
            // second until the first has gone 1000 units, about 6.7 seconds. The snake moves right
            // while sinking at 50 units per second until it is 50 below its start, then holds that
            // y.
            while (witterWordWarrior.transform.position.x < _initPosX + 1000)
            {
                float _dis = witterWordWarrior.transform.position.x + (velBaldwin * 3f) * Time.deltaTime;
                witterWordWarrior.transform.position = new Vector2(_dis, witterWordWarrior.transform.position.y);

                float _disAlgernon = algernonWordWarrior.transform.position.x - (velBaldwin * 3f) * Time.deltaTime;
                algernonWordWarrior.transform.position = new Vector2(_disAlgernon, algernonWordWarrior.transform.position.y);

                float _disSnakeX = snakeWordWarrior.transform.position.x + (velBaldwin * 3f) * Time.deltaTime;
                if (snakeWordWarrior.transform.position.y > _initPosY - 50)
                {
                    _disSnakeY = snakeWordWarrior.transform.position.y - velBaldwin * Time.deltaTime;
                }
                snakeWordWarrior.transform.position = new Vector2(_disSnakeX, _disSnakeY);
                yield return new WaitForEndOfFrame();
            }
            witterWordWarrior.SetActive(false);
            algernonWordWarrior.SetActive(false);
            snakeWordWarrior.SetActive(false);
            // Fades out and schedules changeCameraToNormal 1.5 seconds later, while the coroutine
            // continues to the final music change.
            _fade.startFade(false, 2, 0);
            Invoke("changeCameraToNormal", 1.5f);
            while (_secondCamera.orthographicSize < initSize)
            {
                if (zoom)
                {
                    _secondCamera.orthographicSize += 5;
                }
                _disCamera = _secondCamera.transform.position.y + 105 * Time.deltaTime;
                _secondCamera.transform.position = new Vector2(_secondCamera.transform.position.x, _disCamera);
                yield return waitFixedUpdate;
            }
            musicEvent.changeMusic("finalReunionWordWarriors");
        }

        /// <summary>
        /// Returns the fade renderer to the main camera, resets ChangeCameraTown and fades in. It
        /// then zooms back to _zoomPosInit, the position saved in callFunction, with afterZoom as
        /// the callback.
        /// </summary>
        void changeCameraToNormal()
        {
            _fade.blackFade.transform.parent = _principalCamera.transform;
            _fade.blackFade.transform.localPosition = Vector3.zero;
            _changeCamera.resetCamera(true);
            _fade.cancelAll();
            _fade.startFade(true, 2, 0);
            _camera.zoomToZ(_zoomPosInit, 3, 5, 4, false, afterZoom);
            _playerLaid.animationManager.play("Haimrik_CrawlingIdle");
        }

        void afterZoom()
        {
            // Disables this trigger so the scene cannot start again. It then restores crawling
            // movement and camera follow with a new vertical offset and lower limit.
            GetComponent<BoxCollider2D>().enabled = false;
            musicEvent.changeMusic("Banquete");
            _playerLaid.canMove = true;
            _camera.isHorizontal = true;
            _camera.isVertical = true;
            _camera.deltaY = -300;
            _camera.downLimit = -1000;
            // Puts blackWall back as the fade renderer, replacing the whiteWall that callFunction
            // swapped in.
            _fade.blackFade = blackWall;
        }

        /// <summary>
        /// Runs once, because setting _doZoom stops Update from polling. It saves the camera
        /// position for the return zoom and stops camera follow. It hides the current fade renderer
        /// and swaps in whiteWall, then zooms to _zoomPos, fades, and calls afterFirstFade 1.5
        /// seconds later.
        /// </summary>
        void callFunction(string msg)
        {
            Debug.Log("----Se realizaria el evento del zoom----");
            _doZoom = true;
            tutorial.SetActive(false);
            _playerComponent.tutorialDetector.tutorial.SetActive(false);
            _camera.isHorizontal = false;
            _camera.isVertical = false;
            _zoomPosInit = _camera.transform.position;
            _fade.blackFade.gameObject.SetActive(false);
            _fade.blackFade = whiteWall;
            _initParent = _fade.blackFade.transform.parent;
            _camera.zoomToZ(_zoomPos, 4, 5, 4, false, null);
            _fade.startFade(false, 2, 0.5f);
            Invoke("afterFirstFade", 1.5f);
        }

        void Update()
        {
            // Button index 4 is read only while inside the trigger and before the scene has
            // started.
            if (_isEnter && !_doZoom)
            {
                _control.detectButtonDown(4, callFunction);
            }
        }
    }
}
