/*
 * Drives a book entry or exit transition by hooking the initialize and finalize events of the
 * WordsLevel on the same object. On initialize it freezes the player: kinematic body, movement
 * off, PlayerBase abilities off, and the player moved far off. It then blocks pausing, plays the
 * entering or leaving book animation chosen by isEnter, and asks the levels manager for the next
 * level six seconds later. On finalize it restores the body and abilities and cancels that pending
 * call. Each handler unsubscribes itself after running, so each acts at most once per subscription
 * made in Awake.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class EnterBookController : MonoBehaviour
    {
        private WordsLevel _wordsLevel;
        public Animator playerBook;
        public bool _isInit;
        public bool isEnter;

        void Awake()
        {
            _wordsLevel = GetComponent<WordsLevel>();
            _wordsLevel.initializeEvent += initialize;
            _wordsLevel.finalizeEvent += finalice;
        }

        void finaliceLeve()
        {
            _wordsLevel.levelsManager.activeNextLevel();
        }

        void initialize(WordsLevel level)
        {
            _isInit = true;
            _wordsLevel.levelsManager.player.rigibody.isKinematic = true;
            _wordsLevel.levelsManager.player.setCanMove(false);
            // Parks the player at x = -2000 so it is away from the level while the book animation
            // plays.
            _wordsLevel.levelsManager.player.transform.position = new Vector3(-2000, 0, 0);
            // The ability switches and cancelDash run only when the player also carries a
            // PlayerBase.
            if(_wordsLevel.levelsManager.player.GetComponent<PlayerBase>())
            {
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeMovement(false);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeAttack(false);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeDash(false);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeJump(false);
                _wordsLevel.levelsManager.player.cancelDash();
            }
            GlobalValues.set(ConstValues.CAN_PAUSE, false);
            if (isEnter)
            {
                playerBook.Play("Haimrik_enteringBook");
            }
            else
            {
                playerBook.Play("Haimrik_bookOut");
                // In the exit case the player object is also deactivated after the book-out
                // animation starts.
                _wordsLevel.levelsManager.player.gameObject.SetActive(false);
            }
            _wordsLevel.initializeEvent -= initialize; 
            // Six seconds gives the book animation time to play before the next level is
            // activated.
            Invoke("finaliceLeve", 6);
        }

        void finalice(WordsLevel level)
        {
            
            _wordsLevel.levelsManager.player.rigibody.isKinematic = false;
            _wordsLevel.levelsManager.player.setCanMove(true);
            if (_wordsLevel.levelsManager.player.GetComponent<PlayerBase>())
            {
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeMovement(true);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeAttack(true);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeDash(true);
                _wordsLevel.levelsManager.player.GetComponent<PlayerBase>().activeJump(true);
            }
            _wordsLevel.finalizeEvent -= finalice; 
            // Stops the scheduled finaliceLeve if the level finalizes before the six seconds pass.
            CancelInvoke();
        }

        void Update()
        {
            // Runs every frame while _isInit is set, so any other code that turns CAN_PAUSE back
            // on is overridden on the next frame.
            if(_isInit)
            {
                GlobalValues.set(ConstValues.CAN_PAUSE, false);
            }
        }
    }
}
