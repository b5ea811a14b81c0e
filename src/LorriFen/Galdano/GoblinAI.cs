/*
 * Runs a goblin that moves through three stages on element hits: DARK turns a normal goblin into
 * tar, FIRE turns tar into fire, and WATER puts out a fire goblin and proposes DEAD. Only a hit
 * that advances the stage deals damage. A normal goblin attacks nearby players, while a fire
 * goblin burns players in its attack zone. Otherwise the fire goblin moves toward positive x until
 * sensor 2 touches a Word, which shows _cameraBomb, kills the player and restarts the level after
 * 1.5 seconds. initialize restores the normal stage and the scenery that the explosion hides.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class GoblinAI : MobAI
    {

        /// <summary>
        /// Stage flags: at most one is true, and after a WATER hit none is.
        /// </summary>
        bool _normalGoblin = true;
        bool _tarGoblin = false;
        bool _fireGoblin = false;
        /// <summary>
        /// Set only by a stage-advancing hit; while it is false, the hit changes nothing further.
        /// </summary>
        bool _canDoDamage = false;
        /// <summary>
        /// Keeps idleState from starting moveToWord more than once.
        /// </summary>
        bool _startCor = false;
        /// <summary>
        /// Loop condition of moveToWord, cleared when the Word is reached.
        /// </summary>
        bool _catchWord = true;
        float _dis;
        /// <summary>
        /// Speed factor for the run toward the Word, set per language in initialize.
        /// </summary>
        public float velBurned;
        GameObject _cameraBomb;
        public WordEntitySounds _extraSoundExtinguishire;
        static Dictionary<string, int> pj;

        protected override void initializeFSM()
        {
            _statesMachine = new GoblinFSM(_entity, this, _animations, _movement, _sounds);
        }


        protected override void Awake()
        {
            base.Awake();
            _entity.sensor[2].triggerEventHandler = catchWord;
            // Finds the ScenaryEntity under the main camera even if it is inactive, and hides it
            // until the Word is caught.
            _cameraBomb = Camera.main.GetComponentInChildren<ScenaryEntity>(true).gameObject;
            _cameraBomb.SetActive(false);
        }


        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity = null)
        {
            _canDoDamage = false;
            switch (element)
            {
                case WordEntity.Element.DARK:
                    if (_normalGoblin)
                    {
                        // The tar goblin enters IDLE substate 1, the same substate its hurt
                        // animation returns to.
                        proposeNextState(WordEntityState.IDLE, 1);
                        _canDoDamage = true;
                        _normalGoblin = false;
                        _tarGoblin = true;
                    }
                    break;
                case WordEntity.Element.FIRE:
                    if (_tarGoblin)
                    {
                        _canDoDamage = true;
                        _tarGoblin = false;
                        _fireGoblin = true;
                        // The fire goblin's effector moves from x -0.81 to 0.61; initialize moves
                        // it back.
                        _entity.effector[0].gameObject.transform.localPosition = new Vector3(0.61f, 0.8f, 0);
                    }
                    break;
                case WordEntity.Element.WATER:
                    if (_fireGoblin)
                    {
                        Debug.Log("<color=blue>Va a realizar daño de tipo WATER</color>");
                        _canDoDamage = true;
                        _fireGoblin = false;
                        // Stopping coroutines ends moveToWord, so the extinguished goblin no
                        // longer runs at the Word.
                        StopAllCoroutines();
                        proposeNextState(WordEntityState.DEAD);
                        if (_extraSoundExtinguishire != null)
                        {
                            _extraSoundExtinguishire.play(WordEntityState.APPEAR, 0);
                        }
                    }
                    break;
                default:
                    Debug.Log("No se encontro tipo de daño.");
                    break;
            }
            if (!_canDoDamage)
            {
                return;
            }
            // For example, a tar goblin with 10 hit points hit for 3 proposes HURT 2 and drops to
            // 7; damage and word color are applied only if the FSM accepts HURT. After WATER
            // neither stage flag is set, so a surviving hit changes no hit points and only a
            // lethal one proposes DYING.
            if (_entity.hitPoints - points > 0)
            {
                if (_tarGoblin)
                {
                    if (proposeNextState(WordEntityState.HURT, 2))
                    {
                        if (_changeColorWord != null)
                        {
                            _changeColorWord.updateDamageMobWord(points);
                        }
                        _entity.modifyHitPoints(-points);
                    }
                }
                if (_fireGoblin)
                {
                    if (proposeNextState(WordEntityState.HURT, 1))
                    {
                        if (_changeColorWord != null)
                        {
                            _changeColorWord.updateDamageMobWord(points);
                        }
                        _entity.modifyHitPoints(-points);
                    }

                }
            }
            else
            {
                // A lethal hit proposes DYING substate 1 for NEUTRAL and substate 2 for any other
                // element.
                if (proposeNextState(WordEntityState.DYING, element == WordEntity.Element.NEUTRAL ? 1 : 2))
                {
                    _entity.modifyHitPoints(-points);
                    if (_changeColorWord != null)
                    {
                        _changeColorWord.updateDamageMobWord(points);
                    }
                }
            }
        }


        public override void initialize()
        {
            base.initialize();
            StopAllCoroutines();
            _normalGoblin = true;
            _tarGoblin = false;
            _fireGoblin = false;
            _canDoDamage = false;
            _startCor = false;
            _catchWord = true;

            _entity.level.scenaryEntity[0].gameObject.SetActive(true);
            _entity.effector[0].gameObject.transform.localPosition = new Vector3(-0.81f, 0.8f, 0);
            switch (_entity.level.language)
            {
                case GameController.LanguageGame.eng:
                case GameController.LanguageGame.rus:
                    // English, Russian and unlisted languages use 7; Spanish uses 8.
                    velBurned = 7;
                    break;
                case GameController.LanguageGame.spa:
                    velBurned = 8;
                    break;
                default:
                    velBurned = 7;
                    break;
            }
        }


        protected override void animationCompletedEvent(string animationName)
        {
            _animationCompletedName = animationName;
            switch (animationName)
            {
                case "appear":
                case "attack":
                case "turn":
                    proposeNextState(WordEntityState.IDLE);
                    break;
                case "hurt":
                    // Each stage returns to its own idle substate after its hurt animation: tar to
                    // 1 and fire to 2.
                    if (_tarGoblin)
                    {
                        proposeNextState(WordEntityState.IDLE, 1);
                    }
                    break;
                case "hurt_1":
                    if (_fireGoblin)
                    {
                        proposeNextState(WordEntityState.IDLE, 2);
                    }
                    break;
                case "dying_2":
                    Debug.Log("Entro a dying 2");
                    proposeNextState(WordEntityState.DEAD, 1);
                    break;
                case "dying":
                    Debug.Log("Entro a dying");
                    proposeNextState(WordEntityState.DEAD, 1);
                    break;
                default:
                    break;
            }
        }


        protected override void registerDamageToTargets()
        {
            // Runs once per detected player. In the fire stage each player takes 100 FIRE damage;
            // otherwise the base method is called once per player, so with two players it runs
            // twice.
            for (int i = 0; i < _detectedPlayers.Count; i++)
            {
                if (_fireGoblin)
                {
                    _detectedPlayers[i].showDamage(WordEntity.Element.FIRE, 100, true);
                }
                else
                {
                    base.registerDamageToTargets();
                }
            }
        }


        protected override void idleState()
        {
            // Idle behaviour differs by stage, and a tar goblin does nothing while idle.
            if (_normalGoblin)
            {
                // A normal goblin stops attacking once the player is dying.
                if(_entity.level.levelsManager.player.inDyingProcess)
                {
                    return;
                }
                if (_perception.playerIsNear && _perception.playerInAttackZone)
                {
                    if (restTimeCompleted())
                    {
                        proposeNextState(WordEntityState.ATTACK);
                    }
                    return;
                }
                return;
            }

            if (_fireGoblin)
            {
                if (_perception.playerIsNear && _perception.playerInAttackZone)
                {
                    if (restTimeCompleted())
                    {
                        // The fire goblin damages players directly once its rest time is complete,
                        // without entering ATTACK.
                        for (int i = 0; i < _detectedPlayers.Count; i++)
                        {
                            _detectedPlayers[i].showDamage(WordEntity.Element.FIRE, 100, true);
                        }
                    }
                    return;
                }

                if (_startCor)
                {
                    return;
                }
                _startCor = true;

                StartCoroutine(moveToWord());
                return;
            }
        }


        IEnumerator moveToWord()
        {
            while (_catchWord)
            {
                // Moves by velBurned × 2.7 units per second along x. With velBurned at 7 that is
                // 18.9 units per second, or about 0.38 units in a 0.02-second frame.
                _dis = transform.position.x + velBurned * 2.7f * Time.deltaTime;
                transform.position = new Vector2(_dis, transform.position.y);
                yield return new WaitForEndOfFrame();
            }
        }


        void catchWord(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {

            if (onEnter)
            {
                if (hitObject.tag == "Word")
                {
                    Debug.Log("Entro en catchWord....");
                    _catchWord = false;
                    // On reaching the Word it shakes the camera and swaps scenery entity 0 for
                    // _cameraBomb, playing its Attack animation and sound. It then gives the
                    // player 100 FIRE damage, proposes DEAD 1 and restarts the level 1.5 seconds
                    // later.
                    Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(25, 25, 1.5f, 0.1f);
                    _entity.level.scenaryEntity[0].gameObject.SetActive(false);
                    _cameraBomb.SetActive(true);
                    _cameraBomb.GetComponent<IndependentSound>().initSound();
                    _cameraBomb.GetComponent<Animator>().enabled = true;
                    _cameraBomb.GetComponent<Animator>().Play("Attack");
                    _entity.level.levelsManager.player.showDamage(WordEntity.Element.FIRE, 100, true);
                    proposeNextState(WordEntityState.DEAD, 1);
                    Invoke("resetLevel", 1.5f);
                }
            }
        }


        void resetLevel()
        {
            // Hides _cameraBomb before restarting the level through the word's levels manager.
            _cameraBomb.SetActive(false);
            _entity.word.level.levelsManager.restartLevel();
        }

    }
}
