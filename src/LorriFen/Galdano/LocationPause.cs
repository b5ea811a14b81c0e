/*
 * Fills the pause menu's labels once at Start from the "Pause" object of
 * GameController.locationExtraNode, one key per Text field.
 */
using UnityEngine;
using UnityEngine.UI;
using SimpleJSON;

namespace LorriFen.Galdano
{
    public class LocationPause : MonoBehaviour
    {
        public Text textContinue;
        public Text testSettings;
        public Text textRestart;
        public Text textExit;
        public Text textWant;
        public Text textYes;
        public Text textNo;
        public Text textMusic;
        public Text textEffect;
        public Text textAxis;
        public Text textBack;

        private void Start()
        {
            // This runs only in Start, so a later change to locationExtraNode does not relabel a
            // menu that has already started. Each value goes through SimpleJSON's node-to-string
            // conversion.
            JSONNode node = GameController.locationExtraNode["Pause"];

            textContinue.text = node["continue"];
            testSettings.text = node["settings"];
            textRestart.text = node["restart"];
            textExit.text = node["exit"];
            textWant.text = node["want"];
            textYes.text = node["yes"];
            textNo.text = node["no"];
            textMusic.text = node["music"];
            textEffect.text = node["effect"];
            textAxis.text = node["axis"];
            textBack.text = node["back"];
        }
    }
}
