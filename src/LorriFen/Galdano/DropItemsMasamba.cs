/*
 * Stages a timed knockback scene when eventMasamba is called. The player is frozen and pushed, and
 * the camera shakes. The torch and the book are reparented into the room and thrown by physics
 * impulses. Timed Invoke calls then follow: afterAnim at 14.5 seconds shows the text and settles
 * the objects. afterText, 8 seconds after that, hands control back. The book's colliders are off
 * from Start until afterAnim.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DropItemsMasamba : MonoBehaviour
    {
        public ConversationController _conversationController;

        private GameObject _playerObject;

        private Player _playerComponent;

        private bool _isProccess;

        public GameObject _masambaText;

        public GameObject roomParent;

        private bool _isInCollider;

        public GameObject torch;

        public GameObject bookHaimrik;

        // Use this for initialization
        void Start()
        {
            _playerObject = FindObjectOfType<Player>().gameObject;
            _playerComponent = _playerObject.GetComponent<Player>();
            // The book cannot be touched until afterAnim enables this collider.
            bookHaimrik.GetComponent<BoxCollider2D>().enabled = false;
        }

        public void eventMasamba()
        {
            // Blocks both flipping and movement until afterText, about 22.5 seconds later.
            _playerComponent.canFlip = false;
            _playerComponent.setCanMove(false);
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(2.5f, 2.5f, 2.5f), 1f);
            _playerComponent.rigibody.AddForce(new Vector2(1000f, 500f), ForceMode2D.Impulse);

            // The book starts at the torch's position, so both objects launch from the same spot
            // with different impulses.
            bookHaimrik.transform.position = torch.transform.position;
            torch.transform.parent = roomParent.transform;
            torch.GetComponent<Rigidbody2D>().isKinematic = false;
            torch.GetComponent<Rigidbody2D>().AddForce(new Vector2(20, 400), ForceMode2D.Impulse);
            torch.transform.localScale = new Vector3(100f, 100f, 100f);

            bookHaimrik.transform.parent = roomParent.transform;
            bookHaimrik.GetComponent<Rigidbody2D>().isKinematic = false;
            bookHaimrik.GetComponent<Rigidbody2D>().AddForce(new Vector2(300, 200), ForceMode2D.Impulse);
            bookHaimrik.GetComponent<Animator>().enabled = true;
            // The book is drawn at sorting order -1, and its second child's collider stays off
            // during the fall.
            bookHaimrik.GetComponent<SpriteRenderer>().sortingOrder = -1;
            bookHaimrik.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = false;
            _playerComponent.showAttackMasamba();
            Invoke("afterAnim", 14.5f);
        }

        /// <summary>
        /// Makes the torch and book kinematic again so they stay where they fell, and turns on both
        /// of the book's colliders.
        /// </summary>
        void afterAnim()
        {
            _playerComponent.animationManager.play("Idle");
            _masambaText.SetActive(true);
            Invoke("afterText", 8f);
            torch.GetComponent<Rigidbody2D>().isKinematic = true;
            bookHaimrik.GetComponent<Rigidbody2D>().isKinematic = true;
            bookHaimrik.GetComponent<BoxCollider2D>().enabled = true;
            bookHaimrik.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = true;
        }

        /// <summary>
        /// Ends the player's action, then restores movement and flipping and hides the text.
        /// </summary>
        void afterText()
        {
            _playerComponent.finalizeDoingAction();
            _playerComponent.setCanMove(true);
            _playerComponent.canFlip = true;
            _masambaText.SetActive(false);
            _playerComponent.animationManager.play("Idle");
        }
    }
}
