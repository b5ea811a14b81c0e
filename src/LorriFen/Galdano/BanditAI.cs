/*
 * Controls a bandit enemy that can hand its behaviour over to another MobAI component on the same
 * GameObject and later take it back. On initialize the bandit reads the level's
 * MineLvl2Controller: if the player has no ruby, it disables itself, enables the other MobAI and
 * asks the entity to swap to it, carrying over the current state. swapIntelligenceToBanditAI
 * reverses this and finalizes the MobAI. While the bandit is in control, idleState attacks, turns
 * toward the player or starts a chase after a set delay. The kill methods record which mine
 * machine killed it and pick a dying substate.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BanditAI : VikingAI
    {
        /// <summary>
        /// Set by the three kill methods just before DYING is proposed; nothing in this class
        /// clears it.
        /// </summary>
        public ArtifactMineLevel2AI.MachineID killedByMachine { get; private set; }

        [SerializeField]
        private float _delayBeforeChase;
        /// <summary>
        /// Time.time when the current chase wait began, or -1 when no wait is running.
        /// </summary>
        private float _timeStartingIdle;

        /// <summary>
        /// The first BanditAI on this GameObject, found in Awake; it is enabled or disabled during
        /// swaps.
        /// </summary>
        protected BanditAI _banditAI;
        /// <summary>
        /// The first MobAI on the GameObject that is not a BanditAI; it stays null if there is no
        /// such component.
        /// </summary>
        protected MobAI _mobAI;
        /// <summary>
        /// When true, initialize hands control to the MobAI; initializeExternalReference overwrites
        /// it on every initialize.
        /// </summary>
        protected bool _swapToMobAI = true;

        protected override void Awake()
        {
            base.Awake();

            _banditAI = gameObject.GetComponent<BanditAI>();
            MobAI[] components = gameObject.GetComponents<MobAI>();
            for (int i = 0; i < components.Length; i++)
            {
                // BanditAI instances among the MobAI components are skipped, and the loop keeps
                // the first other one.
                if (components[i] is BanditAI == false)
                {
                    _mobAI = components[i];
                    break;
                }
            }
        }

        public override void initialize()
        {
            Debug.Log("<color=purple>BanditAI.initialize</color>");
            // Clears any wait left from the previous life, so the first idle frame starts a fresh
            // chase delay.
            _timeStartingIdle = -1;
            base.initialize();
            // Runs before the swap check, so the flag reflects the current level's ruby state.
            initializeExternalReference();
            if (_swapToMobAI)
            {
                swapIntelligenceToMobAI();
            }
        }
        protected virtual void initializeExternalReference()
        {
            // The flag becomes the inverse of playerHasRuby, so the mob behaviour takes over only
            // while the player has no ruby.
            _swapToMobAI = !_entity.level.GetComponent<MineLvl2Controller>().playerHasRuby;
        }

        public override void initialize(WordEntityState initialState, int initialSubstate)
        {
            base.initialize(initialState, initialSubstate);
            // The life bar stays hidden while appearing and is shown for any other starting state.
            if (initialState != WordEntityState.APPEAR)
            {
                _lifeBar.show(true);
            }
            else
            {
                _lifeBar.show(false);
            }
        }

        public override void finalize()
        {
            base.finalize();
            Debug.Log("<color=purple>BanditAI - FINALIZE - SWAPTOMOBAI = TRUE</color>");
            // Puts the flag back to its default for the next cycle.
            _swapToMobAI = true;
        }

        protected void swapIntelligenceToMobAI()
        {
            Debug.Log("<color=magenta>--- swapIntelligenceToMobAI ---</color>");
            _banditAI.enabled = false;
            _mobAI.enabled = true;
            // Passes the bandit's current FSM state with substate 0, so the MobAI resumes from the
            // same state.
            _entity.swapAI(_mobAI, _statesMachine.currentState, 0);
        }

        public void swapIntelligenceToBanditAI()
        {
            Debug.Log("<color=magenta>--- swapIntelligenceToBanditAI ---</color>");
            // Before initialization only the flag is cleared, and no component is swapped.
            if (_initialized == false)
            {
                _swapToMobAI = false;
                return;
            }
            // The flag is held false while swapAI runs and set back to true once it returns; the
            // MobAI is disabled and finalized only after the bandit has taken over its state.
            _swapToMobAI = false;
            _banditAI.enabled = true;
            _entity.swapAI(_banditAI, _mobAI.currentState, 0);
            _swapToMobAI = true;
            _mobAI.enabled = false;
            _mobAI.finalize();
        }

        protected override void idleState()
        {
            // No decision is made while the player is dying.
            if (_entity.level.levelsManager.player.inDyingProcess == true)
            {
                return;
            }
            if(_perception.playerInAttackZone && restTimeCompleted())
            {
                proposeNextState(WordEntityState.ATTACK);
            }
            else if(_currentLine > _player.currentLine && _movement.currentDirection > 0)
            {
                proposeNextState(WordEntityState.TURN);
            }
            else if (_currentLine < _player.currentLine && _movement.currentDirection < 0)
            {
                proposeNextState(WordEntityState.TURN);
            }
            else if(_currentLine == _player.currentLine && (transform.position.x > _player.transform.position.x) && _movement.currentDirection > 0)
            {
                proposeNextState(WordEntityState.TURN);
            }
            else if(_currentLine == _player.currentLine && (transform.position.x < _player.transform.position.x) && _movement.currentDirection < 0)
            {
                proposeNextState(WordEntityState.TURN);
            }
            else
            {
                // The wait starts on the first frame that reaches this branch. It is not reset
                // when an attack or turn branch fires, so an earlier wait keeps counting. Example:
                // delay 2 and start 10.0 propose CHASE on the first frame after 12.0, then reset
                // the timer to -1.
                if (_timeStartingIdle == -1)
                {
                    _timeStartingIdle = Time.time;
                    Debug.Log("name: " + name + " - _timeStarting: " + _timeStartingIdle);
                }
                if (Time.time > _timeStartingIdle + _delayBeforeChase)
                {
                    proposeNextState(WordEntityState.CHASE);
                    _timeStartingIdle = -1;
                    Debug.Log("name: " + name + " - Time.time: " + Time.time + " - comienza el chase.");
                }
            }
        }

        /// <summary>
        /// The crusher, disolver and polisher map to DYING substates 1, 2 and 3.
        /// </summary>
        public void killWithCrusher()
        {
            killedByMachine = ArtifactMineLevel2AI.MachineID.CRUSHER;
            proposeNextState(WordEntityState.DYING, 1);
        }
        public void killWithDisolver()
        {
            killedByMachine = ArtifactMineLevel2AI.MachineID.DISOLVER;
            proposeNextState(WordEntityState.DYING, 2);
        }
        public void killWithPolisher()
        {
            killedByMachine = ArtifactMineLevel2AI.MachineID.POLISHER;
            proposeNextState(WordEntityState.DYING, 3);
        }
    }
}
