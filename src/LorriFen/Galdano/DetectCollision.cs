/*
 * Stops the player when they run into a word entity or a movement limit ahead of them. It uses the
 * first contact point to ignore hits from behind, and leaving such a collider clears the stop
 * flag.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DetectCollision : MonoBehaviour
    {

        public bool stopMovement;
        public Player player;
        public bool currentDirection = false;
        // Use this for initialization
        void Start()
        {
            player = GetComponentInParent<Player>();
        }
    
      public void restartCollisionFlags()
        {
            Debug.Log("<color=purple> ### RESTART COLLISION FLAG ### </color>");
            stopMovement = false;
        }

        void OnCollisionEnter2D(Collision2D other)
        {
            if (other.collider.gameObject.tag == "WordEntity" || other.collider.gameObject.tag == "LimitMove")
            {
               
               // Example: a player facing left at x 10 ignores a contact at x 12, which lies
               // behind, but is blocked by one at x 8.
               if ((player.isLeft && other.contacts[0].point.x > transform.position.x) || (!player.isLeft && other.contacts[0].point.x < transform.position.x))
                    return;

                stopMovement = true;
                player.blockMovement();
            }
        }

        void OnCollisionExit2D(Collision2D other)
        {
            if (other.collider.gameObject.tag == "WordEntity" || other.collider.gameObject.tag == "LimitMove")
            {
                // Leaving any one matching collider clears the flag, even if another one is still
                // touching.
                stopMovement = false;
            }
        }

    }
}
