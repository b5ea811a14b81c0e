/*
 * A guard that blocks passage with its BoxCollider2D and attacks a player who enters its attack
 * sensor without access. The detection sensor grants access, and disables the block, only when the
 * player enters it wearing GREEN; any exit restores the block and revokes access. An attack plays
 * "Attack" and a random sound. The animation's trigger event deals damage if the player is still
 * in range, and on completion the attack loops while the player stays in range and alive,
 * otherwise the guard idles. initialize wires both sensors and the animation events.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;

    public class GuardTailor : ScenaryEntity
    {
        public int damage;
        public ColliderEventsController sensor;
        public ColliderEventsController attack;

        private BoxCollider2D _block;

        private bool _accessGranted;
        private bool _playerInAttack;

        private GenericAudioController _audio;

        public override void initialize(WordsLevel level)
        {
            base.initialize(level);
            _block = GetComponent<BoxCollider2D>();
            // The clothing color is checked only on enter, so changing color inside the sensor
            // does not change access.
            sensor.triggerEventHandler = detectPlayer;
            _animationEvents.initialize(guardCompleteHandler, guardTriggerHandler);
            attack.triggerEventHandler = attackSensorActivated;
            _audio = GetComponent<GenericAudioController>();
        }

        private void guardCompleteHandler(string animationName)
        {
            switch (animationName)
            {
                case "attack":
                    if (_playerInAttack == true && _player.isLive == true)
                        _animator.Play("Attack", 0, 0);
                    else
                        _animator.Play("Idle");
                    break;
            }
        }

        private void guardTriggerHandler(string animationName, int eventId)
        {
            switch (animationName)
            {
                case "attack":
                    // Damage is timed to the animation event rather than to sensor entry, so a
                    // player who leaves before it takes none.
                    damagePlayer();
                    break;
            }
        }

        private void detectPlayer(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (onEnter == true)
            {
                if (hitObject.tag == "Player" && _player.toPlayerTailor().getCurrentColor() == ColorsClothes.GREEN)
                {
                    _block.enabled = false;
                    _accessGranted = true;
                }
            }
            else
            {
                if (hitObject.tag == "Player")
                {
                    _block.enabled = true;
                    _accessGranted = false;
                }
            }
        }

        private void attackSensorActivated(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (onEnter == true)
            {
                // Sensor order matters: reaching the attack sensor before the detection sensor has
                // granted access triggers an attack.
                if (hitObject.tag == "Player" && _accessGranted == false)
                {
                    _playerInAttack = true;
                    _animator.Play("Attack", 0, 0);
                    // Integer range picks sound 0, 1 or 2.
                    _audio.playSound(Random.Range(0, 3));
                }
            }
            else
            {
                if (hitObject.tag == "Player")
                {
                    _playerInAttack = false;
                }
            }
        }

        private void damagePlayer()
        {
            if (_playerInAttack == true)
            {
                _player.showDamage(WordEntity.Element.NEUTRAL, damage, true);
            }
        }
    }
}
