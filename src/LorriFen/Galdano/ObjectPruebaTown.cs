/*
 * init attaches this object to the GameObject tagged "Hand" at its local origin. It shows the desk
 * sprite, hides the GameObject of the desk's first child Animator, and schedules
 * fuctionObjectPluma 0.1 seconds later. That callback cancels every pending Invoke on this
 * component and then checks _wasInit.
 */
using UnityEngine;
using LorriFen;

namespace LorriFen.Galdano
{
	public class ObjectPruebaTown : MonoBehaviour
	{
        Conversation _conversation;
        ManagerConversations _managerDialog = new ManagerConversations();
        SpriteRenderer _componetSpriteRenderer;
        bool _wasDelete = false;
        public GameObject haimrikDesk;
        bool _wasInit;

        public void init()
        {
            _wasDelete = false;
            _wasInit = true;
            _componetSpriteRenderer = GetComponent<SpriteRenderer>();
            haimrikDesk.GetComponent<SpriteRenderer>().enabled = true;
            haimrikDesk.GetComponentInChildren<Animator>().gameObject.SetActive(false);
            // Requires an active object tagged Hand. Without one, FindWithTag returns null and
            // reading .transform throws.
            this.gameObject.transform.parent = GameObject.FindWithTag("Hand").transform;
            transform.localPosition = new Vector2(0, 0);
            Invoke("fuctionObjectPluma", 0.1f);
        }

        void deactiveObject()
        {
            gameObject.SetActive(false);
        }

        void fuctionObjectPluma()
        {
            CancelInvoke();
            if (_wasInit)
            {
            }
        }
    }       
}
