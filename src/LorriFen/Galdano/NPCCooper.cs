/*
 * Walks Cooper leftward from enable until x reaches 700, then idles and opens his conversation
 * once. showCut plays the hand-cut animation and reveals the book. Four seconds later it plays the
 * book's shining clip and fades, and the fade callback loads the next stage.
 */
using UnityEngine;

using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
    public class NPCCooper : MonoBehaviour
    {
        Animator _animator;
        public GameObject book;
        public Animator bookAnim;
        public Player player;

        // Use this for initialization
        void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
        }

        private void OnEnable()
        {
            // The walk restarts from time 0 on every enable.
            _animator.Play("Leofrick_walk", 0, 0);
        }

        // Update is called once per frame
        void Update()
        {
            if (transform.position.x > 700)
            {
                // At 200 units per second, starting from x 1100 reaches 700 in 2 seconds.
                transform.Translate(new Vector3(Time.deltaTime * -200, 0, 0));
            }
            else
            {
                _animator.Play("Idle", 0, 0);
                ConversationController _conversation_01 = GetComponent<ConversationController>();
                _conversation_01.canShowConversationEvent = true;
                _conversation_01.showConversation(string.Empty);
                // Disabling the component stops Update, so the conversation opens once per enable.
                // Re-enabling replays the walk from OnEnable.
                enabled = false;
            }
            
        }

        public void showCut()
        {
            player.setCanMove(false);
            _animator.Play("Copper_cutHand", 0, 0);
            book.SetActive(true);
            Invoke("fade", 4f);
        }

        void fade()
        {
            bookAnim.Play("BookOpen_OutputShining");
            Camera.main.GetComponent<Fade>().startFade(false, 3, 2, new System.Action(afterFade));
        }

        void afterFade()
        {
            SceneManager.LoadSceneAsync("WordStage_IntroSnake_Jelena");
        }
    }
}
