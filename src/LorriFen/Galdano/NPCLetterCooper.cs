/*
 * Throws a letter that hits the player and leaves them reading. throwLetter makes the body dynamic
 * and applies an impulse up and to the left. Contact with the player slows the letter and plays
 * the push animation, whose callback starts the reading animation. After that, timed Invokes hide
 * the letter sprite, fade and load the cutscene scene. Touching the floor freezes the letter in
 * place.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
namespace LorriFen.Galdano
{
    public class NPCLetterCooper : MonoBehaviour
    {
        private Player _player;
        private Rigidbody2D _rigi;
        private Vector2 _forceLetter = new Vector2(-1200, 300);
        // Use this for initialization
        void Start()
        {
            _rigi = GetComponent<Rigidbody2D>();
            _player = FindObjectOfType<Player>();
        }

        public void throwLetter()
        {
            _player.setCanMove(false);
            // Forces only act on dynamic bodies, so the body type is switched before AddForce.
            _rigi.bodyType = RigidbodyType2D.Dynamic;
            _rigi.AddForce(_forceLetter, ForceMode2D.Impulse);
        }

        private void OnTriggerEnter2D(Collider2D col)
        {
            if (col.tag == "Player")
            {
                // Assigning velocity directly replaces both components, which also cancels any
                // vertical motion.
                _rigi.velocity = new Vector2(-50, 0);

                _player.animationManager.play("Haimrik__pushed", afterPush);

            }
            if (col.tag == "Floor")
            {
                // Switching to Kinematic with zero velocity leaves the letter resting where it
                // landed.
                _rigi.bodyType = RigidbodyType2D.Kinematic;
                _rigi.velocity = Vector2.zero;
            }

        }

        private void afterPush(string msg)
        {
            _player.animationManager.play("Haimrik_readingPaper");
            Invoke("deactiveObject", 0.5f);
        }

        private void deactiveObject()
        {
            // Only the first SpriteRenderer found on this object or its children is hidden.
            GetComponentInChildren<SpriteRenderer>().enabled = false;
            Invoke("afterReading", 2);
        }

        private void afterReading()
        {
            Camera.main.GetComponent<Fade>().startFade(false, 3, 0.1f, new System.Action(afterFade));
        }

        void afterFade()
        {
            SceneManager.LoadSceneAsync("Wordstage_CutSceneCooper");
        }
    }

}
