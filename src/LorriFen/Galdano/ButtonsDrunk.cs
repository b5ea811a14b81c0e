using UnityEngine;

namespace LorriFen.Galdano {
    /// <summary>
    /// hace que Galdano Caiga de la fuente.
    /// </summary>
    public class ButtonsDrunk : MonoBehaviour {
        #region PRIVATE_MEMBERS

        /// <summary>
        /// Determina si Haimrck se encuentra dentro en el área de la acción.
        /// </summary>
        private bool _isInCollider;

        /// <summary>
        /// Asegura que se use el Botón una sola vez.
        /// </summary>
        private bool _wasActived;

        /// <summary>
        /// Indica si se esta realizando la acción sencillo o doble.
        /// </summary>
        private bool _isProccess;

        /// <summary>
        /// Instancia del juagdor.
        /// </summary>
        private GameObject _playerGameObject;

        /// <summary>
        /// Posición inicial del padre. 
        /// </summary>
        private Vector2 _positionInitParent;

        /// <summary>
        /// posición para encdar
        /// </summary>
        private Vector3 _targetPosition;

        private MoveCamereTown _cameraTown;
        private Rigidbody2D _rigi;
        private StateManager _anim;
        private Player _playerComponent;
        private Control _control;
        private ProcessButtons _processButtons;
        private Fade _fadeComponent;
        private GameObject _spriteTutorial;
        private Transform _parent;
        #endregion PRIVATE_METHODS

        #region PROTECTED_MEMBERS
        /// <summary>
        /// Canción del la roca que dice cosas raras.
        /// </summary>
        public AudioClip song;
        #endregion PROTECTED_MEMBERS

        #region PUBLIC_MEMBERS

        /// <summary>
        ///  Padre de la roca (la que escribe H y N).
        /// </summary>
        public GameObject parentDrunk;

        /// <summary>
        /// Elementos del UI que se deben ocultar.
        /// </summary>
        public GameObject[] elementHide;

        public GameObject caveRoom;

        public GameObject currentRoom;

        public GameObject drunkFall;
        #endregion PUBLIC_MEMBERS
        #region UNITY_CALLS
        /// <summary>
        /// Load first configuration
        /// </summary>
        void Start() {
            _control = new Control();
            _playerGameObject = FindObjectOfType<Player>().gameObject;
            _playerComponent = _playerGameObject.GetComponent<Player>();
            _processButtons = _playerComponent.processButtons;
            _rigi = transform.parent.GetComponent<Rigidbody2D>();
            // The StateManager is added at runtime to the rock's parent, so each Start adds a new
            // one.
            _anim = parentDrunk.AddComponent<StateManager>();
            _anim.animationCompleted = animationCompleted;
            _fadeComponent = Camera.main.GetComponent<Fade>(); ;
            _positionInitParent = transform.parent.transform.localPosition;
            _spriteTutorial = _playerComponent.tutorialDetector.tutorial;
            _cameraTown = Camera.main.GetComponent<MoveCamereTown>();
            _targetPosition = Vector3.zero;
            // Unsubscribed in OnDestroy so a destroyed instance stays out of the pause event.
            MenuActions.PauseEvent += activePause;
        }

        void OnDestroy() {
            MenuActions.PauseEvent -= activePause;
        }

        private void activePause(bool value) {
            // Unpausing during a hold counts as a release and fails the attempt.
            if (!value && _isProccess) {
                cancelButton(string.Empty);
            }
        }

        /// <summary>
        /// Entra al área de la acción
        /// </summary>
        /// <param name="col">Colider</param>
        private void OnTriggerEnter2D(Collider2D col) {
            if (col.tag == "Player") {
                _isInCollider = true;
            }
        }

        /// <summary>
        /// Sale del área de la acción
        /// </summary>
        /// <param name="col">Colider</param>
        private void OnTriggerExit2D(Collider2D col) {
            if (col.tag == "Player") {
                _isInCollider = false;
            }
        }
        #endregion UNITY_CALLS
        #region INPUTS
        /// <summary>
        /// llama la animacion para que mantenga el botón.
        /// </summary>
        private void holdButton(string message) {
            _isProccess = true;
            _playerComponent.canFlip = false;
            hideShowElement(false);
            _playerComponent.showFallingHelp();

            // Completing the half-second hold triggers actionHoldButton; releasing early goes to
            // cancelButton.
            _processButtons.playSquareProcess(0.5f, actionHoldButton);
        }

        /// <summary>
        /// Cancela accion de Holdbutton.
        /// </summary>
        public void cancelButton(string message) {
            _isProccess = false;
            _playerComponent.canFlip = true;
            _spriteTutorial.SetActive(false);
            _wasActived = true;
            // The second gravityScale assignment below overrides this one; the effective value is
            // 300.
            _rigi.gravityScale = 150f;
            _playerComponent.finalizeDoingAction();
            _playerComponent.setCanMove(false);
            _anim.play("DrunkFalling");
            _rigi.constraints = RigidbodyConstraints2D.None;
            _rigi.gravityScale = 300;
            _processButtons.cancelAnimations();
            // A failed hold fades out and resets the scene in restarLevel instead of entering the
            // cave.
            _fadeComponent.startFade(false, 5.0f, 1.0f, restarLevel);
        }

        /// <summary>
        /// hace que la roca caiga.
        /// </summary>
        private void actionHoldButton() {
            _isProccess = false;
            _playerComponent.canFlip = true;
            _spriteTutorial.SetActive(false);
            _wasActived = true;
            _rigi.constraints = RigidbodyConstraints2D.None;
            _rigi.gravityScale = 300f;
            _playerComponent.showFalling();
            _anim.play("DrunkFalling");
            _parent = transform.parent.parent;
            // Detaching the rock from its parent lets it fall freely in world space.
            transform.parent.parent = null;
            _fadeComponent.startFade(false, 5.0f, 1.0f, initCave);
        }

        private void initCave() {
            _fadeComponent.startFade(true, 5.0f, 1.0f);
            caveRoom.SetActive(true);
            _cameraTown.GetComponent<AudioSource>().clip = caveRoom.GetComponent<Room1>().soundRoom;
            _cameraTown.GetComponent<AudioSource>().loop = true;
            _cameraTown.GetComponent<AudioSource>().Play();

            caveRoom.GetComponent<Room1>().audioSourceAmbient.clip = caveRoom.GetComponent<Room1>().ambientSoundRoom;
            caveRoom.GetComponent<Room1>().audioSourceAmbient.loop = true;
            caveRoom.GetComponent<Room1>().audioSourceAmbient.Play();

            _playerComponent.rigibody.velocity = Vector2.zero;
            // Fixed world position of the hero's entry point in the cave; he is also flipped to
            // face the other way.
            _playerGameObject.transform.position = new Vector3(-645, 1504, 0);
            Vector3 temp = _playerComponent.transform.localScale;
            temp.x *=  -1;
            _playerComponent.transform.localScale = temp;
            _playerComponent.isLeft = !_playerComponent.isLeft;
            _rigi.gravityScale = 100f;
            currentRoom.SetActive(false);
            drunkFall.GetComponent<Rigidbody2D>().simulated = true;
            // The falling rock and this object's parent are destroyed five seconds after the cave
            // loads.
            Invoke("destroyObject", 5f);
        }

        private void destroyObject() {
            Destroy(drunkFall);
            Destroy(transform.parent.gameObject);
        }


        /// <summary>
        /// resetea la escena del minijuego.
        /// </summary>
        private void restarLevel() {

            _rigi.gravityScale = 0;
            _rigi.velocity = Vector2.zero;
            // Freezing both axes keeps the rock hanging in place until the next attempt.
            _rigi.constraints = RigidbodyConstraints2D.FreezeRotation | RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY;

            _anim.play("DrunkHanging");
            transform.parent.transform.localPosition = _positionInitParent;
            _playerGameObject.transform.position = new Vector3(0, _playerGameObject.transform.position.y, _playerGameObject.transform.position.z);
            // Makes the hero face right again after the reset.
            if (Mathf.Sign(_playerGameObject.transform.localScale.x) < 0) {
                _playerComponent.setFlip();
            }
            _playerComponent.isMovingLeft = true;
            _fadeComponent.startFade(true, 5, 1.0f, afterResetar);
            _playerComponent.lockLeft = false;
            _playerComponent.detectCollision.stopMovement = false;
            _cameraTown.isHorizontal = true;
        }

        private void afterResetar() {
            _playerComponent.setCanMove(true);
            hideShowElement(true);
            // Re-enables the button only after the fade-in completes, so input during the fade is
            // ignored.
            _wasActived = false;
        }

        private void animationCompleted(string name) {
            switch (name) {
                case "DrunkFalling":
                    break;


            }
        }

        /// <summary>
        /// Oculta el icono de la acción al realizarla.
        /// </summary>
        /// <param name="isActive">Indica si se muestra el botón.</param>
        private void hideShowElement(bool isActive) {
            for (int i = 0; i < elementHide.Length; i++) {
                elementHide[i].SetActive(isActive);
            }
        }
        #endregion INPUTS
        /// <summary>
        /// Detecta el botón mientras Galdano está en el área de la acción.
        /// </summary>
        private void Update() {
            if (!_isInCollider || _wasActived)
                return;

            // The hold is detected only while the hero faces left.
            if (_playerComponent.isLeft) {
                _control.detectButtonDown(4, holdButton);
                _control.detectButtonUp(4, cancelButton);
            }
        }



    }

}
