/*
 * Damages the player during a ray animation if the player entered the ray's attack trigger before
 * the impact event. The collider callback records the player's entry and caches the Player
 * component. The "impactRay1" animation trigger applies the damage. The completion events either
 * hide the ray and clear the detection for reuse, or destroy the ray.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WitterRay : MonoBehaviour
    {
        public ColliderEventsController attack;

        private AnimationEventsController _animationEvents;
        private bool _playerDetected;
        private Player _player;
        // Use this for initialization
        void Start()
        {
            attack.triggerEventHandler = sensorTriggerEventAttack;
            _animationEvents = GetComponentInChildren<AnimationEventsController>();
            _animationEvents.initialize(animationCompleteEvent, animationTriggerHandler);
        }

        public void reset()
        {
            _playerDetected = false;

        }

        void sensorTriggerEventAttack(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
        {
            // Only entries count: leaving the trigger does not clear _playerDetected, which only
            // reset and autoDeactive clear.
            if (onEnter && hitObject.tag == "Player")
            {
                if (_player == null)
                {
                    _player = hitObject.GetComponentInParent<Player>();
                }

                _playerDetected = true;
            }
        }

        private void animationCompleteEvent(string animName)
        {
            switch (animName)
            {
                case "completeRay1":
                    autoDeactive();
                    break;
                case "completeRay2":
                    autoDestroy();
                    break;
            }
        }

        private void animationTriggerHandler(string animName, int index)
        {
            switch (animName)
            {
                case "impactRay1":
                    if (_playerDetected)
                    {
                        // _player is non-null here, because _playerDetected becomes true only
                        // after the first entry has cached it. The player takes 20 neutral damage.
                        _player.showDamage(WordEntity.Element.NEUTRAL, 20, true);
                    }                    break;
                case "impactRay2":
                    break;              
            }
        }

        private void autoDeactive()
        {
            _playerDetected = false;
            gameObject.SetActive(false);
        }

        private void autoDestroy()
        {
            Destroy(gameObject);
        }
    }
}
