/*
 * Links a fireworks display to a WordFunction: it finds the scene object named Fireworks, prepares
 * its sound, hides it, and registers playAnimation as the callback that shows it for eight
 * seconds.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ActivateFireworks : MonoBehaviour
    {

        private WordFunction _Word;
        public GameObject _fireWork;
        private GameObject _hiddeParticles;
        // Use this for initialization
        void Start()
        {
            _fireWork = GameObject.Find("Fireworks");
            _fireWork.GetComponentInChildren<IndependentSound>().initSound();
            _fireWork.SetActive(false);
            _Word = GetComponent<WordFunction>();
            _Word.setFunctionPlayFirework(playAnimation);

        }

        void playAnimation()
        {
            // The 8-second hide timer is only scheduled when the display was hidden, so calls
            // while it is showing add no extra timers.
            if (!_fireWork.gameObject.activeSelf)
                Invoke("deactive", 8f);

            _fireWork.gameObject.SetActive(true);
        }

        void deactive()
        {
            _fireWork.SetActive(false);
        }
    }
}
