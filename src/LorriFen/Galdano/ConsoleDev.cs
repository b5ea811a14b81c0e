/*
 * Shows a frame-rate readout and a one-line command console on a canvas instantiated in Awake.
 * Each frame, Update refreshes the FPS text and routes key input: Return toggles typing mode
 * through changeWriteMode, and submitting passes the typed text to validateWithOption. That
 * dispatcher unlocks the console, toggles the B shortcut or the FPS readout, or parses a scene
 * command, which selectScene maps to a scene name and loads after a camera fade. State is shared
 * through static GameController flags.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase: ConsoleDev
    /// Descripcion: Permite ver en la UI el FPS actual del juego y escribir comandos de consola.
    /// </summary>
    public class ConsoleDev : MonoBehaviour
    {
        public Canvas canvasToSet;
        public EventSystem eventToSet;

        float m_refreshTime = 0.5f;
        Canvas _principalCanvas;
        GameObject _frameObject;
        GameObject _comandObject;
        Text _frameText;
        Text _comandText;
        bool _canActiveConsole = false;
        bool _tempCanB;
        int m_frameCounter = 0;
        float m_timeCounter = 0.0f;
        float m_lastFramerate = 0.0f;
        bool _isWriteCode = false;
        string _SceneToChange = string.Empty;

        Fade _fade;

        GameController _gameController;
        Player _player;

        private void Awake()
        {
            Instantiate(eventToSet);
            _principalCanvas = Instantiate(canvasToSet);
            // The canvas prefab must keep this child order: child 0 is the FPS panel and child 1
            // the command panel, each with its Text as its own first child.
            _frameObject = _principalCanvas.transform.GetChild(0).gameObject;
            _comandObject = _principalCanvas.transform.GetChild(1).gameObject;
            _frameText = _frameObject.transform.GetChild(0).GetComponent<Text>();
            _comandText = _comandObject.transform.GetChild(0).GetComponent<Text>();

            if (!GameController.CanShowFPS)
            {
                _frameObject.SetActive(false);
            }

            _comandObject.SetActive(false);

            // If the main camera has no Fade component, this stays null and selectScene never
            // loads a scene.
            _fade = Camera.main.GetComponent<Fade>();
        }

        /// <summary>
        /// Return opens the command line and submits it; while it is open, Backspace removes a
        /// character and any other typed character is appended.
        /// </summary>
        void Update()
        {
            _frameText.text = getFPS().ToString();

            // Return is checked before the typing branch, so the frame that opens or submits the
            // console never appends a character.
            if (Input.GetKeyDown(KeyCode.Return))
                changeWriteMode();
            else if (_isWriteCode)
            {
                if (Input.GetKeyDown(KeyCode.Backspace))
                    deleteLastWord();
                else
                    _comandText.text += GetKeyboar();
            }
        }

        void setActiveConsole(bool state)
        {
            _principalCanvas.gameObject.SetActive(state);
        }

        float getFPS()
        {
            // Frames and elapsed time accumulate for 0.5 seconds before the rate is recomputed;
            // for example, 30 frames over 0.5 s gives 60. Between updates the last computed value
            // is returned.
            if (m_timeCounter < m_refreshTime)
            {
                m_timeCounter += Time.deltaTime;
                m_frameCounter++;
            }
            else
            {
                m_lastFramerate = (float)m_frameCounter / m_timeCounter;
                m_frameCounter = 0;
                m_timeCounter = 0.0f;
            }

            return m_lastFramerate;
        }

        string GetKeyboar()
        {
            // Only the first character typed this frame is returned; any others in
            // Input.inputString for the same frame are dropped.
            foreach (char c in Input.inputString)
            {
                return c.ToString();
            }
            return string.Empty;
        }

        void deleteLastWord()
        {
            string tempString = _comandText.text;

            // Six is the length of the "Code: " prefix, so Backspace never erases the prefix that
            // validateWithOption expects.
            if (tempString.Length <= 6)
                return;

            tempString = tempString.Substring(0, tempString.Length - 1);
            _comandText.text = tempString;
        }

        void changeWriteMode()
        {
            if (!_isWriteCode)
            {
                // B is disabled while typing, and its earlier value is saved so it can be restored
                // on submit.
                _tempCanB = GameController.CanUseB;
                GameController.CanUseB = false;
                _comandObject.SetActive(true);
                _comandText.text = "Code: ";
            }
            else
            {
                // The saved B state is restored before the command runs, so an "enable B" or
                // "desable B" command keeps its effect instead of being overwritten.
                GameController.CanUseB = _tempCanB;
                _comandObject.SetActive(false);
                validateWithOption(_comandText.text);
                _comandText.text = string.Empty;
            }

            _isWriteCode = !_isWriteCode;
        }

        void validateWithOption(string msg)
        {
            // The unlock check comes first and sets the flag at once, so the guard below passes
            // within the same call.
            if (msg == "Code: CONSOLE_UNLOCK_CODE" && !GameController.canUseConsole)
            {
                GameController.canUseConsole = true;
                Debug.Log("Puede usar la Consola!");
            }

            if (!GameController.canUseConsole)
                return;

            switch (msg)
            {
                case "Code: enable B":
                    changeShortCutB(true);
                    return;
                case "Code: desable B":
                    changeShortCutB(false);
                    return;
                case "Code: enable fps":
                    changeFpsVisible(true);
                    return;
                case "Code: desable fps":
                    changeFpsVisible(false);
                    return;
                // Messages that match no fixed command are logged and then still checked below for
                // a scene command.
                default:
                    Debug.Log("Entro pero con mensaje erroneo '" + msg + "'");
                    break;
            }

            string tempStr = msg;
            string finalSTR = msg;

            // "Code: scene" is 11 characters; removing 12 also drops the following space. For
            // example, "Code: scene town1_0" leaves "town1_0".
            if (tempStr.Length >= 11)
            {
                tempStr = tempStr.Substring(0, 11);
                Debug.Log("<color=yellow> el temp sera </color>" + tempStr);
                if (tempStr == "Code: scene" && finalSTR.Length >= 12)
                {
                    finalSTR = finalSTR.Remove(0, 12);
                    selectScene(finalSTR);
                }

            }

        }

        void changeShortCutB(bool newState)
        {
            GameController.CanUseB = newState;
        }

        void changeFpsVisible(bool newState)
        {
            _frameObject.SetActive(newState);
            GameController.CanShowFPS = newState;
        }

        void selectScene(string level)
        {
            switch (level)
            {
                case "town1_0":
                    _SceneToChange = "Town_Act1_0";
                    break;
                case "town1_1":
                    _SceneToChange = "Town_Act1_1";
                    break;
                case "town1_2":
                    _SceneToChange = "Town_Act1_2";
                    break;
                case "town1_3":
                    _SceneToChange = "Town_Act1_3";
                    break;
                case "town1_4":
                    _SceneToChange = "Town_Act1_4";
                    break;
                case "town2_0":
                    _SceneToChange = "Town_Act2_0";
                    break;
                case "town2_1":
                    _SceneToChange = "Town_Act2_1";
                    break;
                case "town2_2":
                    _SceneToChange = "Town_Act2_2";
                    break;
                case "town2_3":
                    _SceneToChange = "Town_Act2_3";
                    break;
                case "town2_4":
                    _SceneToChange = "Town_Act2_4";
                    break;
                case "stage_dream":
                    _SceneToChange = "WordStage_1_Dream";
                    break;
                case "stage_murdock":
                    _SceneToChange = "WordStage_2_Murdock_First_Fight";
                    break;
                case "stage_zombie":
                    _SceneToChange = "WordStage_3_Murdock_Zombie";
                    break;
                case "stage_algernon":
                    _SceneToChange = "WordStage_4_Algernon_Dragon";
                    break;
                case "stage_cutmasamba":
                    _SceneToChange = "WordStage_8_CutSceneMasamba";
                    break;
                case "stage_algernon2":
                    _SceneToChange = "WordStage_Algernon_Second_Fight";
                    break;
                case "stage_golem":
                    _SceneToChange = "WordStage_Golem";
                    break;
                default:
                    break;
            }

            // The player is frozen before the fade starts, and the scene loads only when the fade
            // calls afterFadeScene.
            if (_SceneToChange != string.Empty && _fade != null) {
                _gameController = GameController.instance;
                _player = _gameController.playerComponent;
                _player.setCanMove(false);
                _fade.startFade(false, 2.0f, 0.1f, afterFadeScene);
            }
        }

        void afterFadeScene()
        {
            Application.LoadLevel(_SceneToChange);
        }
    }
}
