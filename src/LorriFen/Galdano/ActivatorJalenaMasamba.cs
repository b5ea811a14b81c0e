/*
 * When the player enters this trigger from its left side, it lifts the town room's player blocks,
 * activates the character object and opens its conversation. It then walks the character 200 units
 * to the right in a coroutine and deactivates this trigger object. Start caches the character's
 * TownNPC, ConversationController and child Animator. OnEnable sets the angry idle animation.
 * _isMoving blocks a second run while the character walks, and _alreadyPass blocks runs once the
 * player has been seen to the right.
 */
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ActivatorJalenaMasamba : MonoBehaviour
    {
        public GameObject JalenaMasamba;
        public float vel;
        public Room1 townRoom;
        public ChangeAnimAlgernon initialAnimJelena;

        private Animator _animJalena;
        private ConversationController _conversationController;
        private TownNPC _townNpc;
        private float _dis;
        private float _initPosX;
        private bool _isMoving;
        private bool _alreadyPass;

        void Start()
        {
            this._townNpc = this.JalenaMasamba.GetComponent<TownNPC>();
            this._conversationController = this.JalenaMasamba.GetComponent<ConversationController>();
            this._townNpc.init(null);
            this._animJalena = this.JalenaMasamba.GetComponentInChildren<Animator>();
        }

        void OnEnable()
        {
            if (this.JalenaMasamba.GetComponentInChildren<Animator>() != null)
            {
                this.JalenaMasamba.GetComponentInChildren<Animator>().Play("JalennaAngryIdle");
            }

        }

        void OnTriggerEnter2D(Collider2D col)
        {
            Debug.Log("WTF!!!");
            if (col.tag == "Player" && !this._isMoving)
            {
                // A player to the right of the trigger counts as already passed. The flag stays
                // set, so later entries from either side also return.
                if (col.transform.position.x > this.transform.position.x)
                {
                    this._alreadyPass = true;
                }
                if (this._alreadyPass)
                {
                    return;
                }
                this.townRoom.blockPlayer = false;
                this.townRoom.BlockChangePlayer= false;

                // The target is fixed at trigger time, 200 units right of the character's current
                // x, and the coroutine walks until x reaches it.
                this._initPosX = this.JalenaMasamba.transform.position.x + 200f;
                this.JalenaMasamba.SetActive(true);
                this.StartCoroutine(this.moveJalena());
                this._conversationController.canShowConversationEvent = true;
                this._conversationController.showConversation("");
            }
        }

        IEnumerator moveJalena()
        {
            this._isMoving = true;
            this.initialAnimJelena.enabled = false;
            this._animJalena.Play("JalennaAngryWalk");
            while (this.JalenaMasamba.transform.position.x < this._initPosX)
            {
                // The step is vel*2.7*deltaTime. For example, vel 100 at 60 fps moves 4.5 units
                // per frame, so the 200 units take about 45 frames.
                this._dis = this.JalenaMasamba.transform.position.x + (this.vel*2.7f * Time.deltaTime);
                this.JalenaMasamba.transform.position = new Vector2(this._dis, this.JalenaMasamba.transform.position.y);
                yield return new WaitForEndOfFrame();
            }
            this._animJalena.Play("JalennaAngryIdle");
            this.initialAnimJelena.enabled = true;
            // Deactivating this object stops it from reacting to further trigger entries.
            this.gameObject.SetActive(false);
        }

    }
}
