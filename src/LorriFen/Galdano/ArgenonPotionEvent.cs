/*
 * Plays a one-time scene when the player first enters the trigger: a conversation, then the player
 * takes a bottle from behind and throws it, then a second conversation. After that Algernon walks
 * in and a final conversation opens. WaitFinish runs these steps in order. After each conversation
 * it waits for the player's canMove flag to return to true and then locks it again. Setup of the
 * player, hand and bottle happens lazily inside WaitFinish, one frame after the trigger.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class ArgenonPotionEvent : MonoBehaviour
    {
        public ConversationController firstConversation;
        public ConversationController secondConversation;
        public ConversationController finalConversation;

        public Transform algernon;

        public Transform itemBottle;

        /// <summary>
        /// Guards the trigger so the scene starts only once.
        /// </summary>
        private bool _isEnter;

        private Player _player;

        private GameController _gameController;
        private Animator _algernonAnim;
        private Transform _hand;

        private Transform _tempParent;

        private Rigidbody2D _item;

        void OnTriggerEnter2D(Collider2D other)
        {
            if (!_isEnter && other.tag == "Player")
            {
                _isEnter = true;

                 firstConversation.gameObject.SetActive(true);
                 firstConversation.canShowConversationEvent = true;
                 firstConversation.showConversation(string.Empty);
                
                StartCoroutine(WaitFinish());
            }
        }


        IEnumerator WaitFinish()
        {
            yield return new WaitForEndOfFrame();
            // The player and the hand are looked up only here, so throwItem relies on WaitFinish
            // having run first.
            _gameController = GameController.instance;
            _algernonAnim = algernon.GetComponentInChildren<Animator>();
            _player = _gameController.player.GetComponent<Player>();
            _hand = _player.hand.transform;
            // Remembers the bottle's first parent so throwItem can put it back there when it is
            // released.
            _tempParent = itemBottle.parent;
            itemBottle.parent = _hand;
            itemBottle.localPosition = Vector3.zero;
            itemBottle.localScale = new Vector3(0.7f, 0.7f, 0.7f);

            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _player.setCanMove(false);

            // Plays the reach-behind animation at double speed for one second, then returns to
            // normal speed.
            _player.animationManager.GetComponent<Animator>().speed = 2f;
            _player.animationManager.play("Haimrik_usingBack");
            yield return new WaitForSeconds(1f);
            _player.animationManager.GetComponent<Animator>().speed = 1f;
            itemBottle.gameObject.SetActive(true);
            _item = itemBottle.GetComponent<Rigidbody2D>();
            _player.animationManager.play("Idle_Item");
            yield return new WaitForSeconds(0.5f);
            _player.animationManager.play("Throw");
            yield return new WaitForSeconds(0.2f);
            // The throw happens 0.2 seconds into the Throw animation. The sequence then waits 0.5
            // seconds before idling and a further 1.5 seconds before the second conversation.
            throwItem();
            yield return new WaitForSeconds(0.5f);
            _player.animationManager.play("Idle");
            yield return new WaitForSeconds(1.5f);
            _player.transform.localScale = new Vector3(100f, 100f, 100f);

            

            secondConversation.gameObject.SetActive(true);
            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);

            while (!_player.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _player.setCanMove(false);
            // Algernon moves left in local x by 1.5 units per second until his world distance to
            // the player is 500 or less.
            float distance = Mathf.Abs(_player.transform.position.x - algernon.position.x);
            algernon.gameObject.SetActive(true);
            algernon.localScale = new Vector3(-algernon.localScale.x, algernon.localScale.y, algernon.localScale.z);
            _algernonAnim.Play("Algernon_plasteringWalk");
            while (distance > 500f)
            {
                yield return new WaitForEndOfFrame();
                float move = algernon.localPosition.x - (1.5f * Time.deltaTime);
                algernon.localPosition = new Vector2(move, algernon.localPosition.y);
                distance = Mathf.Abs(_player.transform.position.x - algernon.position.x);

            }

            _algernonAnim.Play("Algernon_plasteringIdle");

            finalConversation.canShowConversationEvent = true;
            finalConversation.showConversation(string.Empty);
        }

        /// <summary>
        /// Releases the bottle into physics: it makes the body dynamic, returns the bottle to its
        /// first parent and applies an impulse of 500 left and 500 up. The horizontal sign comes
        /// from this object's x scale, so a negative scale throws it right instead.
        /// </summary>
        void throwItem()
        {
            Vector2 directionForce = new Vector2(-500f * Mathf.Sign(transform.localScale.x), 500f);
            _item.isKinematic = false;
            itemBottle.parent = _tempParent;
            _item.AddForce(directionForce, ForceMode2D.Impulse);
        }
    }
}
