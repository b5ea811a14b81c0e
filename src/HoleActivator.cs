/*
 * Makes anything tagged Player or WordEntity that enters this trigger fall. The player is flagged
 * as trap-falling and not grounded; a word entity is made non-kinematic. Both lose their circle
 * collider, stop moving, drop all rigidbody constraints and start spinning.
 */
using UnityEngine;
using LorriFen.Galdano;

public class HoleActivator : MonoBehaviour
{  
    void OnTriggerEnter2D(Collider2D collider)
    {   
        if (collider.tag == "Player")
        {
            collider.GetComponent<Player>().isTrapFall = true;
            collider.GetComponent<Player>().isGrounded = false;
            collider.GetComponent<CircleCollider2D>().enabled = false;
            collider.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
            collider.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            // Spin follows facing: a localScale.x of 2 gives -100 and -2 gives 100 degrees per
            // second.
            collider.GetComponent<Rigidbody2D>().angularVelocity = (-Mathf.Sign(collider.transform.localScale.x) * 100);
        }
        else if (collider.tag == "WordEntity")
        {
            collider.GetComponent<CircleCollider2D>().enabled = false;

            Rigidbody2D rigi = collider.GetComponent<Rigidbody2D>();            
            // Non-kinematic so that physics forces such as gravity carry the entity down; its spin
            // at 166 uses the opposite sign to the player's.
            rigi.isKinematic = false;
            rigi.velocity = Vector2.zero;
            rigi.constraints = RigidbodyConstraints2D.None;
            rigi.angularVelocity = (Mathf.Sign(collider.transform.localScale.x) * 100);
        }
    }
}
