/*
 * Catches an object landing in a minecart's bottom. On any collision it reparents the object under
 * animParent, stops its physics simulation, asks the parent MinecartLvl1AI to activate its ruby
 * sensor and sets isRubyInside. MineLevel1DoorController reads that flag, which stays true until
 * resetRubyInsideFlag.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;

    public class MinecartBottom : MonoBehaviour
    {
        public Transform animParent;
        private MinecartLvl1AI _cartMine;

        public bool isRubyInside { get; private set; }

        private void Start()
        {
            _cartMine = GetComponentInParent<MinecartLvl1AI>();
            isRubyInside = false;
        }

        private void OnCollisionEnter2D(Collision2D col)
        {
            Debug.Log("Minecart Bottom Detect");
            // Any colliding object is taken in; under animParent it follows the cart's animation
            // instead of physics.
            col.transform.parent = animParent;
            col.transform.GetComponent<Rigidbody2D>().simulated = false;
            _cartMine.activateSensorByRuby();
            isRubyInside = true;
        }

        public void resetRubyInsideFlag()
        {
            isRubyInside = false;
        }
    }
}
