/*
 * Drives the main menu shown after the press-start screen. StartGame calls preInitMenu once the
 * player presses a key; that fills the labels from GameController.locationExtraNode, looks up the
 * input module, StartGame and the menu sound, and shows Continue only when saved progress is held.
 * While StartGame reports isMenu, Update switches between mouse and controller navigation and
 * routes the Rewired Select action to selectButtonMenu, which dispatches on the selected
 * GameObject's name. Confirmation panels for a new game and for quitting replace panelMenu, and
 * their No choices restore it. Selection is shown by colouring the Text on each button's first
 * child.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.EventSystems;
using Rewired.Integration.UnityUI;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Builds an interface form the main menu to start or continue
    /// </summary>
    public class EventStartMenu : MonoBehaviour
    {
        /// <summary>
        /// Text colours put on a button's first-child Text when it loses or gains selection.
        /// </summary>
        public Color _normalColor;
        public Color _selectColor;
        /// <summary>
        /// The handlers below turn on only one of panelMenu, panelNewGame and panelExit at a time;
        /// panelSceneSelection is opened from the level selection button.
        /// </summary>
        public GameObject panelMenu;
        public GameObject panelNewGame;
        public GameObject panelExit;
        public GameObject panelSceneSelection;

        public Text textNew;
        public Text textContinue;
        public Text textQuit;
        public Text textWantNew;
        public Text textWantQuit;
        public Text textYesWantNew;
        public Text textNoWantNew;
        public Text textYesWantQuit;
        public Text textNoWantQuit;
        public TextMesh textLoading;

        /// <summary>
        /// Shows the active user name; init leaves it hidden on every platform.
        /// </summary>
        public GameObject activeUserXbox;

        /// <summary>
        /// Created in init; Update polls it only when not null, so input is ignored before
        /// preInitMenu.
        /// </summary>
        Control _control;
        /// <summary>
        /// Found in init by scene search; Update returns early while it is null.
        /// </summary>
        StartGame _startGame;

        /// <summary>
        /// The first button to select
        /// </summary>
        public GameObject _newButton;
        /// <summary>
        /// Hidden and then shown again in init; optionNoQuit gives it focus back.
        /// </summary>
        public GameObject _quitButton;

        /// <summary>
        /// last button that was selected
        /// </summary>
        private GameObject _currentButton;

        /// <summary>
        /// The button for continue a game saved
        /// </summary>
        public GameObject _buttonContinue;

        /// <summary>
        /// The button for select the level selection panel. debug mode
        /// </summary>
        private GameObject _buttonLevelSelection;

        /// <summary>
        /// the sound of the menu
        /// </summary>
        WordEntitySounds _soundMenuPause;

        private GameObject _lastButton;
        /// <summary>
        /// Its allowMouseInput flag is turned off on a key press and back on when the pointer
        /// moves, so mouse hover and controller navigation don't fight over the selection.
        /// </summary>
        private RewiredStandaloneInputModule _inputModule;
        /// <summary>
        /// Pointer position recorded at the last key press; only a move away from it turns mouse
        /// input back on.
        /// </summary>
        private Vector3 _currentMousePos = Vector3.zero;
        private bool _firstChange;
        /// <summary>
        /// Copied from GameController in completedExist; whether Continue is shown does not depend
        /// on it.
        /// </summary>
        private bool _existData;
        /// <summary>
        /// Set only by completedExist; until then pressAnyButton ignores key presses.
        /// </summary>
        private bool _isInitialized;
        /// <summary>
        /// Cached in init; completedExist sets its isInitialized flag.
        /// </summary>
        private GameController _gameController;
        void Awake()
        {
            _isInitialized = false;
            _existData = false;
        }

        public void selectButton()
        {
            
        }

        /// <summary>
        /// Pointer-enter handler: makes the hovered object the EventSystem selection if it is not
        /// already, then colours its first child's Text with _selectColor. obj needs a child at
        /// index 0 carrying a Text.
        /// </summary>
        public void selectButtonOver(GameObject obj)
        {
            Debug.Log("selectButtonOver: " + obj);
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                EventSystem.current.SetSelectedGameObject(obj);
            }
            if (EventSystem.current.currentSelectedGameObject != null)
            {
                if (EventSystem.current.currentSelectedGameObject != obj)
                {
                    EventSystem.current.SetSelectedGameObject(obj);
                }
                EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().color = _selectColor;
            }
        }

        /// <summary>
        /// Pointer-exit handler; puts _normalColor back on the same first-child Text that
        /// selectButtonOver coloured.
        /// </summary>
        public void deselectButtonOut(GameObject obj)
        {
            obj.transform.GetChild(0).GetComponent<Text>().color = _normalColor;
        }

        public void deselectButton()
        {
           
        }

        void init()
        {
            Debug.Log("EventStartmenu.Start");
            _gameController = GameController.instance;

            // Both confirmation panels use the same "yes" and "no" strings.
            textNew.text = (string)GameController.locationExtraNode["Menu"]["new"];
            textContinue.text = (string)GameController.locationExtraNode["Menu"]["continue"];
            textQuit.text = (string)GameController.locationExtraNode["Menu"]["quit"];
            textWantNew.text = (string)GameController.locationExtraNode["Menu"]["wantNew"];
            textWantQuit.text = (string)GameController.locationExtraNode["Menu"]["wantQuit"];
            textYesWantNew.text = (string)GameController.locationExtraNode["Menu"]["yes"];
            textNoWantNew.text = (string)GameController.locationExtraNode["Menu"]["no"];
            textYesWantQuit.text = (string)GameController.locationExtraNode["Menu"]["yes"];
            textNoWantQuit.text = (string)GameController.locationExtraNode["Menu"]["no"];
            textLoading.text = (string)GameController.locationExtraNode["Menu"]["loading"];

            // These lookups search the loaded scene, so the input module and StartGame must exist
            // when the menu opens.
            _inputModule = Object.FindObjectOfType<RewiredStandaloneInputModule>();
            _control = new Control();
            _startGame = Object.FindObjectOfType<StartGame>();
            _soundMenuPause = GetComponent<WordEntitySounds>();

            _quitButton.SetActive(false);
            _newButton.SetActive(true);
            // On Xbox One the panel's child Text shows the current user's name.
            if (Application.platform == RuntimePlatform.XboxOne)
            {
                activeUserXbox.SetActive(true);
                activeUserXbox.GetComponentInChildren<Text>().text = GameController.instance.userEvent.currentUser.nombre;
            }
            else
            {
                activeUserXbox.SetActive(false);
            }

            // Whatever the platform branch chose, these two lines leave the quit button shown and
            // the user panel hidden.
            _quitButton.SetActive(true);
            activeUserXbox.SetActive(false);

            // Called directly with an empty message, so the Continue decision is made at once from
            // DataController and GameController state.
            completedExist("");
        }

        /// <summary>
        /// Picks the first selected button: Continue is tried first, and is hidden with focus moved
        /// to New when neither DataController.completeNode nor GameController.internalNodePlayer is
        /// set. It then highlights the selection and marks both this menu and GameController as
        /// initialized, which lets pressAnyButton and StartGame.OnPressStart go ahead.
        /// </summary>
        public void completedExist(string msg)
        {
            _existData = GameController.instance.existDataInStart;
            Debug.Log("<color=white>----->EventStartMenu.completedExit result: </color>" + _existData);
            Debug.Log("<color=white>----->EventStartMenu.completedExit _existData: </color>" + _existData);
            EventSystem.current.SetSelectedGameObject(_buttonContinue);
            if (DataController.completeNode == null && GameController.instance.internalNodePlayer == null)
            {                
                _buttonContinue.SetActive(false);
                EventSystem.current.SetSelectedGameObject(_newButton);
            }
            else
            {
                _buttonContinue.SetActive(true);
            }

            // The highlight goes on the selection made above; no other button's colour is reset
            // here.
            EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().color = _selectColor;
            _gameController.isInitialized = true;
            _isInitialized = true;
        }


        /// <summary>
        /// Bound to the Rewired Select action from Update. Ignored while the game has lost focus or
        /// nothing is selected. Cases match GameObject names exactly, so a button with any other
        /// name falls to the default log branch. The second argument to play is a sound index: 0 on
        /// confirm-style choices, 1 on the No choices and user change.
        /// </summary>
        public void selectButtonMenu(string msg)
        {
            if (GameController.instance.isLostFocus || EventSystem.current.currentSelectedGameObject == null)
            {
                return;
            }
            Debug.Log("Click: " + EventSystem.current.currentSelectedGameObject);
            _firstChange = true;
            deselectButton();
            switch (EventSystem.current.currentSelectedGameObject.name)
            {
                case "ButtonNewGame":
                    _soundMenuPause.play(WordEntityState.TURN, 0);

                    // A visible Continue means progress exists, so New Game asks for confirmation
                    // before selectNewGame wipes it; with no progress it starts at once.
                    if (_buttonContinue.activeSelf)
                    {
                        openNewGameWindow();
                    }
                    else
                    {
                        selectNewGame();
                    }
                    break;
                case "ButtonContinue":
                    // Switches the control category to Default before handing over to
                    // StartGame.continueGame, which loads the saved scene.
                    Cursor.visible = false;
                    _soundMenuPause.play(WordEntityState.TURN, 0);
                    panelMenu.SetActive(false);
                    _control.setCategory(CategoryControl.Category.Default);
                    _startGame.continueGame("");
                    break;
                case "ButtonLevelSelection":
                    panelSceneSelection.SetActive(true);
                    panelMenu.SetActive(false);

                    break;
                case "ButtonQuit":
                    _soundMenuPause.play(WordEntityState.TURN, 0);
                    quitGame();
                    break;
                case "ButtonYes":
                    _soundMenuPause.play(WordEntityState.TURN, 0);
                    Cursor.visible = false;
                    selectNewGame();
                    break;
                case "ButtonNo":
                    _soundMenuPause.play(WordEntityState.TURN, 1);
                    optionNoNew();
                    break;
                case "ButtonQuitYes":
                    _soundMenuPause.play(WordEntityState.TURN, 0);
                    selectYesQuit();
                    break;
                case "ButtonQuitNo":
                    _soundMenuPause.play(WordEntityState.TURN, 1);
                    optionNoQuit();
                    break;
                case "ButtonActiveUser":
                    _soundMenuPause.play(WordEntityState.TURN, 1);
                    changeUser("");
                    break;
                default:
                    Debug.Log("Entro a seleccionar un boton erroneo " + EventSystem.current.currentSelectedGameObject.name);
                    break;
            }
        }

        /// <summary>
        /// Swaps the main panel for the confirmation panel and lets its SelectOnInput pick the
        /// first button, so controller navigation has a target.
        /// </summary>
        private void openNewGameWindow()
        {
            Debug.Log("<color=lime>openNewGameWindow</color>");
            panelNewGame.SetActive(true);
            panelMenu.SetActive(false);
            panelNewGame.GetComponentInChildren<SelectOnInput>().selectFirstButton();
        }


        /// <summary>
        /// Same pattern as openNewGameWindow, for the quit confirmation.
        /// </summary>
        private void quitGame()
        {
            panelExit.SetActive(true);
            panelMenu.SetActive(false);
            panelExit.GetComponentInChildren<SelectOnInput>().selectFirstButton();
        }

        /// <summary>
        /// Resets save values and the saved-info flag, then asks GameController to delete stored
        /// progress; the scene loads only when deleteAdvance calls completedDeleted back.
        /// </summary>
        private void selectNewGame()
        {
            GameController.resetSaveValues();
            GameController.skipStartTown = false;
            GlobalValues.set(ConstValues.USE_INFO_SAVED, false);
            _gameController.deleteAdvance(completedDeleted);
        }

        /// <summary>
        /// if delete completed
        /// </summary>
        private void completedDeleted()
        {
            // Shows StartGame's loading sprite and hides both panels before loading the first
            // stage scene by name.
            if (_startGame != null)
            {
                _startGame.activeLoading(true);
            }
            if (panelMenu != null)
            {
                panelMenu.SetActive(false);
            }
            if (panelNewGame != null)
            {
                panelNewGame.SetActive(false);
            }  
            SceneManager.LoadScene("WordStage_1_Dream");
        }

        /// <summary>
        /// exit of game
        /// </summary>
        private void selectYesQuit()
        {
            Debug.Log("Va a salir del juego");
            Application.Quit();
        }

        /// <summary>
        /// back of press button "no". return to main Menu
        /// </summary>
        private void optionNoNew()
        {
            // Gives focus back to the New Game button that opened this dialog; optionNoQuit
            // differs only in focusing Quit.
            panelNewGame.SetActive(false);
            panelExit.SetActive(false);
            panelMenu.SetActive(true);
            EventSystem.current.SetSelectedGameObject(_newButton);
        }

        private void optionNoQuit()
        {
            panelNewGame.SetActive(false);
            panelExit.SetActive(false);
            panelMenu.SetActive(true);
            EventSystem.current.SetSelectedGameObject(_quitButton);

        }

        void Update()
        {
            // StartGame is found in init, so nothing here runs until preInitMenu has been called.
            if (_startGame == null)
            {
                return;
            }
            if (_startGame.isMenu)
            {
                // Mouse clicks are left out so that clicking a button doesn't flip the menu into
                // controller mode.
                if (Input.anyKeyDown && !Input.GetKeyDown(KeyCode.Mouse0) && !Input.GetKeyDown(KeyCode.Mouse1) && !Input.GetKeyDown(KeyCode.Mouse2))
                {
                    pressAnyButton();
                }

                /*Detecta el cambio de la posición del mouse*/
                if (Input.mousePosition.x != _currentMousePos.x || Input.mousePosition.y != _currentMousePos.y)
                {
                    // Only the first movement after a key press turns mouse input back on;
                    // _firstChange is set with it.
                    if (!_inputModule.allowMouseInput)
                    {
                        _firstChange = true;
                        _inputModule.allowMouseInput = true;
                    }
                }

                if (_control != null)
                {
                    // Both handlers are polled every frame; homeButton only logs.
                    _control.detectButtonDown(RewiredActions.Select, selectButtonMenu);
                    _control.detectButtonDown(RewiredActions.HomeMenu, homeButton);
                }
            }
        }

        void changeSelectedMenu(string msg)
        {
            _firstChange = true;
        }


        void homeButton(string msg)
        {
            Debug.Log("homeButton pressss");
        }

        /// <summary>
        /// When you press any button
        /// </summary>
        void pressAnyButton()
        {
            if (!_isInitialized)
            {
                return;
            }
            Debug.Log("EventStartGame.pressAnyButton");
            // Recording the pointer here means Update turns the mouse back on only after it
            // actually moves.
            _currentMousePos = Input.mousePosition;
            _inputModule.allowMouseInput = false;
            _firstChange = true;
            _currentButton = _lastButton;
            // When hover has left nothing selected, picks a target again: Continue or New on the
            // main panel, else the first button of the new-game panel.
            if (EventSystem.current.currentSelectedGameObject == null)
            {
                if (panelMenu.activeSelf)
                {
                    EventSystem.current.SetSelectedGameObject(_buttonContinue.activeSelf ? _buttonContinue : _newButton);
                }
                else if (panelNewGame.activeSelf)
                {
                    panelNewGame.GetComponentInChildren<SelectOnInput>().selectFirstButton();
                }
            }
        }


        /// <summary>
        /// Entry point called by StartGame.changeLogo each time the menu canvas opens; starts the
        /// menu's WAIT sound after building the menu.
        /// </summary>
        public void preInitMenu()
        {
            init();
            _soundMenuPause.play(WordEntityState.WAIT);
        }

        /// <summary>
        /// change user
        /// </summary>
        void changeUser(string msg)
        {
            // Hands the user change to GameController's login prompt.
            Debug.Log("changeUser");
            GameController.instance.showRequestLogIn();
        }

        /// <summary>
        /// Back from press start menu
        /// </summary>
        public void backPressStart()
        {
            // Called from StartGame.backPressStart before it hides the canvas: closes the new-game
            // panel, reselects Continue or New, and resets text colours on the New button and on
            // the child at (0, 1) of panelNewGame, which must exist.
            panelNewGame.SetActive(false);
            panelMenu.SetActive(true);
            EventSystem.current.SetSelectedGameObject(_buttonContinue.activeSelf ? _buttonContinue : _newButton);
            deselectButtonOut(_newButton);
            deselectButtonOut(panelNewGame.transform.GetChild(0).GetChild(1).gameObject);
        }
    }
}
