/*
 * Runs a usable column artifact in a mine level. A use with index 1 collapses its line unless the
 * pillars were raised first, and any other use index raises the pillars and reports the
 * reinforcement to the level controller. Being destroyed always starts the line and mine collapse
 * and plays the pillars' dying clip. _pillarsActivated and _killingByLineFalling carry state
 * between the use, hit and animation callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
	public class NaturalColumnAI : ArtifactAI
	{
		[SerializeField]
		private GameObject _pillars;

		private MineLvl4Controller _levelController;
		private bool _pillarsActivated;
		private Animator[] _pillarAnimators;
		private bool _killingByLineFalling;

		public bool pillarsActivated
		{
			get { return _pillarsActivated;}
		}

		public int lineIndex
		{
			get
			{
				return _entity.word.lineIndex;
			}
		}

		public override void initialize()
		{
			base.initialize();
			// The column goes straight to IDLE on initialize.
			proposeNextState(WordEntityState.IDLE, 0);

			_levelController = _entity.word.level.GetComponent<MineLvl4Controller>();

			_pillarsActivated = false;
			_pillars.SetActive(false);
			_entity.enableAllColliders(true);

			// includeInactive is true because _pillars was just deactivated; without it no
			// animators would be found.
			_pillarAnimators = _pillars.GetComponentsInChildren<Animator>(true);

			_killingByLineFalling = false;
		}

		public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
		{
			_player = user;
			_playerCompletedUse = false;
			// The transition is checked before the step counter changes, so a rejected use costs
			// no step. With 3 STEPS, the third accepted use sets _playerCompletedUse.
			if(_statesMachine.validateStateTransition(WordEntityState.USE_START, 0))
			{
				_currentUseIndex = useIndex;
				if(_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS)
				{
					_usingData[_currentUseIndex].currentUsingSteps--;
					if(_usingData[_currentUseIndex].currentUsingSteps <= 0)
					{
						_playerCompletedUse = true;
					}
				}
				proposeNextState(WordEntityState.USE_START, useIndex);
				return true;
			}
			return false;
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
		{
			if(_entity.hitPoints - points > 0)
			{
				if(proposeNextState(WordEntityState.HURT, 0))
				{
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
					_entity.modifyHitPoints(-points);
				}
			}
			else
			{
				if(proposeNextState(WordEntityState.DYING, 0))
				{
					_entity.modifyHitPoints(-points);
					checkForPillarsInExplosion();
					if(_changeColorWord != null)
					{
						_changeColorWord.updateDamageMobWord(points);
					}
				}
			}
		}

		public override void useCompletedFinalized(int substateInUseCompleted)
		{
			// Use index 1 is the collapse path; every other index reinforces the column.
			if(_currentUseIndex == 1)
			{
				checkForPillarsInUsing();
			}
			else
			{
				activatePillars();
			}
		}

		protected override void animationCompletedEvent(string animationName)
		{
			switch(animationName)
			{
			case "appear":
			case "hurt":
			case "attack":
				proposeNextState(WordEntityState.IDLE, currentSubStateId);
				break;
			case "use_failed":
				proposeNextState(WordEntityState.IDLE, 0);
				break;
			case "use_completed":
				// Once a line fall has killed the column, the completed use neither returns it to
				// IDLE nor releases the player's artifact.
				if(!_killingByLineFalling)
				{
					proposeNextState(WordEntityState.IDLE, _currentUseIndex);
					_player.disableArtifact();
				}
				break;
			case "use_start":
				startUseFinalized();
				break;
			case "dying":
				proposeNextState(WordEntityState.DEAD, currentSubStateId);
				break;
			}
		}

		private void activatePillars()
		{
			_pillarsActivated = true;
			_pillars.SetActive(true);
			_player.discardHandItem();
			playPillarsAnimation("Appear");
			_levelController.columnReinforced();
		}

		private void checkForPillarsInUsing()
		{
			// An unreinforced column brings its line down, shakes the camera, and freezes the
			// player's flip and movement. In both cases the column's colliders go off and the
			// player is allowed to move through collision again.
			if(!_pillarsActivated)
			{
				_levelController.startOneLineFalling(_entity.word.lineIndex);
				Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0, 10, 1, .1f);
				_entity.word.level.levelsManager.player.showCover();
				_entity.word.level.levelsManager.player.GetComponent<Flip>().enabled = false;
				_entity.word.level.levelsManager.player.activeMovement(false);
			}
			_entity.enableAllColliders(false);
			_player.detectCollision.stopMovement = false;
		}

		private void checkForPillarsInExplosion()
		{
			_levelController.startOneLineFalling(_entity.word.lineIndex);
			Camera.main.GetComponent<CameraWordsLevel>().startEartquakeEffect(0, 10, 1, .1f);
			_entity.word.level.levelsManager.player.showCover();
			_entity.word.level.levelsManager.player.GetComponent<Flip>().enabled = false;
			_entity.word.level.levelsManager.player.activeMovement(false);
			_levelController.startMineFalling();
			playPillarsAnimation("Dying");
			if(_pillarsActivated)
			{
				proposeNextState(WordEntityState.DYING, 0);
			}
		}

		private void playPillarsAnimation(string animationName)
		{
			for(int i = 0; i < _pillarAnimators.Length; ++i)
			{
				// Restarts the named clip from normalized time 0 on layer 0 of every pillar.
				_pillarAnimators[i].Play(animationName, 0, 0);
			}
		}

		public void killForLineFalling()
		{
			// The kill is proposed only while the column is idle in substate 0, but the flag is
			// set in every case.
			if(currentState == WordEntityState.IDLE && currentSubStateId == 0)
			{
				proposeNextState(WordEntityState.DYING, 0);
			}
			_killingByLineFalling = true;
		}

		public void showColumnWeakening()
		{
			playPillarsAnimation("Weakening");
			_sounds.play(WordEntityState.HURT, 0);
		}
	}
}
