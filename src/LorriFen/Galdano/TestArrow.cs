/*
 * Drives a test arrow. It spins slightly, falls under a heavy extra gravity force, and destroys
 * itself three seconds after Start. Its first collision either kills a crossbow soldier or deals
 * one point of damage to the player, and then the arrow is deactivated.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TestArrow : MonoBehaviour
    {
        private Rigidbody _rigidbody;
        private CameraWordsLevel _camera;
        private bool _doDamage;

        public TestArrow()
        {
        }

        void Start()
        {
            _rigidbody = GetComponent<Rigidbody>();

            Invoke("endArrowLifetime", 3f);
            _rigidbody.angularVelocity = transform.right * 0.5f;
            _doDamage = true;
        }

        void endArrowLifetime()
        {
            DestroyImmediate(gameObject);
        }
        void FixedUpdate()
        {
            // The force is gravity times mass times 99, which gives an extra acceleration of 99 g
            // whatever the mass.
            _rigidbody.AddForce(99f * Physics.gravity * _rigidbody.mass);
        }

        void OnCollisionEnter(Collision collision)
        {
            Debug.Log("COLISION DE FLECHA CON: " + collision.gameObject.tag);
            // Only the first collision counts: the flag is cleared before the tag is checked, even
            // when the tag matches neither case.
            if (_doDamage == false)
                return;
            _doDamage = false;

            if (collision.gameObject.tag == "WordEntity") {
                collision.gameObject.GetComponentInParent<TestCrossbowSoldier>().killWithProjectile();
                gameObject.SetActive(false);
            }
            else
                if (collision.gameObject.tag == "Player") {
                Player player = collision.gameObject.GetComponentInParent<Player>();
                player.showDamage(WordEntity.Element.NEUTRAL, 1, true);
                gameObject.SetActive(false);
            }
        }
    }
}
