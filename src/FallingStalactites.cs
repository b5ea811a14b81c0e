/*
 * Stalactite that hangs frozen until fallOverPlayer releases it, hurts the player through a child
 * sensor while it falls, and freezes again on impact. Awake routes the child
 * ColliderEventsController's trigger events into hitObject, so that child must exist.
 * resetToInitialState restores the saved transform and turns the collider and sensor off for
 * reuse.
 */
using UnityEngine;
using LorriFen.Galdano;

public class FallingStalactites : MonoBehaviour
{
    Rigidbody2D _body;
    TransformBackup _transformBackup;
    Collider2D _collider;
    ColliderEventsController _damageSensor;

    public void Awake()
    {
        _transformBackup = new TransformBackup(transform, true);
        _collider = GetComponent<Collider2D>();
        _body = GetComponent<Rigidbody2D>();
        _damageSensor = GetComponentInChildren<ColliderEventsController>();
        _damageSensor.triggerEventHandler = hitObject;
    }

    public void resetToInitialState()
    {
        _body.isKinematic = true;
        _transformBackup.pasteTransformData(transform);
        _collider.enabled = false;
        _damageSensor.gameObject.SetActive(false);
    }

    public void moveLikePendulum()
    {

    }

    public void fallOverPlayer()
    {
        _body.isKinematic = false;
        _collider.enabled = true;
        // A random spin between -10 and 10 makes each fall rotate differently.
        _body.angularVelocity = Random.Range(-10f, 10f);
        _damageSensor.gameObject.SetActive(true);
    }

    private void hitObject(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        // Only entry events count; exit events are ignored.
        if (!onEnter)
        {
            return;
        }

        if (hitObject.tag == "Player")
        {
            // The Player is found through the parents of the tagged collider, so that collider may
            // sit on a child of the Player object.
            Player player = hitObject.GetComponentInParent<Player>();
            player.showDamage(WordEntity.Element.NEUTRAL, 1000, true);
        }
    }

    /// <summary>
    /// Any collision makes it stick where it lands; landing anywhere but on the player ends its
    /// damage.
    /// </summary>
    void OnCollisionEnter2D(Collision2D collision)
    {
        _body.isKinematic = true;
        _body.velocity = Vector2.zero;
        _body.angularVelocity = 0;
        if (collision.gameObject.GetComponentInParent<Player>() == null)
        {
            _damageSensor.gameObject.SetActive(false);
        }
    }
}
