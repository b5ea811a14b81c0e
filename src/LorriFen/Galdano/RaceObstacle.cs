/*
 * Makes a race obstacle knock the player down on contact by calling Player.showFallingByObstacle
 * on the Player found among the hit object's parents. Contacts tagged Floor are ignored, and the
 * obstacle deactivates itself once it leaves the view of every camera.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
    public class RaceObstacle : MonoBehaviour
    {

        void OnTriggerEnter2D(Collider2D collider)
        {
            switch (collider.tag)
            {
                case "Player":
                    Player _target;
                    if ((_target = collider.GetComponentInParent<Player>()) != null)
                    {
                        _target.showFallingByObstacle();
                    }
                    break;

                case "Floor":

                    break;
            }
        }

        void OnColliderEnter2D(Collision2D collision)
        {
            switch (collision.gameObject.tag)
            {
                case "Player":
                    Player _target;
                    if ((_target = collision.gameObject.GetComponentInParent<Player>()) != null)
                    {
                        _target.showFallingByObstacle();
                    }
                    break;

                case "Floor":

                    break;
            }
        }

        /// <summary>
        /// Unity calls this when no camera renders this object's renderer any more, so it needs a
        /// renderer on the same object.
        /// </summary>
        void OnBecameInvisible()
        {
            Debug.Log("RaceObstacle.OnBecameInvisible -> " + this.gameObject.name);
            this.gameObject.SetActive(false);
        }
    }
}
