/*
 * Runs the title screen before the main menu. Start hides both canvases, fades in the logo, starts
 * the camera's Fade with finalFade as its completion handler and ramps up the music volume.
 * finalFade shows the press-any-button prompt and enables input, unless dontShowStartButton ran
 * first. A key press then opens the menu canvas and hands over to EventStartMenu through
 * preInitMenu; isMenu tells EventStartMenu when it may take input, and backPressStart returns to
 * the prompt. EventStartMenu also calls back into continueGame and activeLoading.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

using UnityEngine.EventSystems;
using Rewired;
using Rewired.Integration.UnityUI;

using UnityEngine.SceneManagement;
using UnityEngine.UI;


namespace LorriFen.Galdano
{
    /// <summary>
    /// Managed how the game begins
    /// </summary>
    public class StartGame : MonoBehaviour
    {
        /// <summary>
        /// Set by changeLogo and cleared by backPressStart; while it is true, Update no longer
        /// treats key presses as the start press.
        /// </summary>
        bool _isMenu;
        /// <summary>
        /// Becomes true in setTextPressAnyButton; Update ignores input until then.
        /// </summary>
        bool _canSelect;

        Control _control;

        public string initScene;

        /// <summary>
        /// The image of loaded
        /// </summary>
        public SpriteRenderer _spriteLoad;
        public SpriteRenderer _spriteLogo;

        int load;

        public TextMesh textNewGame;
        public TextMesh textContinueGame;
        public TextMesh textQuitGame;

        public GameObject canvasInit;
        public GameObject buttonStart;
        public TextMesh textButtonstart;
        public GameObject canvasMenu;
        public SelectOnInput firstMenu;

        /// <summary>
        /// The image of black screen, fade out
        /// </summary>
        public Image imageFade;
        private bool _isInFade;
        private int tempIndex;
        /// <summary>
        /// Cleared by dontShowStartButton; if that happens before finalFade runs, the prompt never
        /// appears and _canSelect and _existData stay false.
        /// </summary>
        private bool _showTextButton = true;
        private Color _initColor;
        private Fade _fade;

        DataController _dataController;

        /// <summary>
        /// Set in existDataCompleted; OnPressStart does nothing until it is true.
        /// </summary>
        private bool _existData;

        AudioSource _audioSource;

        /// <summary>
        /// Loading Image
        /// </summary>
        public GameObject waitImage;

        void Start()
        {
            Debug.Log("Startgame.Start");
            // The cursor stays hidden until the prompt appears.
            Cursor.visible = false;
            _existData = false;
            _control = new Control();
            GameController.instance.isLogOutStart = false;
            QuestController.clearSingleton();
            // Menu control category for the title screen; EventStartMenu switches to Default when
            // continuing.
            _control.setCategory(CategoryControl.Category.Menu);
            _fade = Camera.main.GetComponent<Fade>();
            // Hidden through Invoke, so the two canvases are turned off on a later frame rather
            // than inside Start.
            Invoke("deactiveButton", 0.0001f);
            StartCoroutine(fadeAlphaTransitionSprite(_spriteLogo));
            // The camera's Fade is given finalFade as its handler, and finalFade is what enables
            // the start prompt.
            _fade.startFade(true, 0.55f, 0, finalFade);
            int tempScene = GlobalValues.getInt(ConstValues.CURRENT_SCENE);
            Debug.Log("<color=purple>StartGame.Start LastScene: " + tempScene + "</color>");
            // Resets timeScale to 1, since the fades and the music ramp advance by Time.deltaTime.
            Time.timeScale = 1;

            StartCoroutine("transitionMusic");


        }


        /// <summary>
        /// Shows the prompt, marks data as ready for OnPressStart and shows the cursor. finalFade
        /// calls setTextPressAnyButton and then this, which calls it again with the same result.
        /// </summary>
        private void existDataCompleted(string msg)
        {
            Debug.Log("<color=white>----->EventStartMenu.completedExit result: </color>" + msg);
            buttonStart.transform.GetChild(0).gameObject.SetActive(true);
            setTextPressAnyButton();
            _existData = true;
            Cursor.visible = true;
        }

        /// <summary>
        /// Chooses the prompt text: fixed Italian strings on Xbox One and PS4 when the language is
        /// Italian, else the localized "start" string. Each branch writes the same text to the
        /// button's child TextMesh and to textButtonstart, and enables selection.
        /// </summary>
        private void setTextPressAnyButton()
        {
            if (Application.platform == RuntimePlatform.XboxOne && GameController.instance.currentLanguage == GameController.LanguageGame.ita)
            {
                buttonStart.GetComponentInChildren<TextMesh>().text = "Premi un pulsante";
                _canSelect = true;
                textButtonstart.text = "Premi un pulsante";
            }
            else if (Application.platform == RuntimePlatform.PS4 && GameController.instance.currentLanguage == GameController.LanguageGame.ita)
            {
                buttonStart.GetComponentInChildren<TextMesh>().text = "Premi un tasto";
                _canSelect = true;
                textButtonstart.text = "Premi un tasto";
            }
            else
            {
                buttonStart.GetComponentInChildren<TextMesh>().text = (string)GameController.locationExtraNode["Menu"]["start"];
                _canSelect = true;
                textButtonstart.text = (string)GameController.locationExtraNode["Menu"]["start"];
            }
        }


        /// <summary>
        /// Deactive buttom of unity
        /// </summary>
        private void deactiveButton()
        {
            // Both canvases start hidden; changeLogo turns canvasMenu on.
            canvasInit.SetActive(false);
            canvasMenu.SetActive(false);
        }

        /// <summary>
        /// Show that you can interact with the game
        /// </summary>
        private void finalFade()
        {
            if (_showTextButton)
            {
                buttonStart.transform.GetChild(0).gameObject.SetActive(true);
            }
            else
            {
                return;
            }
            setTextPressAnyButton();
            existDataCompleted("");
        }

        /// <summary>
        /// Sets the global volume to 0, starts the camera's music one second later, then raises the
        /// volume by 0.25 per second until it passes 0.9, about 3.6 s of ramp. AudioListener.volume
        /// is global, so every sound in the scene follows the ramp.
        /// </summary>
        private IEnumerator transitionMusic()
        {
            yield return new WaitForEndOfFrame();
            AudioListener.volume = 0;
            Camera.main.GetComponent<AudioSource>().PlayDelayed(1);
            while (AudioListener.volume < 0.9f)
            {
                AudioListener.volume += 0.25f * Time.deltaTime;
                yield return new WaitForEndOfFrame();
            }
        }

        #region Fade

        /// <summary>
        /// Do fade in or out in canvas
        /// </summary>
        public void startFade(bool isFadeIn, float fadeSpeed, float StartDelay, System.Action fadeCompleteHandler = null)
        {
            // Without imageFade this logs and neither fades nor calls the handler; otherwise the
            // coroutine fades imageFade after StartDelay seconds.
            if(imageFade == null)
            {
                Debug.LogError("no hay imagen negra");
                return;
            }
            _isInFade = true;
            StartCoroutine(fadeAlphaTransitionCanvas(isFadeIn, fadeSpeed, imageFade, StartDelay, fadeCompleteHandler));
        }

        private IEnumerator fadeAlphaTransitionCanvas(bool isFadeIn, float fadeSpeed, Image renderer, float startDelay, System.Action fadeCompletedHandler = null)
        {
            // isFadeIn runs alpha from 1 to 0, otherwise from 0 to 1.
            float initAlpha = isFadeIn ? 1 : 0;
            float endAlpha = isFadeIn ? 0 : 1;

            if (!imageFade.gameObject.activeInHierarchy)
            {
                imageFade.gameObject.SetActive(true);
            }

            Color tempColor = renderer.color;
            tempColor.a = initAlpha;
            renderer.color = tempColor;
            WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
            yield return new WaitForSeconds(startDelay);
            // Lerp by fadeSpeed*deltaTime each frame covers a fixed share of the remaining gap, so
            // the fade slows near the end; the loop stops within 0.01 and snaps to endAlpha.
            // Example: fadeSpeed 2 at 60 fps gives t≈0.033, so alpha from 1 reaches 0.01 after
            // about 136 frames, about 2.3 s. Lerp clamps t, so fadeSpeed*deltaTime of 1 or more
            // finishes in one frame.
            while (Mathf.Abs(renderer.color.a - endAlpha) > 0.01f)
            {

                var tempAlpha = Mathf.Lerp(renderer.color.a, endAlpha, fadeSpeed * Time.deltaTime);
                tempColor.a = tempAlpha;
                renderer.color = tempColor;
                yield return waitForEndOfFrame;
            }
            tempColor.a = endAlpha;
            renderer.color = tempColor;
            // The handler runs before _isInFade is cleared.
            if (fadeCompletedHandler != null)
            {
                fadeCompletedHandler();
            }
            _isInFade = false;
        }

        #endregion
        void Update()
        {
            if (!_canSelect)
            {
                return;
            }
            if (!_isMenu)
            {
                // Any key, mouse buttons included, counts as the start press here, unlike
                // EventStartMenu, which filters mouse buttons out.
                if (Input.anyKeyDown)
                {
                    OnPressStart("");
                }
            }
        }


        void OnPressStart(string message)
        {
            // Needs _existData first. With no current user it opens the login request instead;
            // with a user it goes ahead only when GameController reports isInitialized, then shows
            // presence, hides the prompt and starts changeLogo. _isMenu stays false during
            // changeLogo's 0.5 s wait, so a further press in that time runs this again.
            if (!_existData)
            {
                return;
            }
            if (GameController.instance.userEvent.currentUser != null)
            {
                Debug.Log("Button Pressed: " + message);

                Debug.Log("GameController.instance.isInitialized: " + GameController.instance.isInitialized);
                if (GameController.instance.isInitialized)
                {
                    GameController.instance.userEvent.showPresence(Presence.START);
                    buttonStart.transform.GetChild(0).gameObject.SetActive(false);
                    StartCoroutine(changeLogo());
                }
            }
            else
            {
                GameController.instance.showRequestLogIn();
            }
        }

        /// <summary>
        /// change logo of canvas menu
        /// </summary>
        IEnumerator changeLogo()
        {
            yield return new WaitForSeconds(0.5f);

            canvasMenu.SetActive(true);
            // preInitMenu builds the menu before _isMenu is set, so EventStartMenu.Update starts
            // polling only once the menu exists.
            canvasMenu.GetComponent<EventStartMenu>().preInitMenu();
            _isMenu = true;
            Cursor.visible = true;
        }


        /// <summary>
        /// change logo of canvas menu
        /// </summary>
        IEnumerator changeLogoSize()
        {
            // Shrinks the start button uniformly by 40 units per second (20 × 2) until its y scale
            // is at most 40; the Vector2 conversion sets the z scale to 0.
            float vel = 20;
            while (buttonStart.transform.localScale.y > 40)
            {
                float newScale = buttonStart.transform.localScale.y - (vel * 2 * Time.deltaTime);
                buttonStart.transform.localScale = new Vector2(newScale, newScale);
                yield return new WaitForEndOfFrame();
            }
        }

        public void activeLoading(bool value)
        {
            // Shows or hides the loading sprite; EventStartMenu and continueGame call it around
            // scene loads.
            if (_spriteLoad != null && _spriteLoad.gameObject != null)
            {
                _spriteLoad.gameObject.SetActive(value);
            }
        }

        public void continueGame(string message)
        {
            Debug.Log("continueGame");
            int tempScene = GlobalValues.getInt(ConstValues.CURRENT_SCENE);
            Debug.Log("Last Town: " + tempScene);
            // Any saved build index other than 9 also turns on USE_INFO_SAVED before loading.
            if (tempScene != 9)
            {
                GlobalValues.set(ConstValues.USE_INFO_SAVED, true);
            }
            // LoadScene with an int uses the build index; the loading sprite is switched on after
            // the load request.
            SceneManager.LoadScene(tempScene);
            activeLoading(true);
        }

        private void loadScene()
        {
            // Starts fading the loading sprite in and at once requests the first stage by name.
            StartCoroutine(fadeAlphaTransition(_spriteLoad));
            Application.LoadLevel("WordStage_1_Dream");
        }

        IEnumerator fadeAlphaTransition(SpriteRenderer sprite)
        {
            WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
            Color tempColor = sprite.color;
            // Moves alpha toward 1 by 5×deltaTime of the remaining gap per frame until it exceeds
            // 0.9; from 0 at 60 fps that takes about 27 frames. An alpha already above 0.9 skips
            // the loop.
            while (Mathf.Abs(sprite.color.a) <= 0.9f)
            {

                var tempAlpha = Mathf.Lerp(sprite.color.a, 1, 5 * Time.deltaTime);
                tempColor.a = tempAlpha;
                sprite.color = tempColor;
                yield return waitForEndOfFrame;
            }
        }


        IEnumerator fadeAlphaTransitionSprite(SpriteRenderer sprite)
        {
            WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
            Color tempColor = sprite.color;
            // Same as fadeAlphaTransition at rate 1, so from 0 at 60 fps it takes about 137
            // frames, about 2.3 s.
            while (Mathf.Abs(sprite.color.a) <= 0.9f)
            {

                var tempAlpha = Mathf.Lerp(sprite.color.a, 1, 1 * Time.deltaTime);
                tempColor.a = tempAlpha;
                sprite.color = tempColor;
                yield return waitForEndOfFrame;
            }
        }

        public void dontShowStartButton()
        {
            // Must run before finalFade to keep the prompt from appearing.
            _showTextButton = false;
        }

        public void showWaitImage(bool active)
        {
            if (waitImage != null)
            {
                waitImage.SetActive(active);
            }
        }

        /// <summary>
        /// Read by EventStartMenu.Update to decide whether the menu takes input.
        /// </summary>
        public bool isMenu
        {
            get
            {
                return _isMenu;
            }
        }

        /// <summary>
        /// Back from new game button in start menu
        /// </summary>
        public void backPressStart()
        {
            // Ignored unless the menu is open. Lets EventStartMenu reset its panels first, then
            // hides the canvas, clears _isMenu so Update again waits for a start press, and shows
            // the prompt. _canSelect and _existData stay true, so the next key press reopens the
            // menu.
            if (!canvasMenu.activeSelf)
            {
                return;
            }
            canvasMenu.GetComponent<EventStartMenu>().backPressStart();
            canvasMenu.SetActive(false);

            _isMenu = false;
            buttonStart.transform.GetChild(0).gameObject.SetActive(true);

        }
    }
}
