/*
 * Lowers a hinged bucket, carrying the player with it, in timed stages once the player's grab
 * collider touches it. OnTriggerEnter2D parents the player's root under this object and calls
 * upBucket, which caches the player components and starts the moveBucket coroutine. The coroutine
 * waits for the player to let go of the rope and slides them into place. It runs the optional rope
 * conversation, then lowers the HingeJoint2D anchor through five depths with sounds and pauses,
 * keeping player movement locked. A fade started during the last stage calls changeRoom, which
 * swaps rooms and music and may start a follow-up conversation.
 */
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano {

    /// <summary>
    ///     El balde sube Galdano sale y ocurren eventos se hace posible mostrar a Piraha
    /// </summary>
    public class BucketUp : MonoBehaviour {


        #region PRIVATE_MEMBERS

        /// <summary>
        /// Determina si entró en contacto Galdano con el colider
        /// </summary>
        private bool _isEnter;

        /// <summary>
        /// Indica si el balde puede empezar a moverse
        /// </summary>
        private bool _moveLateral;

        /// <summary>
        /// Indica si Galdano se encuentra apuntando a la izquierda
        /// </summary>
        private bool _isLeft;

        /// <summary>
        /// Taken from the main camera inside moveBucket; it drives the fade-out before the last
        /// stage and the fade-in inside changeRoom.
        /// </summary>
        private Fade _fadeComponent;

        /// <summary>
        /// Componente de Piraha
        /// </summary>
        private PlayerGrab _player;

        /// <summary>
        /// El componente Player de Galdano
        /// </summary>
        private Player _playerComponent;

        /// <summary>
        /// El player contine la cuerda
        /// </summary>
        private bool _BucketUp;

        /// <summary>
        /// La transformacion de Galdano
        /// </summary>
        private Transform _playerTransform;
        #endregion

        #region PUBLIC MEMBERS
        /// <summary>
        /// Cuerda del balde.
        /// </summary>
        public HingeJoint2D _distanceObject;

        /// <summary>
        /// Final de la cuerda (para que baje el colider 20 px).
        /// </summary>
        public BoxCollider2D ropeEnd;

        /// <summary>
        /// velocidad con la que baja.
        /// </summary>
        public float vel;

        /// <summary>
        /// Controlador de la conversacion 
        /// </summary>
        public ConversationController _conversationController;
        /// <summary>
        /// Optional: when null, moveBucket skips the NPC init and the rope conversation.
        /// </summary>
        public ConversationController conversationRope;
        /// <summary>
        /// At the end of the descent, false deactivates the piranha's parent object and true plays
        /// its "piranha" state instead.
        /// </summary>
        public bool deactivePiraha;
        /// <summary>
        /// When null, changeRoom only resets the player and skips the room, audio and conversation
        /// switch.
        /// </summary>
        public JalenaSaveFat jalenaRun;
        public Animator piranhaAnim;
        public GameObject caveTown;
        public GameObject nextRoom;
        #endregion PUBILC MEMBERS
        #region UNITY_CALLS

        /// <summary>
        /// Se llama cuando el collider entra y se  produce un evento.
        /// </summary>
        /// <param name="col">Colision.</param>
        private void OnTriggerEnter2D(Collider2D col) {
            // _isEnter is only ever set to true in this class, so just the first "Grab" contact
            // starts the sequence.
            if (col.tag == "Grab" && !_isEnter) {
                Debug.Log("<color=red> BucketUp.OnTriggerEnter2D Colisiono con el balde.</color>" + col.gameObject.name);
                _isEnter = true;
                _BucketUp = true;
                // The grab collider sits two levels below the player root, so its grandparent is
                // the object passed on.
                upBucket(col.transform.parent.transform.parent.gameObject);
                // Parenting the player root under the bucket makes it follow the bucket while the
                // anchor is lowered.
                col.transform.parent.transform.parent.transform.parent = gameObject.transform;
            }
        }
        #endregion

        /// <summary>
        /// Cuelgue del balde y reproducción de animaciones.
        /// </summary>
        /// <param name="player">Player.</param>
        public void upBucket(GameObject player) {
            // Also set here so that a direct call from other code blocks later trigger contacts
            // too.
            _isEnter = true;
            _playerTransform = player.transform;
            _player = player.GetComponent<PlayerGrab>();
            _playerComponent = player.GetComponent<Player>();
            _playerComponent.canJump = false;
            // _moveLateral is true from the lateral slide until the final pause, so calls in that
            // span don't start a second descent.
            if (!_moveLateral) {
                StartCoroutine(moveBucket());
            }
        }

        /// <summary>
        /// Controla como se mueve el balde y las animaciones que lo activan.
        /// </summary>
        IEnumerator moveBucket() {
            // Sound indices 0, 1 and 2 are cycled across the descent stages.
            GenericAudioController generic = GetComponent<GenericAudioController>();
            yield return new WaitForSeconds(0.01f);
            // Polls each frame until either grab flag clears, so the reparenting below happens
            // only after the player has let go.
            while (_player.isGrab && _player.isHanging) {
                yield return new WaitForEndOfFrame();
            }
            _playerTransform.parent = gameObject.transform;

            float tempPosX = 0;
            // Steps local x and y up by 0.1 per frame, and the loop ends as soon as either axis
            // reaches its bound. Starting at (-0.25, -1.5), the frames give (-0.15, -1.4), (-0.05,
            // -1.3) and (0.05, -1.2), then x is no longer negative, so y stays at -1.2.
            while (_playerTransform.localPosition.x < 0 && _playerTransform.localPosition.y < -1.0f) {
                yield return new WaitForEndOfFrame();
                if (_playerTransform.localPosition.x < 0) {
                    tempPosX = _playerTransform.localPosition.x + 0.1f;
                    _playerTransform.localPosition = new Vector3(tempPosX, _playerTransform.localPosition.y, _playerTransform.localPosition.z);
                }
                if (_playerTransform.localPosition.y < -1.0f) {
                    tempPosX = _playerTransform.localPosition.y + 0.1f;
                    _playerTransform.localPosition = new Vector3(_playerTransform.localPosition.x, tempPosX, _playerTransform.localPosition.z);
                }
            }

            // The NPC is initialised with a null argument before its conversation is shown further
            // down.
            if (conversationRope != null)
                conversationRope.GetComponent<TownNPC>().init(null);
            
            _fadeComponent = Camera.main.GetComponent<Fade>();
           
            _moveLateral = true;

            // The rope-end collider is resized to fixed values at this point.
            ropeEnd.size = new Vector2(0.146273f, 0.1604423f);
            ropeEnd.offset = new Vector2(-0.00382138f, 0.159297f);
            
            // Unparents the animator's parent so it leaves its current hierarchy before the death
            // animation plays.
            piranhaAnim.transform.parent.transform.parent = null;
            piranhaAnim.Play("piranhadead");

            // Only the trigger path sets _BucketUp, so direct upBucket calls skip the platform
            // climb and its wait.
            if (_BucketUp) {
                _player.upPlatform(string.Empty);

                while (!_playerComponent.canMove) {
                    yield return new WaitForEndOfFrame();
                }
                _playerComponent.setCanMove(false);
            }          
            
            _playerComponent.setCanMove(false);
            float _tempTime = Time.time;
            if(conversationRope != null) {
                conversationRope.canShowConversationEvent = true;
                conversationRope.showConversation(string.Empty);
            }

            _playerComponent.setCanMove(false);
            // Waits until movement has been re-enabled elsewhere, then locks it again before the
            // descent starts.
            while (!_playerComponent.canMove) {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            generic.playSound(0);

            float dis;
            // Stage one drops the anchor at 1.5 × vel per second until it passes -1.5. With vel =
            // 2 at about 60 fps, each frame lowers it by roughly 0.05. The x anchor is forced to
            // 0.
            while (_distanceObject.anchor.y > -1.5f) {
                dis = _distanceObject.anchor.y - vel * 1.5f * Time.deltaTime;
                _distanceObject.anchor = new Vector2(0, dis);
                // Re-locked every frame, so anything that re-enables movement during the descent
                // is undone on the next frame.
                if (_playerComponent.canMove)
                    _playerComponent.setCanMove(false);
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("<color=yellow>Se desplaza 0</color>");
            // Each stage ends by raising the anchor 0.19 before a one-second pause. An anchor that
            // stopped at -1.52 ends at -1.33, and the next stage starts from there.
            dis = _distanceObject.anchor.y + 0.19f;
            _distanceObject.anchor = new Vector2(0, dis);
            if (_playerComponent.canMove)
                _playerComponent.setCanMove(false);
            yield return new WaitForSeconds(1.0f);



            generic.playSound(1);
            if (_playerComponent.canMove)
                _playerComponent.setCanMove(false);
            // Stage two drops at vel per second down to -3. Later stages continue to -4.5, -6 and
            // -12 the same way.
            while (_distanceObject.anchor.y > -3) {
                dis = _distanceObject.anchor.y - vel * Time.deltaTime;
                _distanceObject.anchor = new Vector2(0, dis);
                if (_playerComponent.canMove)
                    _playerComponent.setCanMove(false);
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("<color=yellow>Se desplaza 1</color>");

            dis = _distanceObject.anchor.y + 0.19f;
            _distanceObject.anchor = new Vector2(0, dis);
            if (_playerComponent.canMove)
                _playerComponent.setCanMove(false);
            yield return new WaitForSeconds(1.0f);
            if (_playerComponent.canMove)
                _playerComponent.setCanMove(false);

            generic.playSound(2);
            while (_distanceObject.anchor.y > -4.5f) {
                dis = _distanceObject.anchor.y - vel * Time.deltaTime;
                _distanceObject.anchor = new Vector2(0, dis);
                if (_playerComponent.canMove)
                    _playerComponent.setCanMove(false);
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("<color=yellow>Se desplaza 2</color>");

            dis = _distanceObject.anchor.y + 0.19f;
            _distanceObject.anchor = new Vector2(0, dis);
            // Resolves to the same Player component as _playerComponent, since both come from the
            // player root in upBucket.
            if (_player.GetComponent<Player>().canMove)
                _player.GetComponent<Player>().setCanMove(false);
            yield return new WaitForSeconds(1.0f);
            if (_player.GetComponent<Player>().canMove)
                _player.GetComponent<Player>().setCanMove(false);

            generic.playSound(0);
            while (_distanceObject.anchor.y > -6) {
                if (_player.GetComponent<Player>().canMove)
                    _player.GetComponent<Player>().setCanMove(false);
                dis = _distanceObject.anchor.y - vel * Time.deltaTime;
                _distanceObject.anchor = new Vector2(0, dis);
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("<color=yellow>Se desplaza 3</color>");

            dis = _distanceObject.anchor.y + 0.19f;
            _distanceObject.anchor = new Vector2(0, dis);
            if (_player.GetComponent<Player>().canMove)
                _player.GetComponent<Player>().setCanMove(false);
            yield return new WaitForSeconds(1.0f);
            if (_player.GetComponent<Player>().canMove)
                _player.GetComponent<Player>().setCanMove(false);
            // The fade starts before the last and longest stage, and its completion callback
            // changeRoom switches the room.
            _fadeComponent.startFade(false, 3.0f, 3.0f, changeRoom);

            generic.playSound(1);
            while (_distanceObject.anchor.y > -12) {
                if (_player.GetComponent<Player>().canMove)
                    _player.GetComponent<Player>().setCanMove(false);
                dis = _distanceObject.anchor.y - vel * Time.deltaTime;
                _distanceObject.anchor = new Vector2(0, dis);
                yield return new WaitForEndOfFrame();
            }
            Debug.Log("<color=yellow>Se desplaza 4</color>");

            generic.playSound(2);

            if (_player.GetComponent<Player>().canMove)
                _player.GetComponent<Player>().setCanMove(false);
            dis = _distanceObject.anchor.y + 0.19f;
            _distanceObject.anchor = new Vector2(0, dis);
            yield return new WaitForSeconds(1.0f);           
            // Cleared so a later direct upBucket call can start a new descent. Trigger contacts
            // stay blocked by _isEnter.
            _moveLateral = false;
            if (!deactivePiraha) {
                piranhaAnim.transform.parent.gameObject.SetActive(false) ;
            } else {
                piranhaAnim.Play("piranha");
            }
        }

        /// <summary>
        /// With jalenaRun set, this hides caveTown, switches the camera music and the ambient loop
        /// to nextRoom's clips and activates nextRoom. It then resets the player to an idle, locked
        /// state, fades in and starts the follow-up run and conversation.
        /// </summary>
        private void changeRoom() {
            if (jalenaRun == null) {
                _player.resetToChangeRoom();
                return;
            }
            caveTown.SetActive(false);
            // The main camera's AudioSource takes nextRoom's room music and loops it.
            Camera.main.GetComponent<AudioSource>().clip = nextRoom.GetComponent<Room1>().soundRoom;
            Camera.main.GetComponent<AudioSource>().loop = true;
            Camera.main.GetComponent<AudioSource>().Play();

            nextRoom.GetComponent<Room1>().audioSourceAmbient.clip = nextRoom.GetComponent<Room1>().ambientSoundRoom;
            nextRoom.GetComponent<Room1>().audioSourceAmbient.loop = true;
            nextRoom.GetComponent<Room1>().audioSourceAmbient.Play();

            nextRoom.SetActive(true);
            _player.resetToChangeRoom();
            _player.GetComponent<Player>().animationManager.play("Idle");
            _player.GetComponent<Player>().setCanMove(false);
            // A fade-in with no callback, unlike the fade-out that led here.
            _fadeComponent.startFade(true, 7.0f, 1.0f);
            if (jalenaRun == null)
                return;
            jalenaRun.startMove();
            _conversationController.canShowConversationEvent = true;
            _conversationController.showConversation(string.Empty);
        }

    }
}
