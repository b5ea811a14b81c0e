/*
 * Acts as the front for a player made of sibling components: the state machine, movement,
 * animations and sounds. initialize activates the object, starts the parts in order, links
 * animation sound events to the sound component and then hands all of them to the state machine.
 * finalize shuts them down and deactivates the object. The remaining public methods pass calls on
 * to the state machine or movement.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    public class PlayerMadeleine : MonoBehaviour
    {
        [SerializeField]
        private int _life = 0;
        private PlayerMadeleineFSM _fsm;
        private PlayerMadeleineMovement _movement;
        private WordEntityAnimations _animations;
        private WordEntitySounds _sounds;
        private Control _control;
        private WordsLevel _level;

        void Awake()
        {
            _fsm = GetComponent<PlayerMadeleineFSM>();
            _movement = GetComponent<PlayerMadeleineMovement>();
            _animations = GetComponent<WordEntityAnimations>();
            _sounds = GetComponent<WordEntitySounds>();
            _control = new Control();
        }

        public void initialize(WordsLevel level)
        {
            Debug.Log("<color=magenta>PlayerMadeleine.initialize</color>");

            // The control category is set only when a game controller exists and its pause HUD is
            // hidden. Starting while paused leaves the category unchanged.
            if (GameController.instance != null && !GameController.instance.globalEvents.hudPause.activeSelf)
            {
                _control.setCategory(CategoryControl.Category.Default);
            }
            gameObject.SetActive(true);
            _level = level;
            _movement.initialize();
            _animations.initialize();
            _sounds.initialize();
            // The sound handler is hooked up before the state machine starts, so events from its
            // first animation already reach the sound component.
            _animations.registerEventSoundHandler(_sounds.playSoundByEvent);
            _fsm.initialize(this, _movement, _animations, _sounds, _control,_life);
        }

        /// <summary>
        /// The state machine stops first, before the parts it drives. The object is deactivated
        /// last.
        /// </summary>
        public void finalize()
        {
            Debug.Log("<color=magenta>PlayerMadeleine.finalize</color>");
            _fsm.finalize();
            _movement.finalize();
            _animations.finalize();
            _sounds.finalize();
            gameObject.SetActive(false);
        }

        public void registerDamage(int damage, bool damageVampire = false)
        {
            Debug.Log("main - damage: " + damage);
            _fsm.registerDamage(damage,damageVampire);
        }

        public void enableControlling(bool value)
        {
            _fsm.enableControlling(value);
        }

        public void setMovementMultiplierTo_0()
        {
            _movement.setMovementMultiplierTo_0();
        }

        public void setMovementMultiplierTo_1()
        {
            _movement.setMovementMultiplierTo_1();
        }

        public void registerActionZone(IActionZone actionZone)
        {
            _fsm.registerActionZone(actionZone);
        }

        public void unregisterActionZone()
        {
            _fsm.unregisterActionZone();
        }

        /// <summary>
        /// _level is set only by initialize, so this needs initialize to have run first.
        /// </summary>
        public void restartLevel()
        {
            _level.levelsManager.restartLevel();
        }

        public bool isMovingLeft
        {
            get { return _movement.isMovingLeft; }
        }

        public bool isMovingRight
        {
            get { return _movement.isMovingRight; }
        }

        public bool isDead()
        {
            // Zero or below counts as dead. For example, 3 life taking 5 damage ends at -2 and
            // reads as dead, if the state machine subtracts without a floor.
            return _fsm.currentLife <= 0 ? true : false;
        }

        public int life
        {
            // This returns the configured starting value, not the current life; isDead reads the
            // state machine's life.
            get { return _life; }
        }

        public bool isReadySwitch
        {
            get { return _fsm.isReadySwitch;  }
        }

        public void showTutorial(bool show)
        {
            _fsm.showTutorial(show);
        }

    }
}
