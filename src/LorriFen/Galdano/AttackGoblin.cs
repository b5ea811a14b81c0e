/*
 * Runs a one-time scripted scene when a collider enters this trigger. Player control is frozen,
 * the camera pans right, and a goblin conversation plays. A book then releases Masamba, who knocks
 * the goblin out of the scene. A second conversation follows, and finally Baldwin runs off to the
 * left before control returns. The coroutine uses the player's canMove flag as the signal that
 * each conversation has ended, and disables it again straight after each wait so the scene can
 * continue.
 */
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{ 
    public class AttackGoblin : MonoBehaviour
    {

        public Animator goblinAnim;

        public GameObject book;

        public Animator masambaAnim;

        Player _playerComponent;

        Rigidbody2D _bookRigi;
        /// <summary>
        /// Rigidbody of Masamba's parent object; the attack impulse is applied to the parent, not
        /// to the object carrying the animator.
        /// </summary>
        Rigidbody2D _masambaRigi;

        Animator _bookAnim;

        GameObject _masambaParent;

        public GameObject baldwinRun;
        FollowPlayer _baldwinFollow;
        Animator _baldwinAnim;

        public ConversationController _conversationController;

        public MusicEventController musicEvent;

        public ConversationController conversationGoblin;

        MoveCamereTown _cameraTown;

        /// <summary>
        /// Per-frame factor for Baldwin's run. It must be negative for moveBaldwin's loop to reach
        /// its exit point to the left.
        /// </summary>
        public float velBaldwin;

        /// <summary>
        /// Set on the first trigger entry. Nothing in this class clears it, so the scene starts at
        /// most once per component instance.
        /// </summary>
        bool _isEnter;

        // Use this for initialization
        void Start()
        {
            // Start must run before any trigger entry, because the coroutines use these cached
            // references without null checks.
            _playerComponent = FindObjectOfType<Player>();
            _bookRigi = book.GetComponent<Rigidbody2D>();
            _bookAnim = book.GetComponent<Animator>();
            _masambaParent = masambaAnim.transform.parent.gameObject;
            _masambaRigi = _masambaParent.GetComponent<Rigidbody2D>();
            _baldwinFollow = baldwinRun.GetComponentInChildren<FollowPlayer>();
            _baldwinAnim = baldwinRun.GetComponentInChildren<Animator>();
        }

        void OnEnable()
        {
            // Only masambaAnim is checked; goblinAnim is assumed to be assigned whenever Masamba's
            // is.
            if (masambaAnim != null)
            {
                masambaAnim.Play("Idle");
                goblinAnim.Play("Idle");
            }
        }

        /// <summary>
        /// Any collider that enters starts the scene; the collider's identity is not checked.
        /// </summary>
        void OnTriggerEnter2D(Collider2D col)
        {
            if (!_isEnter)
            {
                _playerComponent.setCanMove(false);
                _isEnter = true;
                StartCoroutine(afterBook());
            }
        }

        IEnumerator afterBook()
        {
            _cameraTown = Camera.main.GetComponent<MoveCamereTown>();
            // Horizontal follow is switched off so MoveCamereTown's cameraMovement does not pull
            // the camera back during the 1-second, 400-unit pan to the right. It is switched back
            // on after the attack.
            _cameraTown.isHorizontal = false;
            iTween.MoveTo(Camera.main.gameObject, new Vector3(Camera.main.transform.position.x + 400f, Camera.main.transform.position.y, Camera.main.transform.position.z), 1f);
            conversationGoblin.canShowConversationEvent = true;
            conversationGoblin.showConversation(string.Empty);
            while (!_playerComponent.canMove) yield return new WaitForEndOfFrame();
            // Movement is frozen again at once so the player stays still for the rest of the
            // scene.
            _playerComponent.setCanMove(false);
            _playerComponent.animationManager.play("Haimrik_reactionLamp");
            yield return new WaitForSeconds(1.0f);
            musicEvent.changeMusic("GoblinAttack");
            yield return new WaitForSeconds(1);
            book.SetActive(true);
            // The book is made dynamic before the 200-unit rightward impulse; a kinematic body
            // would not react to AddForce.
            _bookRigi.isKinematic = false;
            _bookRigi.AddForce(new Vector2(200, 0), ForceMode2D.Impulse);
            _bookAnim.enabled = true;
            _bookAnim.Play("BookOpen_OutputShining");
            yield return new WaitForSeconds(0.7f);
            masambaAnim.gameObject.SetActive(true);
            masambaAnim.Play("Masamba_leaveBook");
            yield return new WaitForSeconds(0.6f);
            masambaAnim.Play("Idle");
            yield return new WaitForSeconds(1.5f);
            // A 700-unit rightward impulse on Masamba's parent, followed 0.3 s later by hiding the
            // goblin and zeroing the velocity, so Masamba stops near where the goblin stood.
            _masambaRigi.AddForce(new Vector2(700, 0), ForceMode2D.Impulse);
            masambaAnim.Play("Masamba_attackingGoblin");
            yield return new WaitForSeconds(0.3f);
            goblinAnim.gameObject.SetActive(false);
            _masambaRigi.velocity = Vector3.zero;
            yield return new WaitForSeconds(4);
            _cameraTown.isHorizontal = true;
            _playerComponent.animationManager.play("Haimrik_idleLamp");
            // Baldwin's FollowPlayer is turned off before moveBaldwin starts setting his position
            // directly.
            _baldwinFollow.enabled = false;
            // Freezes the book's position and rotation so it stays where it landed.
            _bookRigi.constraints = RigidbodyConstraints2D.FreezePositionX | RigidbodyConstraints2D.FreezePositionY | RigidbodyConstraints2D.FreezeRotation;
            _conversationController.canShowConversationEvent = true;
            _conversationController.showConversation(string.Empty);
            while (!_playerComponent.canMove) yield return new WaitForEndOfFrame();
            _playerComponent.setCanMove(false);
            // Movement was re-frozen after the second conversation ended; moveBaldwin is what
            // gives control back.
            StartCoroutine(moveBaldwin());
        }

        IEnumerator moveBaldwin()
        {
            // Start X is recorded so the run ends 1000 units to the left of it.
            float _initPosX = baldwinRun.transform.position.x;

            _baldwinAnim.Play("villager_run");
            if (!_playerComponent.isLeft) _playerComponent.setFlip();
            // Mirrors Baldwin's sprite horizontally by negating its X scale.
            _baldwinAnim.transform.localScale = new Vector3(-_baldwinAnim.transform.localScale.x, _baldwinAnim.transform.localScale.y, _baldwinAnim.transform.localScale.z);
            while (baldwinRun.transform.position.x > _initPosX - 1000f)
            {
                // The step is velBaldwin × 3 × deltaTime. For example, with velBaldwin = -100 the
                // run covers 300 units per second and reaches the 1000-unit mark in about 3.3 s.
                float _dis = baldwinRun.transform.position.x + velBaldwin * 3 * Time.deltaTime;
                baldwinRun.transform.position = new Vector2(_dis, baldwinRun.transform.position.y);
                yield return new WaitForEndOfFrame();
            }
            // Control returns only after the run is complete, and Baldwin is then hidden.
            _playerComponent.setCanMove(true);
            baldwinRun.SetActive(false);
        }
    }

}
