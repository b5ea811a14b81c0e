/*
 * Sets up a minecart-style player for a level by collecting its existing parts and attaching fresh
 * behaviour components, with a flag so the setup runs once. Movement is then limited to running
 * and sniper mode starts disabled. Walk sounds are wired to the animator's events, and a step
 * counter is added next to the animator. The component also subscribes to the pause event.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerJelenaLevel : PlayerMinecart
    {
        protected override void Awake()
        {
            // Repeating the setup would attach a second copy of every AddComponent behaviour, so a
            // later Awake returns at once.
            if (_isLoadedAwake)
                return;

            _control = new Control();

            _rigi = GetComponent<Rigidbody2D>();
            _flip = gameObject.AddComponent<Flip>();
            oi = GetComponentInChildren<Animator>();
            _playerDash = gameObject.AddComponent<PlayerDash>();
            _playerAppear = gameObject.AddComponent<PlayerAppearJelena>();
            _playerThrow = gameObject.AddComponent<PlayerThrow>();
            _playerRebirth = gameObject.AddComponent<PlayerRebirth>();
            _playerDamage = gameObject.AddComponent<PlayerDamageMinecart>();
            _playerDown = gameObject.AddComponent<PlayerDown>();
            _playerAttack = gameObject.AddComponent<PlayerAttack>();
            _processButtons = GetComponentInChildren<ProcessButtons>();
            _playerMovement = gameObject.AddComponent<PlayerMovementMinecart>();
            _playerJump = gameObject.AddComponent<PlayerJump>();
            _playerDying = gameObject.AddComponent<PlayerDying>();
            _sniperMode = gameObject.AddComponent<PlayerSniperMode>();
            _detectCollision = GetComponentInChildren<DetectCollision>();
            // The state manager goes on the animator's object, not on the player root, so code
            // that looks it up on the player itself won't find it.
            _animationManager = oi.gameObject.AddComponent<StateManager>();
            _handCollision = GetComponentInChildren<HandCollision>();
            _physicCollider = GetComponent<CircleCollider2D>();
            _soundControllerEntity = GetComponent<WordEntitySounds>();
            _animationItem = GetComponentInChildren<AnimationTakeItem>();
            // The flag is set before the configuration below. Everything after it still runs only
            // on this first pass.
            _isLoadedAwake = true;

            _playerMovement.onlyRun = true;
            _sniperMode.enabled = false;
            oi.GetComponent<AnimationEventsController>().initializeSoundEvents(enterToPlaySoundWalk);
            oi.gameObject.AddComponent<PlayerCountSteps>();
            // This is a static event, so it keeps a reference to this object, and the guard above
            // means it is added once.
            MenuActions.PauseEvent += pauseActivated;
        }
    }
}
