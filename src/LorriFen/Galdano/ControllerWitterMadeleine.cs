/*
 * Runs a cooperative level with two characters: the player from the levels manager and Madeleine.
 * Awake hooks the level's initialize and finalize events and two final-zone trigger callbacks.
 * Initialize resets the arrival flags, sets up the cooperative switcher, attaches a move line to
 * each character, makes the listed words glow, moves two entities under the second word line and
 * places both characters at their start points. Each final zone sets its own flag when a
 * "Player"-tagged object enters it. When both flags are set, the next level is activated once.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class ControllerWitterMadeleine : MonoBehaviour
    {
        public MoveLineByEntity moveLineHaimrik;
        public MoveLineByEntity moveLineMadeleine;
        
        public PlayerMadeleine madeleine;

        public Word soldierMadeleine;
        public Word hole;

        public List<Word> listWordToShow;

        public ColliderEventsController _madeleineFinal;
        public ColliderEventsController _witterFinal;

        public Transform initPosMadeleine;
        public Transform initPosPlayer;

        private PlayerBase _playerBase;

        private WordsLevel _level;
        private WordsLevelsManager _levelManager;

        private bool _madeleineReachFinal;
        private bool _witterReachFinal;
        private bool _levelEndActivated;

        private SwitchCooperativePlayers _coop;

        private void Awake()
        {
            // The WordsLevel and SwitchCooperativePlayers components must sit on this same
            // GameObject.
            _level = GetComponent<WordsLevel>();
            Debug.Log("<color=blue> AWAKE ControllerWitterMadeleine </color>");
            _levelManager = WordsLevelsManager.getInstance();
            _level.initializeEvent += initialize;
            _level.finalizeEvent += finalice;
            _playerBase = _levelManager.player.GetComponent<PlayerBase>();
            // These are assignments, not subscriptions, so they replace any handler already on
            // those controllers.
            _madeleineFinal.triggerEventHandler = madeleineReachFinal;
            _witterFinal.triggerEventHandler = witterReachFinal;
            _coop = GetComponent<SwitchCooperativePlayers>();
            // Any Madeleine assigned in the inspector is replaced by the first PlayerMadeleine
            // found in the scene.
            madeleine = FindObjectOfType<PlayerMadeleine>();
            Debug.Log("<color=yellow>ControllerWitterMadeleine Awake-> " + madeleine + "</color>");
        }

        public void initialize(WordsLevel level)
        {
            Debug.Log("<color=blue> initialize ControllerWitterMadeleine </color>");
            // The flags are cleared on every initialize, so after a restart both characters have
            // to arrive again.
            _coop.initialize(_playerBase, madeleine);
            _madeleineReachFinal = false;
            _witterReachFinal = false;
            _levelEndActivated = false;
            madeleine.initialize(_level);
            moveLineMadeleine.setEntity(madeleine.gameObject);
            moveLineMadeleine.setMoveLine(true);
            moveLineHaimrik.setEntity(_playerBase.gameObject);
            moveLineHaimrik.setMoveLine(true);
            for (int i = 0; i < listWordToShow.Count; i++)
            {
                listWordToShow[i].effects.showGlowingEffect(true, 0f);
            }
            // Indexes wordlines[1], so the level needs at least two word lines. The soldier and
            // the hole then move along with that line.
            soldierMadeleine.entitiesData[0].entity.transform.parent = level.wordlines[1].transform;
            hole.entitiesData[0].entity.transform.parent = level.wordlines[1].transform;
            _playerBase.transform.position = initPosPlayer.position;
            madeleine.transform.position = initPosMadeleine.position;
        }

        public void finalice(WordsLevel level)
        {
            madeleine.finalize();
            moveLineMadeleine.reset();
            moveLineHaimrik.reset();
        }

        private void madeleineReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            // Only entries count; exits from the zone are ignored.
            if (!onEnter)
                return;
            Debug.Log("<color=red>madeleineReachFinal</color>");
            // Each zone checks only for the "Player" tag, so which character arrived is known from
            // the zone that fired, not from the object.
            if (hitObject.tag == "Player")
            {
                _madeleineReachFinal = true;
                validateLevelAchievedConditions();
            }
        }

        private void witterReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            if (!onEnter)
                return;
            Debug.Log("<color=red>witterReachFinal</color>");
            if (hitObject.tag == "Player")
            {
                _witterReachFinal = true;
                validateLevelAchievedConditions();
            }
        }

        private void validateLevelAchievedConditions()
        {
            // Once the next level has been requested, later triggers do nothing, so
            // activeNextLevel runs at most once per initialize.
            if (_levelEndActivated)
                return;
            if (_madeleineReachFinal && _witterReachFinal)
            { 
                _level.levelsManager.activeNextLevel();
                _levelEndActivated = true;
            }
        }
    }
}
