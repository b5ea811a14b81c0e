using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// This class is on charge of manager the Craw Throw animation for the player
    /// and also handles the trowable Object mechanic.
    /// </summary>
    public class PlayerThrow : MonoBehaviour
    {

        /// <summary>
        /// Raised with the current hand item when the throw actually launches it. The argument may
        /// be null.
        /// </summary>
        public event entityEventDelegate throwEvent;

        private PlayerBase _player;
        private Control _control;
        private WordEntitySounds _soundController;

        // Use this for initialization
        void Start()
        {
            _player = this.GetComponent<PlayerBase>();
            _soundController = this.GetComponent<WordEntitySounds>();

            _control = new Control();
        }


        void Update()
        {

            // Button 2 starts the throw animation. The launch itself happens later, through
            // throwItem.
            _control.detectButtonDown(2, showThrow);

        }


        /// <summary>
        /// Animation and parameters that initialice Crow Throw .
        /// </summary>
        private void showThrow(string message)
        {
           
            // Items that cannot be launched are ignored, so there is no throw animation with an
            // empty or fixed item.
            if (_player.currentHandItem == null || !_player.currentHandItem.canBeLaunched)
            {
                return;
            }

            // The player state machine can refuse the throw. In that case nothing is locked.
            if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.THROW))
            {
                return;
            }

            _soundController.play(WordEntityState.THROW);

            _player.isThrow = true;

            // Movement, flip, crouch and attack are locked here and are unlocked only in
            // completedThrow, when the animation finishes.
            _player.activeMovement(false);
            _player.activeFlip(false);
            _player.activeDown(false);
            _player.activeAttack(false);

            _player.animationManager.play("Throw", completedThrow);
           
        }


        /// <summary>
        /// Execute when animation reach event point throw and lunch it.
        /// </summary>
        public void throwItem()
        {
          
            // A child under the hand is used to mean that something is held. The sniper mode is
            // turned off before the launch.
            if (_player.hand.transform.childCount > 0)
            {
                _player.activateSniper(false);

                // The horizontal force of 500 follows facing through the sign of localScale.x,
                // with a fixed upward force of 100. The spin is between -360 and -720 multiplied
                // by that same sign.
                Vector2 forceObject = new Vector2(500*  Mathf.Sign(transform.localScale.x),  100f);
                float angularForceObject = Mathf.Sign(transform.localScale.x) * Random.Range(-360, -720);

                if (_player.currentHandItem!=null)
                {
                    _player.currentHandItem.startLaunchSettings(forceObject, angularForceObject);
                }

                if (throwEvent != null)
                    throwEvent(_player.currentHandItem);
            }
           

        }


        /// <summary>
        /// Execute when the animation is compleate and restart all animation states.
        /// </summary>
        private void completedThrow(string name)
        {
           
            // This clears any collision block set during the throw, so the player can walk away
            // from a wall afterward.
            _player.detectCollision.stopMovement = false;
            _player.isThrow = false;
            _player.activeMovement(true);
            _player.activeFlip(true);
            _player.activeDown(true);
            _player.activeAttack(true);

            // this condition is mandatory for dying feature and shuold not be deleted
            if(_player.isDying && _player.health <1)
            {
                _player.showDying(true);
               
            }
        }
    }
}
