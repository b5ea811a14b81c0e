/*
 * Holds the player's current action state in one lazily created shared instance. Callers ask
 * checkState to move to a new state: it checks a per-target whitelist or blacklist of allowed
 * source states, commits and returns true on success, or logs and returns false.
 * resetPlayerMachine returns to IDLE. The currentState setter writes the state directly, without
 * any rule.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerMachine
    {
        public enum PlayerMachineState
        {
            IDLE			= 0,
            IDLE_UP			= 1,
            APPEAR			= 2,
            REBIRTH			= 3,
            THROW			= 4,
            DAMAGE			= 5,
            ATTACK			= 6,
            USE				= 7,
            USING			= 8,
            JUMP			= 9,
            DYING			= 10,
            DOWN			= 11,
            SNIPER			= 12,
            GRAB			= 13,
            RUN				= 14,
            DASH			= 15,
            FALLING			= 16,
            WALK			= 17,
            CLIMBING        = 18
        
        }

        /// <summary>
        /// This starts as IDLE, because that is the enum's zero value.
        /// </summary>
        private PlayerMachineState _currentState;

        private static PlayerMachine _singleton;

        /// <summary>
        /// The instance is created on first access and then shared by every caller. State carries
        /// over between uses until resetPlayerMachine or the setter changes it.
        /// </summary>
        public static PlayerMachine instace
        {
            get
            {
                if (_singleton == null)
                {
                    _singleton = new PlayerMachine();
                }
                return _singleton;
            }
        }

        public void resetPlayerMachine()
        {
            _currentState = PlayerMachineState.IDLE;
        }

        /// <summary>
        /// One call both tests and applies a transition; no method tests one without committing it.
        /// </summary>
        public bool checkState(PlayerMachineState newState)
        {
            // A request for the current state is refused without a log, except for ATTACK, which
            // may repeat to chain attacks. For example, RUN to RUN returns false quietly.
            if (newState == _currentState && newState!=PlayerMachineState.ATTACK)
            {
                return false;
            }

            switch (newState)
            {
                // DYING and CLIMBING can't drop straight to IDLE. A climbing player can leave only
                // through IDLE_UP, JUMP, DAMAGE, DYING or FALLING.
                case PlayerMachineState.IDLE:
                    if (_currentState != PlayerMachineState.DYING && _currentState != PlayerMachineState.CLIMBING)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // IDLE_UP is the only idle route out of CLIMBING, because only DYING blocks it.
                case PlayerMachineState.IDLE_UP:
                    if (_currentState != PlayerMachineState.DYING)
                    {
                        _currentState = newState;
                        return true;
                    }
                
                    break;

                // The list excludes DYING, REBIRTH, CLIMBING and the other busy states, so
                // appearing can't interrupt them.
                case PlayerMachineState.APPEAR:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState ==  PlayerMachineState.DASH ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.USE ||
                        _currentState == PlayerMachineState.THROW ||
                        _currentState == PlayerMachineState.DAMAGE)
                    {
                        Debug.Log("<color=green>Si puede pasar del estado " + _currentState + " al nuevo estado APPEAR</color>"); 
                        _currentState = newState;
                        return true;
                    }
                    break;

                // REBIRTH is the normal exit from DYING. From DYING, only REBIRTH and FALLING are
                // accepted.
                case PlayerMachineState.REBIRTH:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.DASH ||
                        _currentState == PlayerMachineState.DYING)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                case PlayerMachineState.THROW:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.RUN)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // Damage is refused only while dying or reborn. DAMAGE to DAMAGE is already
                // refused by the same-state check above.
                case PlayerMachineState.DAMAGE:
                    if (_currentState != PlayerMachineState.DYING && _currentState != PlayerMachineState.REBIRTH)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // ATTACK lists itself here, matching the exception in the same-state check, so
                // repeated attacks pass.
                case PlayerMachineState.ATTACK:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.ATTACK ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.SNIPER)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // USE may follow USING, which lets the use action restart.
                case PlayerMachineState.USE:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.USING)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // USING lists itself, but the same-state check refuses it before this list is
                // reached.
                case PlayerMachineState.USING:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.USING)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                case PlayerMachineState.JUMP:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.CLIMBING)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // Only an ongoing rebirth blocks dying; every other state, including CLIMBING and
                // DAMAGE, can go to DYING.
                case PlayerMachineState.DYING:
                    if (_currentState != PlayerMachineState.REBIRTH)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // Crouching is allowed only from a standing idle. Leaving DOWN is possible through
                // RUN, IDLE, IDLE_UP, DAMAGE, DYING and FALLING.
                case PlayerMachineState.DOWN:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                case PlayerMachineState.SNIPER:
                    if (_currentState == PlayerMachineState.DAMAGE ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.IDLE)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                case PlayerMachineState.GRAB:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.DASH)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // RUN has the widest source list. It is the usual way back from one-shot actions
                // such as THROW, ATTACK, USE, APPEAR and REBIRTH.
                case PlayerMachineState.RUN:
                    if (_currentState == PlayerMachineState.USING ||
                        _currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.DOWN ||
                        _currentState == PlayerMachineState.ATTACK ||
                        _currentState == PlayerMachineState.DASH ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.APPEAR ||
                        _currentState == PlayerMachineState.DAMAGE ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.THROW ||
                        _currentState == PlayerMachineState.REBIRTH ||
                        _currentState == PlayerMachineState.FALLING ||
                        _currentState == PlayerMachineState.SNIPER ||
                        _currentState == PlayerMachineState.USE)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // ATTACK is a valid source, so a dash can cancel an attack.
                case PlayerMachineState.DASH:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.WALK ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.ATTACK)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // FALLING is accepted from any other state, DYING included, with no check at all.
                case PlayerMachineState.FALLING:
                    _currentState = newState;
                    return true;

                // Climbing starts only from running or jumping, and leaving it needs JUMP or
                // IDLE_UP (see above).
                case PlayerMachineState.CLIMBING:
                    if (_currentState == PlayerMachineState.RUN || _currentState == PlayerMachineState.JUMP )
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;


                case PlayerMachineState.WALK:
                    if (_currentState == PlayerMachineState.IDLE ||
                        _currentState == PlayerMachineState.IDLE_UP ||
                        _currentState == PlayerMachineState.RUN ||
                        _currentState == PlayerMachineState.JUMP ||
                        _currentState == PlayerMachineState.DASH ||
                        _currentState == PlayerMachineState.ATTACK ||
                        _currentState == PlayerMachineState.THROW ||
                        _currentState == PlayerMachineState.REBIRTH ||
                        _currentState == PlayerMachineState.DAMAGE ||
                        _currentState == PlayerMachineState.APPEAR)
                    {
                        _currentState = newState;
                        return true;
                    }
                    break;

                // Every named state has its own case, so this is reached only for a value cast
                // outside the enum. It then also hits the refusal log below.
                default:
                    Debug.Log("Estado incorrecto " + newState.ToString());
                    break;
            }

            // Each refused transition ends here except the quiet same-state refusal.
            Debug.Log("<color=red> No puede pasar el estado " + _currentState + " al nuevo estado: " + newState + "</color>"); 
            return false;
        }

        public PlayerMachineState currentState
        {
            get { return _currentState; }
            // The setter skips every rule in checkState, so any state, DYING included, can be
            // forced.
            set { _currentState = value; }
        }
    }
}
