/*
 * Plays the town opening when the player first enters this trigger. It takes the conversation from
 * a parent object and shows it. When the player can move again, Jelena's attack animation plays,
 * and the player is pushed left and locked. Three Invoke calls then finish the scene at 0.15, 1
 * and 1.1 seconds. The last call turns on a limiting collider, gives back movement without jumping
 * and cancels any remaining invokes.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Clase para realizar cuando se active el evento del principio del town con pruebas
    /// </summary>
    public class EventJelenaInitTown : MonoBehaviour
    {

        public Animator _jelenaAnim;

        public GameObject _colliderLimit;

        private ConversationController _firstConversation;

        private GameController _gameController;
        private Player _playerComponent;

        private Transform _playerTransform;

        private bool _startedEvent;

        void Start()
        {

        }

        void OnTriggerEnter2D(Collider2D other)
        {
            Debug.Log("Entro a llamar el ontrigger " + other.tag);
            if (other.tag == "Player" && !_startedEvent)
            {
                Debug.Log("Entro en el ontrigger");
                // The flag makes sure only the first player entry starts the event.
                _startedEvent = true;
                _gameController = GameController.instance;
                _playerComponent = _gameController.player.GetComponent<Player>();
                _playerTransform = _gameController.player.transform;
                // Needs a ConversationController on this object or one of its parents.
                _firstConversation = GetComponentInParent<ConversationController>();
                StartCoroutine(eventInitTown());
            }
        }

        IEnumerator eventInitTown()
        {
            yield return new WaitForEndOfFrame();

            Debug.Log("----------> Entro a realziar la funcion de init del town!!! <--------");

            _firstConversation.canShowConversationEvent = true;
            _firstConversation.showConversation(string.Empty);

            // Waits until the conversation has given movement back before the push.
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _playerComponent.canJump = false;
            _jelenaAnim.Play("Jalennahurt_attack");
            Invoke("pushPlayerForce", 0.15f);
            Invoke("afterPushJelena", 1f);
            _playerComponent.setCanMove(false);
            // The callback returns the player to idle when the pushed animation ends.
            _playerComponent.animationManager.play("Haimrik__pushed", afterPushHaimrik);
            Invoke("walkAgain", 1.1f);
        }

        void afterPushHaimrik(string msg)
        {
            _playerComponent.animationManager.play("Idle");
        }

        void afterPushJelena()
        {
            // Sets Jelena's parent to a scale of 100 with a positive x.
            _jelenaAnim.transform.parent.localScale = new Vector3(100f, 100f, 100f);
        }

        void pushPlayerForce()
        {
            // Both branches push 1000 units to the left; a player facing left is flipped first.
            if (_playerComponent.isLeft)
            {
                _playerComponent.setFlip();
                _playerComponent.rigibody.AddForce(new Vector2(-1000f, 0f), ForceMode2D.Impulse);
            }
            else
            {
                _playerComponent.rigibody.AddForce(new Vector2(-1000f, 0f), ForceMode2D.Impulse);
            }
        }

        /// <summary>
        /// By 1.1 seconds the 0.15 and 1 second invokes have already run, so CancelInvoke only
        /// clears any that are still pending. Jumping stays disabled after movement returns.
        /// </summary>
        void walkAgain()
        {
            _colliderLimit.SetActive(true);
            _playerComponent.setCanMove(true);
            _playerComponent.canJump = false;
            CancelInvoke();
        }
    }
}
