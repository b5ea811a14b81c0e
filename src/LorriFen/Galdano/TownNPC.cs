/*
 * Drives a town character: it sets up its collider and conversation, walks or stands each frame,
 * reports contacts to the quest system, completes quest objectives with their rewards, and
 * serializes its own state. A room or scene starts the init coroutine, which must finish before
 * animate, traslate or data rely on the cached components. QuestController is the shared state
 * behind contact checks and objective completion.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.Events;

namespace LorriFen.Galdano
{

    /// <summary>
    /// class of town npc
    /// </summary>
    public class TownNPC : MonoBehaviour
    {
        /// <summary>
        /// STATIC never moves; DYNAMIC walks along its local x axis in Update.
        /// </summary>
        public TypeNPC _type;

        /// <summary>
        /// bool to know to lock enter to below action or walk
        /// </summary>
        public bool lockWay;

        /// <summary>
        /// float to indicate the speed of the npc
        /// </summary>
        public float speedToWalk;

        private ConversationController _conversationController;
        private QuestController _questController;
        private StateManager _stateManager;
        private Animator _animator;
        private GameObject _hand;
        private Player _player;

        /// <summary>
        /// event to call function in the node
        /// </summary>
        public UnityEvent eventReward;

        private Room1 _room;

        void Awake()
        {
            _questController = QuestController.instance();
            _conversationController = base.GetComponent<ConversationController>();
        }

        /// <summary>
        /// A coroutine that callers should yield on. The object is forced active while the
        /// conversation controller's own init coroutine runs, because Unity cannot start coroutines
        /// on an inactive GameObject. Its earlier active state is then restored.
        /// </summary>
        public IEnumerator init(Room1 room = null)
        {
            _room = room;

            _questController = QuestController.instance();
            _conversationController = GetComponent<ConversationController>();

            if (GetComponent<BoxCollider2D>() != null)
            {
                // A blocking NPC gets a solid collider; otherwise the collider only raises trigger
                // events.
                if (lockWay)
                    GetComponent<BoxCollider2D>().isTrigger = false;
                else
                    GetComponent<BoxCollider2D>().isTrigger = true;
            }

            if (_conversationController != null)
            {
                bool enabled = gameObject.activeSelf;
                gameObject.SetActive(true);
                yield return StartCoroutine(_conversationController.init(this));
                gameObject.SetActive(enabled);
            }

            _stateManager = GetComponentInChildren<StateManager>();
            _animator = GetComponentInChildren<Animator>();

            _hand = GameObject.FindGameObjectWithTag("Hand");

            _player = FindObjectOfType<Player>();
        }

        void Update()
        {
            // The NPC also stands still while a conversation can be shown, so a walking NPC stops
            // to talk.
            if (_type == TypeNPC.STATIC || (_conversationController != null && _conversationController.canShowConversation))
                return;

            // Moves speedToWalk units per second in local space; a negative speed walks the other
            // way.
            if (_type == TypeNPC.DYNAMIC)
                transform.Translate(Time.deltaTime * speedToWalk, 0, 0);
        }


        /// <summary>
        /// Any collider entering the trigger starts the check; QuestController decides whether the
        /// contact counts.
        /// </summary>
        void OnTriggerEnter2D(Collider2D col)
        {
            _questController.checkObjetiveContactNPC(this);
        }

        /// <summary>
        /// get item player
        /// </summary>
        public void getItemPlayer(GameObject item)
        {
            // The hand is looked up again on each call; the item is snapped to the hand's origin
            // at unit scale.
            _hand = GameObject.FindGameObjectWithTag("Hand");
            item.transform.parent = _hand.transform;
            item.transform.localPosition = Vector3.zero;
            item.transform.localScale = new Vector2(1, 1);
        }

        /// <summary>
        /// complete objetive of npc
        /// </summary>
        public void completeObjective(int idQuest, int idObj, bool hideReward)
        {
            // Only a matching quest that is not yet cleared is scanned, and only its matching
            // objectives that are not yet cleared are completed, so a repeated call grants nothing
            // twice. After each completion the quest's new order goes to QuestController, and
            // unless hideReward is set every reward of the objective is granted.
            foreach (Quest quest in _questController.listQuestPlayer)
            {
                Debug.Log("completeObjective " + idQuest + "  quest " + quest.id);
                if (quest.id == idQuest && quest.infoQuest.stateInt != Quest.QuestState.CLEARED)
                {
                    foreach (Objective obj in quest.listObj)
                    {
                        if (obj.id == idObj && obj.state != Quest.QuestState.CLEARED)
                        {
                            obj.completed();
                            quest.updateObjective(obj.id);
                            _questController.setCurrentOrder(quest.checkIfCompleted(_questController.currentOrder));
                            if (!hideReward)
                            {
                                foreach (Reward reward in obj.price)
                                {
                                    RewardController.instance().giveReward(reward, quest);
                                    Debug.Log("Contact: " + reward);
                                }
                            }
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Relies on init having cached the StateManager.
        /// </summary>
        public void animate(string name)
        {
            _stateManager.play(name, null);
        }

        /// <summary>
        /// Without a transition the NPC jumps straight to pos. With one, it flips its x scale to
        /// face left when it faces right and speed is negative, then walks there through moveNPC;
        /// nothing here flips it back to face right.
        /// </summary>
        public void traslate(bool isTransition, Vector3 pos, float speed, bool activateEnd)
        {
            if (!isTransition)
            {
                transform.position = pos;
            }
            else
            {
                if (transform.localScale.x > 0 && speed < 0f)
                {
                    transform.localScale = new Vector2(-transform.localScale.x, transform.localScale.y);
                }
                StartCoroutine(moveNPC(pos, speed, activateEnd));
            }

        }


        public void changeToNextConversation()
        {
            if (_conversationController != null)
                _conversationController.nextConversation();
        }

        /// <summary>
        /// Refreshes the quest controller and player references.
        /// </summary>
        public void activeNpc()
        {
            _questController = QuestController.instance();
            _player = FindObjectOfType<Player>();
        }

        /// <summary>
        /// Requires a BoxCollider2D on the same object.
        /// </summary>
        public void changeCollider(bool isCollider)
        {
            gameObject.GetComponent<BoxCollider2D>().enabled = isCollider;
        }

        /// <summary>
        /// Runs whatever listeners are assigned to eventReward.
        /// </summary>
        public void callFunction()
        {
            eventReward.Invoke();
        }

        /// <summary>
        /// Only x is compared, and the walk stops once x reaches or passes pos.x; for example, x 0,
        /// target 5 and speed 2 takes about 2.5 seconds. With speed 0, or a target behind the
        /// walking direction, the loop ends at once. At the end the object is shown or hidden
        /// according to activateEnd.
        /// </summary>
        IEnumerator moveNPC(Vector3 pos, float speed, bool activateEnd)
        {
            WaitForEndOfFrame waitFrame = new WaitForEndOfFrame();
            while ((transform.position.x > pos.x && speed < 0f) || (transform.position.x < pos.x && speed > 0f))
            {
                transform.Translate(Time.deltaTime * speed, 0, 0);
                yield return waitFrame;
            }
            gameObject.SetActive(activateEnd);
        }

        /// <summary>
        /// get data for ps4
        /// </summary>
        public string data()
        {
            // Builds a single key/value pair named after the GameObject, not a complete JSON
            // object, so the caller must wrap it; the invariant culture keeps a dot as the decimal
            // separator.
            string json = string.Format(CultureInfo.InvariantCulture, "\"{0}\": {{\"type\": \"{1}\", \"lockWay\": {2}, \"speedToWalk\": {3}, \"active\": {4}, \"positionX\": {5}, \"positionY\": {6}, \"positionZ\": {7}",
        name, _type, lockWay.ToString().ToLower(), speedToWalk, gameObject.activeSelf.ToString().ToLower(), transform.localPosition.x, transform.localPosition.y, transform.localPosition.z);

            // A "conversations" object is added only when at least one conversation exists. Its
            // index, and the animator flag for animator conversations, come first, followed by
            // each conversation's data fragment separated by commas.
            if (_conversationController != null && _conversationController._listConversation.Count != 0)
            {
                json += ",";
                if (_conversationController.isAnimator())
                {
                    json += string.Format(
                        "\"conversations\": {{\"index\": {0}, \"activeAnimator\": {1}, {2} ",
                        _conversationController.index,
                        _conversationController.animatorActive.ToString().ToLower(),
                        _conversationController._listConversation[0].data()
                    );
                } else
                {
                    json += string.Format(
                        "\"conversations\": {{\"index\": {0}, {1} ",
                        _conversationController.index,
                        _conversationController._listConversation[0].data()
                    );
                }

                if (_conversationController._listConversation.Count > 1)
                {
                    for (int c = 1; c < _conversationController._listConversation.Count; c++)
                    {
                        json += ",";
                        json += _conversationController._listConversation[c].data();
                    }
                }

                // Closes the conversations object; the next line closes the NPC's own object.
                json += "}";
            }
            json += "}";
            return json;
        }

        public ConversationController conversationController
        {
            get
            {
                return _conversationController;
            }
        }

        public Room1 room
        {
            get
            {
                return _room;
            }
        }

        public enum TypeNPC
        {
            STATIC,
            DYNAMIC
        }
    }
}
