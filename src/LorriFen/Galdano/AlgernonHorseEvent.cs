/*
 * Runs a scripted horse scene that starts when the player holds button 4 inside this trigger, once
 * initialize has been called. A press starts a half-second square process, and when it completes
 * initEvent hands control to the startRun coroutine. That coroutine chains startRunHorse and
 * waitToThePlayer, then movePlayer and finally moveAlgernon, which ends on secondConversation.
 * Each step waits on the player's canMove flag going back to true before it locks movement again.
 * The fields _finalPos, _distance and _move are shared scratch values that each movement loop
 * resets before using.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class AlgernonHorseEvent : MonoBehaviour
    {

        public ConversationController soldierConversation;

        public ConversationController firstConversation;

        public ConversationController secondConversation;

        public Transform algernon;

        public Transform itemBottle;

        public Player player;

        public GameObject tutorialBox;

        public Transform parentAnimation;

        private Animator _algernonAnim;

        /// <summary>
        /// Cleared by initEvent, so once the scene has started the trigger callbacks stop toggling
        /// the tutorial prompt.
        /// </summary>
        private bool _canPress = true;

        private Transform _hand;

        private Transform _tempParent;

        private Rigidbody2D _item;

        private Control _control;

        /// <summary>
        /// True only while the player is inside the trigger; Update reads button input only in that
        /// state.
        /// </summary>
        private bool _isInCol;

        private ProcessButtons _processButton;

        public Transform horseParent;

        public MusicEventController musicEvent;

        private WordEntitySounds _horseSound;

        /// <summary>
        /// _finalPos, _distance and _move are reused in turn by startRun, movePlayer and
        /// moveAlgernon, and startRunHorse also reads _distance, so every loop sets them again
        /// before it starts.
        /// </summary>
        private float _finalPos;
        private float _distance;
        private float _move;
        /// <summary>
        /// Set by waitToThePlayer once the soldier conversation has released the player; startRun
        /// waits for it before the celebration.
        /// </summary>
        private bool _isOverEvent;
        public ConversationController conversationBeforeHorse;
        /// <summary>
        /// Makes the player switch to idle only once, the first time the soldiers come within 800
        /// units of their goal.
        /// </summary>
        private bool _changeAnim = true;
        /// <summary>
        /// Has three fixed slots, so parentAnimation needs exactly three children with Animators: a
        /// fourth child would overflow the index, and startRun scales and plays every slot.
        /// </summary>
        private Animator[] _soilderAnim = new Animator[3];

        /// <summary>
        /// Stays false until initialize is called, and until then Update ignores the button.
        /// </summary>
        private bool _init;

        void Start()
        {
            _control = new Control();
            _algernonAnim = algernon.GetComponentInChildren<Animator>();
            player = FindObjectOfType<Player>();
            _hand = player.hand.transform;
            _tempParent = itemBottle.parent;
            // Parents the bottle to the player's hand at the hand's origin, at 0.7 scale, before
            // the scene uses it.
            itemBottle.parent = _hand;
            itemBottle.localPosition = Vector3.zero;
            itemBottle.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            _processButton = player.processButtons;

            int c = 0;
            // Fills _soilderAnim in the order the children appear under parentAnimation.
            foreach (Transform child in parentAnimation)
            {
                _soilderAnim[c] = child.GetComponent<Animator>();
                c++;
            }

            _horseSound = horseParent.GetComponent<WordEntitySounds>();
        }

        public void initialize()
        {
            _init = true;
        }

        void OnEnable()
        {
            _isInCol = false;
        }

        void OnTriggerEnter2D(Collider2D other)
        {
            // Trigger callbacks only show or hide the player's tutorial prompt and set the flag
            // that Update checks.
            if (_canPress && other.tag == "Player")
            {
                Debug.Log("------OnTriggerEnter2D------");
                _isInCol = true;
                player.tutorialDetector.tutorial.SetActive(true);
            }
        }

        void OnTriggerExit2D(Collider2D other)
        {
            if (_canPress && other.tag == "Player")
            {
                _isInCol = false;
                player.tutorialDetector.tutorial.SetActive(false);
            }
        }

        /// <summary>
        /// Runs when button 4 is released: it cancels the running button animation and gives
        /// movement back.
        /// </summary>
        void releaseButtonToAction(string msg)
        {
            _processButton.cancelAnimations();
            player.setCanMove(true);
        }
        /// <summary>
        /// Runs while button 4 is held: it locks the player and starts a 0.5 second process whose
        /// callback is initEvent.
        /// </summary>
        void startCount(string msg)
        {
            player.setCanMove(false);
            _processButton.playSquareProcess(0.5f, initEvent);
        }

        /// <summary>
        /// Turns off the trigger interaction and hides both prompts before the scene coroutine
        /// starts.
        /// </summary>
        void initEvent()
        {
            _canPress = false;
            _isInCol = false;
            tutorialBox.SetActive(false);
            player.tutorialDetector.tutorial.SetActive(false);
            StartCoroutine(startRun());
        }

        /// <summary>
        /// Started by startRunHorse once the horse begins to run; it waits for the soldier
        /// conversation to give movement back, locks it again and raises _isOverEvent.
        /// </summary>
        IEnumerator waitToThePlayer()
        {
            yield return new WaitForEndOfFrame();
            soldierConversation.canShowConversationEvent = true;
            soldierConversation.showConversation(string.Empty);

            while (!player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            player.setCanMove(false);
            _isOverEvent = true;
        }
        IEnumerator startRunHorse()
        {
            yield return new WaitForEndOfFrame();

            // finalPosH and distanceH are local values; the loop's exit test reads the shared
            // _distance field, which startRun and later coroutines write.
            float finalPosH = (horseParent.localPosition.x + 1000f);
            float distanceH = _finalPos - horseParent.localPosition.x;
            float moveH = horseParent.localPosition.x;

            // Puts the bottle back in the hand at a fixed offset. Its first child is moved under
            // this object and hidden at a fixed local position.
            _tempParent = itemBottle.parent;
            itemBottle.parent = _hand;
            itemBottle.localPosition = new Vector3(0.2899f, -0.03f, 0f);
            itemBottle.localScale = new Vector3(0.7f, 0.7f, 0.7f);
            itemBottle.gameObject.SetActive(true);

            Transform tempbone = itemBottle.GetChild(0);
            tempbone.gameObject.SetActive(false);
            tempbone.parent = this.transform;
            tempbone.localPosition = new Vector3(2.27f, 2.11f, 0f);
            tempbone.rotation = Quaternion.identity;

            // The waits of 0.5, 1.3 and 1 seconds pace the giving animation, the horse taking the
            // bottle and the horse's hurt sound before it runs.
            player.animationManager.play("Haimrik__giving");
            yield return new WaitForSeconds(0.5f);
            horseParent.GetComponent<Animator>().Play("CarHorse_bottle");
            yield return new WaitForSeconds(1.3f);
            itemBottle.gameObject.SetActive(false);
            _horseSound.play(WordEntityState.HURT);
            player.animationManager.play("Haimrik__giving_final");
            yield return new WaitForSeconds(1f);
            horseParent.GetComponent<Animator>().Play("CarHorse_runing");
            StartCoroutine(waitToThePlayer());
            player.animationManager.play("Haimrik_HorseReaction");
            // Moves the horse right at 800 units per second of local x, once per frame.
            while (_distance > -510f)
            {
                yield return new WaitForEndOfFrame();
                moveH = horseParent.localPosition.x + (800 * Time.deltaTime);
                horseParent.localPosition = new Vector3(moveH, horseParent.localPosition.y);
                distanceH = finalPosH - horseParent.localPosition.x;
            }
        }

        IEnumerator startRun()
        {
            // Turns the player to face left before the opening conversation.
            if (!player.isLeft)
            {
                player.setFlip();
            }

            conversationBeforeHorse.canShowConversationEvent = true;
            conversationBeforeHorse.showConversation(string.Empty);

            // Waits for the conversation to give movement back, then locks it again so the
            // scripted sequence keeps control.
            while (!player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            player.setCanMove(false);

            StartCoroutine(startRunHorse());
            //Lo que se coloca en 2.7f es esperar a que el horse se posicione en le lugar
            yield return new WaitForSeconds(2.7f);
            // Example: with parentAnimation at local x 0, the soldiers aim for 2200, and at 400
            // units per second they take about 5.5 seconds.
            _finalPos = parentAnimation.localPosition.x + 2200f;
            _distance = Mathf.Abs(parentAnimation.localPosition.x + 2100);

            //read scale
            Vector3 scale = _soilderAnim[0].transform.localScale;
            for (int i = 0; i < _soilderAnim.Length; i++)
            {
                _soilderAnim[i].transform.localScale = new Vector3(Mathf.Abs(scale.x), scale.y, scale.z);
                _soilderAnim[i].Play("SoldierReal_runscared");
            }
            musicEvent.changeMusic("HuidaCaballo");
            // Stops once the soldiers are within 3 units of _finalPos.
            while (_distance > 3f)
            {
                yield return new WaitForEndOfFrame();
                _move = parentAnimation.localPosition.x + (400 * Time.deltaTime);
                parentAnimation.localPosition = new Vector3(_move, parentAnimation.localPosition.y);
                _distance = Mathf.Abs(_finalPos - parentAnimation.localPosition.x);

                // When the soldiers are under 800 units from the goal, the player goes idle and is
                // set to a scale of 100 with a positive x, once.
                if (_changeAnim && _distance < 800f)
                {
                    player.animationManager.play("Idle");
                    player.transform.localScale = new Vector3(100f, 100f, 100f);
                    _changeAnim = false;
                }
            }
            StopCoroutine(startRunHorse());

            // Holds the celebration until the soldier conversation started by waitToThePlayer has
            // finished.
            while (!_isOverEvent)
            {
                yield return new WaitForEndOfFrame();
            }
            player.animationManager.play("Celebration");
            yield return new WaitForSeconds(2.5f);
            StartCoroutine(movePlayer());
        }

        /// <summary>
        /// Walks the player 300 units to the left at 200 units per second, about 1.5 seconds, with
        /// a kinematic body so physics does not push back, and hides the horse.
        /// </summary>
        IEnumerator movePlayer()
        {
            yield return new WaitForEndOfFrame();
            _finalPos = player.transform.position.x - 300f;
            _distance = Mathf.Abs(player.transform.position.x - 300f);
            player.rigibody.isKinematic = true;
            player.transform.localScale = new Vector3(-100f, 100f, 100f);
            horseParent.gameObject.SetActive(false);
            player.animationManager.play("Walk");
            while (_distance > 5f)
            {
                yield return new WaitForEndOfFrame();
                _move = player.transform.position.x - (200 * Time.deltaTime);
                // The z position is forced to 900 on every frame.
                player.transform.position = new Vector3(_move, player.transform.position.y, 900f);
                _distance = Mathf.Abs(_finalPos - player.transform.position.x);
            }
            player.animationManager.play("Idle");

            firstConversation.canShowConversationEvent = true;
            firstConversation.showConversation(string.Empty);

            while (!player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            player.setCanMove(false);
            // Algernon's walk starts only after firstConversation has released and the player is
            // locked again.
            StartCoroutine(moveAlgernon());
        }

        /// <summary>
        /// Mirrors Algernon, shows him and walks him left at 100 units per second until he is
        /// within 8 units of a point 400 units right of the player. Then secondConversation opens.
        /// </summary>
        IEnumerator moveAlgernon()
        {
            yield return new WaitForEndOfFrame();
            _finalPos = player.transform.position.x + 400f;
            // Only the first loop test uses this starting value; inside the loop the distance is
            // measured to _finalPos.
            _distance = Mathf.Abs(player.transform.position.x - algernon.position.x);
            algernon.localScale = new Vector3(-algernon.localScale.x, algernon.localScale.y, algernon.localScale.z);
            algernon.gameObject.SetActive(true);
            _algernonAnim.Play("Algernon_plasteringWalk");
            player.transform.localScale = new Vector3(100f, 100f, 100f);
            while (_distance > 8f)
            {
                yield return new WaitForEndOfFrame();
                // Example: starting 1000 units right of the player, Algernon covers 600 units in
                // about 6 seconds.
                _move = algernon.position.x - (100 * Time.deltaTime);
                algernon.position = new Vector3(_move, algernon.position.y, 900f);
                _distance = Mathf.Abs(_finalPos - algernon.position.x);
            }

            _algernonAnim.Play("Algernon_plasteringIdle");

            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);
        }
        void Update()
        {
            // Button 4 is polled only while the player is in the trigger and initialize has been
            // called; a hold calls startCount and a release calls releaseButtonToAction.
            if (_isInCol && _init)
            {
                _control.detectButton(4, startCount);
                _control.detectButtonUp(4, releaseButtonToAction);
            }
        }
    }
}
