/*
 * Sets up the second boss phase. Once entities exist, the first two MoveLineByEntity children
 * follow the boss and the player. The first level-initialize event starts the boss, and later ones
 * reset the boss, the lines and the player position. changePhase loads the next level about 2.8 s
 * later and unlocks an achievement if registerDamageToClone was never called.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class LevelCooperBoosSecondPhase : MonoBehaviour
	{		
		public GameObject puffLevel;
		public CooperSecondPhaseAI _cooper;
		public Transform initPosPlayer;
		public GameObject clouds;

		private WordsLevel _level;
		private bool _firstReset;
		private Player _player;
		private MoveLineByEntity[] _lines;
		/// <summary>
		/// Set by registerDamageToClone and cleared on every init and reset; it decides the
		/// achievement in changePhase.
		/// </summary>
		private bool _cloneDamaged;
		
		void Awake ()
		{
			_level = GetComponent<WordsLevel> ();
			_level.entitiesCreatedEvent += init;
			_level.initializeEvent += resetLevel;

			_lines = GetComponentsInChildren<MoveLineByEntity> ();
		}

		/// <summary>
		/// Unsubscribes so it runs once. Needs at least two lines: index 0 follows the boss and
		/// index 1 the player.
		/// </summary>
		void init (WordsLevel level)
		{
			_level.entitiesCreatedEvent -= init;
			_level.levelsManager.levelAchievedEvent += levelAchieved;
			_player = _level.levelsManager.player;

			_lines [0].setEntity (_cooper.gameObject);
			_lines [0].setMoveLine (true);

			_lines [1].setEntity (_player.gameObject);
			_lines [1].setMoveLine (true);
			_cloneDamaged = false;
		}
		
		void resetLevel (WordsLevel level)
		{
			// The first initialize event starts the boss rather than resetting it.
			if (!_firstReset) {
				clouds.SetActive(true);
				_firstReset = true;
				_cooper.init ();
				_player.transform.position = initPosPlayer.position;
				_player.tutorialDetector.removeTutorials ();
				return;
			}
			Debug.Log ("---resetLevel LevelCooperBoosSecondPhase---");
			foreach (MoveLineByEntity line in _lines) {
				line.reset ();
			}
			_player.transform.position = initPosPlayer.position;
			_cooper.reset ();

			_cloneDamaged = false;

			_lines [0].setEntity (_cooper.gameObject);
			_lines [0].setMoveLine (true);

			_lines [1].setEntity (_player.gameObject);
			_lines [1].setMoveLine (true);
		}
		
		/// <summary>
		/// Events for other levels are ignored; the level's own event unsubscribes both handlers.
		/// </summary>
		void levelAchieved (WordsLevel level)
		{
			if (_level != level)
				return;
			_level.initializeEvent -= resetLevel;
			_level.levelsManager.levelAchievedEvent -= levelAchieved;
		}

		public void changePhase ()
		{
			Debug.Log("changePhase");
			// The next level loads 2 s plus 0.8 s later, through seePuffChangePhase.
			Invoke("seePuffChangePhase",2);
			if(!_cloneDamaged){
				GameController.instance.achievementsManager.unlockAchievement(22);
			}
		}
		
		private void seePuffChangePhase(){
			Invoke("loadNextPhaseLevel",0.8f);
		}

		private void loadNextPhaseLevel(){
			_level.levelsManager.activeNextLevel ();
		}

		void Update ()
		{
		}

		public void registerDamageToClone(){
			_cloneDamaged = true;
		}

		public Player player { get { return _player; } }
		public MoveLineByEntity[] lines { get { return _lines; } }
	}
}
