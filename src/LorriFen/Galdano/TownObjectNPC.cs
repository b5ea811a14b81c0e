/*
 * A standing town object that can block the way and advance its conversation; remove, animate and
 * traslate only write a log line.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TownObjectNPC : MonoBehaviour
    {
        /// <summary>
        /// bool to know to lock enter to below action or walk
        /// </summary>
        public bool lockWay;

        private ConversationController _conversationController;

        // Use this for initialization
        void Start()
        {
            _conversationController = base.GetComponent<ConversationController>();
            // Requires a BoxCollider2D, which is solid when lockWay is set and a trigger
            // otherwise.
            if (lockWay)
                GetComponent<BoxCollider2D>().isTrigger = false;
            else
                GetComponent<BoxCollider2D>().isTrigger = true;
        }

        public void remove()
        {
            Debug.Log("Remove");
        }

        public void animate(string name)
        {
            Debug.Log("Animate");
        }

        public void traslate(Vector3 pos)
        {
            Debug.Log("Traslate");
        }

        /// <summary>
        /// Does nothing when the object has no ConversationController.
        /// </summary>
        public void changeToNextConversation()
        {
            if (_conversationController != null)
                _conversationController.nextConversation();
        }

    }

}
