/*
 * Plays a one-time scripted scene when any collider enters its trigger, with typeOfActions
 * choosing one of two flows. When false, the player is locked and the screen fades out. The second
 * camera is then switched in and control goes to PushJester.startAnim with this instance. A later
 * call to startCorrutineCamera shows the injured Jester and fades back in. When true, the music
 * changes and two conversations frame Masamba's walk and animations, then a fade-out loads the
 * next scene. Both flows use player movement as a gate: they wait until it becomes true, then lock
 * it again.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano {

    /// <summary>
    /// Evento donde Jester cae del parapeto y no esta Haimrik para protegerlo 
    /// y Jaster y Masamba comienzan a comportarse de forma dñoña  
    /// </summary>
    public class EventJester : MonoBehaviour {
        Player _playerComponent;

        Fade _fade;

        /// <summary>
        /// Masamba's parent is moved along x and has its Rigidbody2D toggled in the true flow.
        /// </summary>
        GameObject _masambaParent;
        Rigidbody2D _masambaRigi;

        /// <summary>
        /// Indica si entró en contacto con el área del evento.
        /// </summary>
        bool _isEnter;
        /// <summary>
        /// Receives this instance in eventSecondCamera.
        /// </summary>
        public PushJester eventJester;
        public ChangeCameraTown secondCamera;
        public Animator jesterAnim;
        public Animator masambaAnim;
        public ConversationController firstConv;
        public ConversationController secondConv;
        public GameObject msgTmp;

        /// <summary>
        /// objeto de la lampara
        /// </summary>
        public SpriteRenderer lamp;

        /// <summary>
        /// luz que ilumina  la lampara
        /// </summary>
        public SpriteRenderer ligth;

        /// <summary>
        /// En esta escena los tipos de acciones son 
        ///   falso: Antes de que Jester se caiga.
        ///   Verdadero: El encuentro y la carcajada juntos.
        /// </summary>
        public bool typeOfActions;

        public MusicEventController musicEvent;
        public ConversationController conversationBeforeJesterFall;

        void Start() {
            _playerComponent = FindObjectOfType<Player>();
            _fade = Camera.main.GetComponent<Fade>();
            _masambaParent = masambaAnim.transform.parent.gameObject;
            _masambaRigi = _masambaParent.GetComponent<Rigidbody2D>();
        }

        /// <summary>
        /// There is no tag check, so the first collider of any kind starts the scene. _isEnter is
        /// never cleared, so it runs once.
        /// </summary>
        void OnTriggerEnter2D(Collider2D col) {
            if (!_isEnter) {
                _playerComponent.setCanMove(false);
                _isEnter = true;
                // Set before either branch starts.
                secondCamera.timeInCamera = 7.0f;

                if (!typeOfActions) {
                    StartCoroutine(beforeFallJester());
                }else
                StartCoroutine(afterChangeCamera());
            }
        }

        void callBeforeFallJeste() {
            // Fades out with eventSecondCamera as the completion callback.
            _fade.startFade(false, 7.0f, 0, eventSecondCamera);
        }

        IEnumerator beforeFallJester() {
            // Waits for the end of the frame before locking movement and starting the fade.
            yield return new WaitForEndOfFrame();
                Debug.Log("----------> beforeFallJester  <-----------");

            _playerComponent.setCanMove(false);
            callBeforeFallJeste();
        }

        void eventSecondCamera() {
            secondCamera.changeCamera(false);
            // The second argument is passed as null.
            eventJester.startAnim(this, null);

        }

        /// <summary>
        /// The false flow reaches afterChangeCamera only through this public method, because
        /// OnTriggerEnter2D starts beforeFallJester in that case.
        /// </summary>
        public void startCorrutineCamera() {
            StartCoroutine(afterChangeCamera());
        }

        /// <summary>
        /// La conversación empieza cuando se activa la nueva cámara.
        /// </summary>
        IEnumerator afterChangeCamera() {
            WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();

            if (!typeOfActions) {
                // Waits until movement is restored after the camera change, then reveals the
                // injured Jester.
                while (!_playerComponent.canMove) {
                    yield return new WaitForEndOfFrame();
                }
                jesterAnim.gameObject.SetActive(true);
                jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.IDLE);
                jesterAnim.Play("JesterInjured");
                _fade.startFade(true, 3, 0);
                yield return new WaitForSeconds(1f);
                _playerComponent.setCanMove(true);
            } else {

                musicEvent.changeMusic("ConoceJester");

                firstConv.canShowConversationEvent = true;
                firstConv.showConversation(string.Empty);
                // Waits until the first conversation leaves the player able to move, then locks
                // movement again.
                while (!_playerComponent.canMove) {
                    yield return new WaitForEndOfFrame();
                }
                _playerComponent.setCanMove(false);
                // Flips the player only when facing left, so the capture animation always plays
                // facing right.
                if (_playerComponent.isLeft)
                    _playerComponent.setFlip();
                _playerComponent.animationManager.play("Haimrik_captureItem");
                
                // The lamp and its light stay hidden for the one-second capture animation.
                lamp.enabled = false;
                ligth.enabled = false;
                yield return new WaitForSeconds(1f);
                masambaAnim.gameObject.SetActive(true);
                masambaAnim.Play("Masamba_leaveBook");
                // Physics is enabled on Masamba's parent for 0.4 s during the book-leaving
                // animation, then it is switched back to kinematic and unsimulated.
                _masambaRigi.isKinematic = false;
                _masambaRigi.simulated = true;
                yield return new WaitForSeconds(.4f);
                _masambaRigi.isKinematic = true;
                _masambaRigi.simulated = false;
                lamp.enabled = true;
                ligth.enabled = true;
                _playerComponent.animationManager.play("Haimrik_idleLamp");
                masambaAnim.Play("Idle");

                float _initPosX = _masambaParent.transform.position.x;
                float velBaldwin = 60;
                masambaAnim.Play("Masamba_walk");
                // Moves right at 60 × 3 = 180 units per second until 350 units past the start,
                // which takes about 1.94 s.
                while (_masambaParent.transform.position.x < _initPosX + 350) {
                    float _dis = _masambaParent.transform.position.x + velBaldwin * 3 * Time.deltaTime;
                    _masambaParent.transform.position = new Vector2(_dis, _masambaParent.transform.position.y);
                 
                    yield return new WaitForEndOfFrame();
                }
                masambaAnim.GetComponent<WordEntitySounds>().play(WordEntityState.USE_START);
                masambaAnim.Play("Masamba_spoiled");
                yield return new WaitForSeconds(.5f);
                masambaAnim.Play("Masamba_VerySpoiled");
                jesterAnim.Play("JesterAffectionate");
                yield return new WaitForSeconds(3.5f);

                secondConv.canShowConversationEvent = true;
                secondConv.showConversation(string.Empty);
                // Waits for the second conversation to restore movement, then locks it and fades
                // out to load the next scene.
                while (!_playerComponent.canMove) {
                    yield return new WaitForEndOfFrame();
                }

                _playerComponent.setCanMove(false);
                _fade.startFade(false, 3, 0,showMsg);
            }
        }

        void showMsg() {
            // The scene loads asynchronously, as the fade's completion callback.
            SceneManager.LoadSceneAsync("WordStage_Leeches");
        }

        void changeScene() {
            SceneManager.LoadSceneAsync("WordStage_Leeches");
        }
    }

}
