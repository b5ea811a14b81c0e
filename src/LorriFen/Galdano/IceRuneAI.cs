/*
 * Drives a usable rune entity through its state machine. startUse spends a step and proposes
 * USE_START. The finished use_start animation calls startUseFinalized, which picks USE_COMPLETED
 * or USE_FAILED from _playerCompletedUse and returns to IDLE half a second later. While a use is
 * pending, the first defense collider is tagged "Npc", and it goes back to "WordEntity" once the
 * use resolves. The rune is sent to DYING, with particles, in three cases: it appears in an
 * environment made from _summerPrefab, a hit leaves no hit points, or killByFireRune is called.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class IceRuneAI : ArtifactAI
{
	[SerializeField] protected float _wheelSpeed;
	[SerializeField] protected WordEntity _summerPrefab;
	[SerializeField] protected ParticleSystem _particles;
	/// <summary>
	/// Player position minus rune position, recorded at the moment a use completes successfully.
	/// </summary>
	protected Vector3 _distanceOffset;

	protected override void Awake()
	{
		base.Awake();
	}

	protected override void initializeFSM()
	{
		// The state machine is a CartMineryFSM built with this entity, this AI and its animation
		// and sound handlers.
		_statesMachine = new CartMineryFSM(_entity, this, _animations, _sounds);
	}

	public override void initialize()
	{
		base.initialize();

		// The defense collider starts tagged "WordEntity"; startUse retags it "Npc" for the length
		// of a use.
		_entity.defense[0].gameObject.tag = "WordEntity";
		_particles.Stop();
	}

	public override void playerProcessingCompleted()
	{
		// Marks the use as done by the player and hands control to the artifact's manipulation
		// mode.
		_playerCompletedUse = true;
		_entity.ToArtifact().startArtifactManipulation();
	}

	public override bool startUse(Player user, int useIndex, int activatorID, HandEquipment equipment = null)
	{
		Debug.Log("startUse");
		_player = user;
		_playerCompletedUse = false;

		// USE_START always uses substate 0 here. If the transition is rejected, no use starts, no
		// step is spent and false is returned.
		if(_statesMachine.validateStateTransition(WordEntityState.USE_START, 0))
		{
			_currentUseIndex = useIndex;
			_entity.defense[0].gameObject.tag = "Npc";

			if(_usingData[_currentUseIndex].usageType == ArtifactUsingData.UsageType.STEPS)
			{
				// A STEPS use consumes one step per attempt. With currentUsingSteps at 2, the
				// first use leaves 1 and stays incomplete; the second leaves 0 and sets
				// _playerCompletedUse.
				_usingData[_currentUseIndex].currentUsingSteps--;
				if(_usingData[_currentUseIndex].currentUsingSteps <= 0)
				{
					_playerCompletedUse = true;
				}
				Debug.Log("ArtifactAI.startUse.currentUsingSteps: " + _usingData[_currentUseIndex].currentUsingSteps);
			}
			
			proposeNextState(WordEntityState.USE_START, 0);
			Debug.Log("<color=red>AI: _currentUseIndex: </color>" + _currentUseIndex);
			return true;
		}

		return false;
	}

	// when the use started animation has been completed
	public override void startUseFinalized()
	{
		Debug.Log("use start completed: " + currentState);
		if(currentState != WordEntityState.USE_START)
		{
			return; // the entity use process was canceled
		}

		if(_playerCompletedUse)
		{
			_distanceOffset = _player.transform.position - transform.position;
			proposeNextState(WordEntityState.USE_COMPLETED, currentSubStateId);
			// _usingEndedHandler receives the index of the use that just finished, after
			// USE_COMPLETED has been proposed.
			_usingEndedHandler(_currentUseIndex);
		}
		else
		{
			proposeNextState(WordEntityState.USE_FAILED, currentSubStateId);
		}
		// The flag is cleared whatever the outcome, so the next use starts from false.
		_playerCompletedUse = false;

		_entity.defense[0].gameObject.tag = "WordEntity";

		// Invoke finds the method by its name string, so renaming proposeIdleAfterUsing means IDLE
		// is never proposed after a use.
		Invoke("proposeIdleAfterUsing", 0.5f);
	}

	protected virtual void proposeIdleAfterUsing()
	{
		proposeNextState(WordEntityState.IDLE, currentSubStateId);
	}

	protected override void animationCompletedEvent(string animationName)
	{
		Debug.Log("<color=orange>animationCompletedEvent: </color>" + animationName); 

		// Maps each finished animation name to the next state; names not listed here are ignored.
		switch(animationName)
		{
		case "appear":
			resolveAppearActions();
			break;

		case "use_completed":
		case "use_failed":
		case "attack":
			proposeNextState(WordEntityState.IDLE, currentSubStateId);
			break;

		case "use_start":
			startUseFinalized();
			break;

		case "dying":
			proposeNextState(WordEntityState.DEAD, 0);
			break;

		case "dead":
			_entity.finalize();
			break;

		}
	}

	void resolveAppearActions()
	{
		// IDLE is proposed first. If the current environment instance comes from _summerPrefab,
		// DYING is proposed right after it and the particles start.
		proposeNextState(WordEntityState.IDLE, currentSubStateId);

		Debug.Log("resolveAppearActions - currentEnvironment: " + _entity.level.currentEnvironment);
		if(_entity.level.currentEnvironment != null)
		{
			if(_entity.level.levelsManager.instanceIsFromPrefab(_entity.level.currentEnvironment, _summerPrefab))
			{
				proposeNextState(WordEntityState.DYING, currentSubStateId);
				_particles.Play();
			} 
		} 
	}

	protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
	{
		// Damage that leaves hit points above zero hurts, and damage equal to or above the
		// remaining points kills. For example, 10 points with 10 hit points left gives 0, so
		// DYING. Hit points change only if the state machine accepts the proposed state.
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
				_particles.Play();
				if(_changeColorWord != null)
				{
					_changeColorWord.updateDamageMobWord(points);
				}
			} 
		} 			
	}

	public void killByFireRune() 
	{
		Debug.Log("<color=red>IceRuneAI.killByFireRune</color>");
		// A rune caught mid-use is first completed, set idle and released from the player's
		// artifact manipulation before it is sent to DYING.
		if(currentState == WordEntityState.USE_START)
		{
			proposeNextState(WordEntityState.USE_COMPLETED, 0);
			proposeNextState(WordEntityState.IDLE, 0);
			_player.endArtifactManipulation();
			_player.disableArtifact();
		}

		proposeNextState(WordEntityState.DYING, 0);
		_particles.Play();
		// Achievement 17 is unlocked on every call, whatever state the rune was in.
		GameController.instance.achievementsManager.unlockAchievement(17);
	}
}
}
