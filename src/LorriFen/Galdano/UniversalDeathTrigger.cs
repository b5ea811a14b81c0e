/*
 * Kills or resets whatever enters this trigger or collides with it, choosing the action by the
 * object's tag. A player is restored from a trap fall if needed and then shown dying. An
 * autonomous word entity is hit with damage equal to its own hit points. A Masamba runner restarts
 * the level, and an Npc is reset and damaged. Other tags are ignored.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class UniversalDeathTrigger : MonoBehaviour
{

    /// <summary>
    /// Hold the last player and entity found. They are overwritten on each hit of that tag.
    /// </summary>
    Player _player;
    WordEntity _entity;

    public UniversalDeathTrigger()
    {
    }

    void OnCollisionEnter2D(Collision2D collision)
    {
        killEverything(collision.gameObject);
    }
    private void OnTriggerEnter2D(Collider2D collider)
    {
       
        killEverything(collider.gameObject);
        
    }

    

    private void killEverything(GameObject targetObject) {

        switch (targetObject.tag) {
            case "Player":
                _player = targetObject.GetComponentInParent<Player>();
                if (_player == null)
                    return;

                // A player caught in a trap fall has its physics and rotation reset and its
                // collider re-enabled before the death is shown.
                if (_player.isTrapFall)
                {
                    _player.isTrapFall = false;
                    _player.isGrounded = false;
                    _player.rigibody.velocity = Vector2.zero;
                    _player.rigibody.angularVelocity = 0f;
                    _player.rigibody.constraints = RigidbodyConstraints2D.FreezeRotation;
                    _player.transform.eulerAngles = Vector3.zero;
                    _player.GetComponent<CircleCollider2D>().enabled = true;
                    
                }

                Debug.Log("<color=red>killEverything - </color>" + targetObject.tag);
                    
                    _player.showDying(false);
                
                
                break;

            case "WordEntity":
                _entity = targetObject.GetComponentInParent<WordEntity>();
                if (_entity.isAutonomousEntity()) {
                    _entity.GetComponent<CircleCollider2D>().enabled = true;
                    _entity.GetComponent<Rigidbody2D>().isKinematic = true;
                    // The damage equals the entity's full hit points and uses its own weakness
                    // element, so the hit is meant to be lethal.
                    _entity.ToAutonomousEntity().hitWithElement(_entity.hitPoints, _entity.elementalDefenseWeakness, null);
                    _entity.transform.eulerAngles = Vector3.zero;
                }
                break;

            case "Masamba":
                MasambaRunner masamba = targetObject.GetComponentInParent<MasambaRunner>();
                masamba.restartLevelByFalling();
                break;

            case "Npc":
                PlayerMadeleineFSM madeleine = targetObject.GetComponent<PlayerMadeleineFSM>();

                // Only an Npc with a PlayerMadeleineFSM on the same object is handled. Others
                // leave the method without effect.
                if (madeleine == null)
                    return;
                madeleine.rigibody.velocity = Vector2.zero;
                madeleine.rigibody.constraints = RigidbodyConstraints2D.FreezeRotation;
                madeleine.rigibody.angularVelocity = 0f;
                madeleine.transform.eulerAngles = Vector3.zero;
                madeleine.GetComponent<CircleCollider2D>().enabled = true;
                // Unlike the player, the Npc only takes 20 damage after its physics reset.
                madeleine.registerDamage(20, false);
                break;
        }
    }
}
}
