/*
 * Scripts a short cutscene in which one character walks up to another, strikes it and sends it
 * flying with physics impulses, in two variants chosen by pushAlgernon. startAnim stores the two
 * event objects and starts either moveAlgernon or moveAlgernonConversations. Both coroutines show
 * conversations and treat Player.canMove turning true again as the sign that a conversation has
 * ended, then lock the player for the action. The non-push path ends through a timed afterFall
 * call that resets the camera. The push path fades blackWall to opaque and calls afterFade, which
 * also starts the final coroutine on the stored CarrigeTownTilton.
 */
using UnityEngine;
using System.Collections;


using System.Collections.Generic;


namespace LorriFen.Galdano
{
    public class PushJester : MonoBehaviour
    {
        public GameObject parentJester;
        public GameObject parentAlgernon;
        public GameObject parentHaimrikFalse;
        public ConversationController conversation;
        public ConversationController secondConversation;
        public ConversationController finalConversation;
        public ChangeCameraTown changeCamera;
        /// <summary>
        /// Selects the variant for the whole cutscene. Start only fetches the Haimrik animator and
        /// the crutch body when this is true, so it must be set before Start and keep that value;
        /// otherwise throwCrutch and the Haimrik animation calls have no component to use.
        /// </summary>
        public bool pushAlgernon;
        public GameObject crutch;
        public SpriteRenderer blackWall;

        private Animator _jesterAnim;
        private Animator _algernonAnim;
        private Animator _haimrikAnim;
        private Rigidbody2D _jesterRigi;
        private EventJester _jesterEvent;
        private CarrigeTownTilton _AlgernonEvent;
        private Player _player;
        /// <summary>
        /// Screen position of the conversation UI, saved before the UI is moved to y 6000 and
        /// written back afterwards.
        /// </summary>
        private Vector3 _posConversationInit;
        private Rigidbody2D _rigiCrutch;
        /// <summary>
        /// Walk speed factor: the walker advances velAlgernon * 2.7 units per second.
        /// </summary>
        public float velAlgernon;
        private float _disAlgernon;
        private float _initPosXAlgernon;
        /// <summary>
        /// True while moveJester is walking; moveAlgernonConversations polls it before starting the
        /// second conversation.
        /// </summary>
        private bool _isMoving;


        // Use this for initialization
        void Start()
        {
            _jesterAnim = parentJester.GetComponentInChildren<Animator>();
            _algernonAnim = parentAlgernon.GetComponentInChildren<Animator>();
            _jesterRigi = parentJester.GetComponent<Rigidbody2D>();
            _player = FindObjectOfType<Player>();

            // Haimrik and crutch components exist only in the push variant. The crutch starts
            // hidden until throwCrutch shows it.
            if (pushAlgernon)
            {
                _haimrikAnim = parentHaimrikFalse.GetComponent<Animator>();
                _haimrikAnim.Play("Idle");
                _rigiCrutch = crutch.GetComponent<Rigidbody2D>();
                crutch.SetActive(false);
            }
        }

        /// <summary>
        /// Entry point called from outside with the events to notify at the end. It must run after
        /// Start, since both coroutines use the animators and the player found there.
        /// </summary>
        public void startAnim(EventJester jesterEvent, CarrigeTownTilton algernonEvent)
        {
            _jesterEvent = jesterEvent;
            _AlgernonEvent = algernonEvent;

            // The push variant resets Haimrik to idle and runs the conversation-while-walking
            // sequence; the other variant runs moveAlgernon.
            if (pushAlgernon)
            {
                _haimrikAnim.Play("Idle");
                StartCoroutine(moveAlgernonConversations());
                return;
            }

            StartCoroutine(moveAlgernon());
        }

        /// <summary>
        /// Non-push sequence: idle poses, a first conversation after one second, a 200-unit walk,
        /// the kick, a two-stage knockback of the jester body, then the variant-specific ending.
        /// Each wait on _player.canMove checks once per frame until a conversation releases the
        /// player.
        /// </summary>
        private IEnumerator moveAlgernon()
        {
            if (!pushAlgernon)
            {
                _jesterAnim.Play("JesterKneesIdle");
                _algernonAnim.Play("Algernon_plasteringIdle");
                _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.IDLE);
                Debug.Log("GameController.skipStartTown: " + GameController.skipStartTown);
            }
            else
            {
                _jesterAnim.Play("Algernon_tiltonidle");
                _algernonAnim.Play("JesterIdle");
            }

            // Parks the conversation UI at y 6000 and keeps its old position. The non-push path
            // puts the UI back once this first conversation ends.
            _posConversationInit = conversation.conversationUI.transform.position;
            conversation.conversationUI.transform.position = new Vector3(0, 6000, -50);

            yield return new WaitForSeconds(1);

            conversation.canShowConversationEvent = true;
            conversation.showConversation(string.Empty);

            // The end of the conversation is detected by the player being allowed to move again.
            // The player is then locked at once so it cannot walk during the action.
            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);

            // The walk target is measured from where the walker stands now, so it always walks a
            // fixed 200 units whatever its start x.
            _initPosXAlgernon = parentAlgernon.transform.position.x;

            if (!pushAlgernon)
            {
                conversation.conversationUI.transform.position = _posConversationInit;
            }

            if (!pushAlgernon)
            {
                _algernonAnim.Play("Algernon_plasteringWalk");
            }
            else
            {
                _algernonAnim.Play("JesterWalk");
            }
            float finalDistance;
            if (!pushAlgernon)
            {
                finalDistance = 200;
            }
            else
            {
                finalDistance = 250;
            }
            while (parentAlgernon.transform.position.x < _initPosXAlgernon + 200)
            {
                // Moves right by velAlgernon * 2.7 units per second, scaled by frame time. With
                // velAlgernon at 100 that is 270 units per second, so the 200-unit walk takes
                // about 0.74 s. The last step can overshoot the target by up to one frame's
                // distance.
                _disAlgernon = parentAlgernon.transform.position.x + (velAlgernon * 2.7f) * Time.deltaTime;
                parentAlgernon.transform.position = new Vector2(_disAlgernon, parentAlgernon.transform.position.y);
                yield return new WaitForEndOfFrame();
            }


            if (!pushAlgernon)
            {
                _algernonAnim.Play("Algernon_plasteringKicking");
            }
            else
            {
                _algernonAnim.Play("JesterAttack");
                _haimrikAnim.Play("Haimrik_HorseReaction");
            }

            yield return new WaitForSeconds(0.5f);

            // Knockback comes in two stages. First an impulse of 80, then 0.3 s as kinematic so
            // gravity and forces stop acting on the body, then back to dynamic with an impulse of
            // 100 and gravityScale 100 for a fast, heavy fall.
            _jesterRigi.AddForce(new Vector2(80, 0), ForceMode2D.Impulse);

            if (!pushAlgernon)
            {
                _jesterAnim.Play("JesterKneesFalling");
            }
            else
            {
                _jesterAnim.Play("Algernon_tiltondying");
                throwCrutch();
            }

            yield return new WaitForSeconds(0.3f);

            _jesterRigi.isKinematic = true;

            yield return new WaitForSeconds(0.3f);

            _jesterRigi.isKinematic = false;
            _jesterRigi.AddForce(new Vector2(100, 0), ForceMode2D.Impulse);
            _jesterRigi.gravityScale = 100;

            if (!pushAlgernon)
            {
                yield return new WaitForSeconds(1f);
                _algernonAnim.GetComponent<WordEntitySounds>().play(WordEntityState.USE_START);
                iTween.ShakePosition(changeCamera.gameObject, new Vector3(2.5f, 2.5f, 2.5f), 1f);
                // Invoke finds the method by its name, so renaming afterFall breaks this call
                // without a compile error. afterFall runs 1.25 s later, after the 1 s camera shake
                // has finished.
                Invoke("afterFall", 1.25f);
                _jesterEvent.startCorrutineCamera();
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
                _haimrikAnim.Play("Idle");

                // Clears the body's velocity before deactivating the jester object, so none of the
                // fall motion is left on it.
                _jesterAnim.GetComponentInParent<Rigidbody2D>().velocity = Vector2.zero;
                _jesterAnim.transform.parent.gameObject.SetActive(false);


                // A negative x scale mirrors the walker so it faces the other way. This assumes
                // its normal scale is 100 on each axis.
                _algernonAnim.transform.localScale = new Vector3(-100, 100, 100);
                secondConversation.canShowConversationEvent = true;
                secondConversation.showConversation(string.Empty);

                while (!_player.canMove)
                {
                    yield return new WaitForEndOfFrame();
                }

                conversation.conversationUI.transform.position = _posConversationInit;
                float initAlpha = 0;
                float endAlpha = 1;
                Color tempColor = blackWall.color;
                tempColor.a = initAlpha;
                blackWall.color = tempColor;

                // Lerp with t = 2.5 * deltaTime closes that fraction of the remaining gap each
                // frame, which gives an exponential ease. At 60 fps that is about 4.2% per frame,
                // reaching within 0.01 of full opacity after roughly 1.8 s. If 2.5 * deltaTime
                // reaches 1, Lerp clamps and the fade completes in one frame.
                while (Mathf.Abs(blackWall.color.a - endAlpha) > 0.01f)
                {
                    float tempAlpha = Mathf.Lerp(blackWall.color.a, endAlpha, 2.5f * Time.deltaTime);
                    tempColor.a = tempAlpha;
                    blackWall.color = tempColor;
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(0.15f);

                afterFade();
            }
        }

        /// <summary>
        /// Push sequence with conversations. The first conversation starts at once while moveJester
        /// walks the striker 500 units at the same time. Once the player is released and the walk
        /// has finished, the second conversation runs. Then come the attack and knockback (impulse
        /// 60, then 100), and finally the third conversation and the fade.
        /// </summary>
        private IEnumerator moveAlgernonConversations()
        {
            if (!pushAlgernon)
            {
                _jesterAnim.Play("JesterKneesIdle");
                _algernonAnim.Play("Algernon_plasteringIdle");
                Debug.Log("GameController.skipStartTown: " + GameController.skipStartTown);
            }
            else
            {
                _jesterAnim.Play("Algernon_tiltonidle");
                _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.IDLE);
                _algernonAnim.Play("JesterIdle");
            }

            _posConversationInit = conversation.conversationUI.transform.position;
            conversation.conversationUI.transform.position = new Vector3(0, 6000, -50);

            conversation.canShowConversationEvent = true;
            conversation.showConversation(string.Empty);
            // StartCoroutine runs moveJester up to its first yield right away, so _isMoving is
            // already true before the loop below checks it.
            StartCoroutine(moveJester());

            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);

            while (_isMoving)
            {
                yield return new WaitForEndOfFrame();
            }

            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);

            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);

            if (!pushAlgernon)
            {
                _algernonAnim.Play("Algernon_plasteringKicking");
            }
            else
            {
                _algernonAnim.Play("JesterAttack");
                _haimrikAnim.Play("Haimrik_HorseReaction");
            }

            yield return new WaitForSeconds(0.5f);

            _jesterRigi.AddForce(new Vector2(60, 0), ForceMode2D.Impulse);

            if (!pushAlgernon)
            {
                _jesterAnim.Play("JesterKneesFalling");
            }
            else
            {
                _jesterAnim.Play("Algernon_tiltondying");
                throwCrutch();
                // The camera shake and its sound come 2 s after the strike, through Invoke by
                // method name.
                Invoke("moveCam", 2);
            }

            yield return new WaitForSeconds(0.3f);

            _jesterRigi.isKinematic = true;

            yield return new WaitForSeconds(0.3f);

            _jesterRigi.isKinematic = false;
            _jesterRigi.AddForce(new Vector2(100, 0), ForceMode2D.Impulse);
            _jesterRigi.gravityScale = 100;

            if (!pushAlgernon)
            {
                Invoke("afterFall", 1.5f);
                _jesterEvent.startCorrutineCamera();
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
                // Stops the fall and hides the whole jester object before the final conversation.
                parentJester.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
                parentJester.SetActive(false);
                _haimrikAnim.Play("Idle");

                _algernonAnim.transform.localScale = new Vector3(-100, 100, 100);
                finalConversation.canShowConversationEvent = true;
                finalConversation.showConversation(string.Empty);

                while (!_player.canMove)
                {
                    yield return new WaitForEndOfFrame();
                }

                conversation.conversationUI.transform.position = _posConversationInit;
                float initAlpha = 0;
                float endAlpha = 1;
                Color tempColor = blackWall.color;
                tempColor.a = initAlpha;
                blackWall.color = tempColor;

                while (Mathf.Abs(blackWall.color.a - endAlpha) > 0.01f)
                {
                    float tempAlpha = Mathf.Lerp(blackWall.color.a, endAlpha, 2.5f * Time.deltaTime);
                    tempColor.a = tempAlpha;
                    blackWall.color = tempColor;
                    yield return new WaitForEndOfFrame();
                }

                yield return new WaitForSeconds(0.15f);

                afterFade();
            }
        }

        /// <summary>
        /// Walks the striker 500 units right at the same speed as moveAlgernon, then sets it idle
        /// and clears _isMoving so the waiting coroutine can go on.
        /// </summary>
        private IEnumerator moveJester()
        {
            _algernonAnim.Play("JesterWalk");
            _initPosXAlgernon = parentAlgernon.transform.position.x;
            _isMoving = true;
            while (parentAlgernon.transform.position.x < _initPosXAlgernon + 500)
            {
                _disAlgernon = parentAlgernon.transform.position.x + (velAlgernon * 2.7f) * Time.deltaTime;
                parentAlgernon.transform.position = new Vector2(_disAlgernon, parentAlgernon.transform.position.y);
                yield return new WaitForEndOfFrame();
            }
            _algernonAnim.Play("JesterIdle");
            _isMoving = false;
        }

        private void moveCam()
        {
            Debug.Log("<color=yellow>MOVE CAM</color>");
            _jesterAnim.GetComponent<WordEntitySounds>().play(WordEntityState.USE_START);
            iTween.ShakePosition(Camera.main.gameObject, iTween.Hash("x", 2.5f, "y", 2.5f, "time", 1));
        }

        /// <summary>
        /// Freezes the jester body as kinematic and resets the camera. The flag passed to
        /// resetCamera is true only in the non-push variant.
        /// </summary>
        private void afterFall()
        {
            _jesterRigi.isKinematic = true;

            if (!pushAlgernon)
            {
                changeCamera.resetCamera(true);
            }
            else
            {
                changeCamera.resetCamera(false);
            }
        }

        /// <summary>
        /// Push-variant finish, reached after the fade: the same camera reset as afterFall, then
        /// control passes to the stored CarrigeTownTilton.
        /// </summary>
        private void afterFade()
        {
            afterFall();
            _AlgernonEvent.startFinalCoroutine();
        }

        /// <summary>
        /// Shows the crutch and launches it forward and up with a (500, 250) impulse and heavy
        /// gravity. It relies on _rigiCrutch, which Start only sets in the push variant.
        /// </summary>
        private void throwCrutch()
        {
            crutch.SetActive(true);
            _rigiCrutch.isKinematic = false;
            _rigiCrutch.AddForce(new Vector2(500, 250), ForceMode2D.Impulse);
            _rigiCrutch.gravityScale = 100;
        }
    }
}
