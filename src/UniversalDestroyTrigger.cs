/*
 * Destroys every object that enters or collides with it, and finalizes word entities first.
 */
using UnityEngine;

public class UniversalDestroyTrigger : MonoBehaviour
{
    public UniversalDestroyTrigger()
    {
    }

    //Destroy everything that enters the trigger
    void OnCollisionEnter2D(Collision2D collision)
    {
        
        if (collision.gameObject.tag == "WordEntity") {
            // Finalizing the parent WordEntity runs its cleanup before the collider's object is
            // destroyed.
            collision.gameObject.GetComponentInParent<LorriFen.Galdano.WordEntity>().finalize();
        }
        Destroy(collision.gameObject);
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
        if (collider.tag == "WordEntity")
        {
            collider.GetComponentInParent<LorriFen.Galdano.WordEntity>().finalize();
        }
        // Destroys the collider's own object, which may be a child of the entity.
        Destroy(collider.gameObject);
    }
}
