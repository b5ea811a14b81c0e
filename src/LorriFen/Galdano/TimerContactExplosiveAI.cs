/*
 * Runs a thrown explosive. Touching the floor or a word entity, or the end of its idle animation,
 * moves it to ATTACK, and Update keeps the attack animation playing in that state. The attack
 * animation's trigger damages the targets gathered by the effector and fires the explosion
 * callback. When the attack animation ends, the item is set to DEAD and finalized. Sensor and
 * effector callbacks act only between initialize and finalize, as tracked by _initialized.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public sealed class TimerContactExplosiveAI : ItemAI
	{
		#region BASE IMPLEMENTATION

		protected override void Awake()
		{
			base.Awake();

			_soundWord = GetComponent<WordEntitySounds> ();
			_movement = GetComponent<ItemMovement>();
			// Built in Awake from this object's own sound and movement components.
			_statesMachine = new TimerContactExplosiveFSM( _entity, this, _animations, _movement, _soundWord);

			_animations.setAnimationEventsHandlers(animationCompletedEvent, animationTriggerEvent);

			_detectedEntityTargets = new List<WordEntity>();

			// Both sensors share one handler; any contact that passes its tag check starts the
			// attack.
			_entity.sensor[0].colliderEventHandler = sensorEvent;
			_entity.sensor[1].colliderEventHandler = sensorEvent;

			_entity.effector[0].triggerEventHandler = attackEvent;

			_camera = Camera.main.GetComponent<CameraWordsLevel> ();
		
		}

		public override void initialize()
		{
			base.initialize();
			_detectedEntityTargets.Clear();
			_targetWordEntity = null;
		
			_initialized = true;
		}

		public override void finalize() {
			Debug.Log ("FINALIZE WEAPON");
			base.finalize ();
			_detectedEntityTargets.Clear();
			_targetWordEntity = null;
			_initialized = false;
		}

		public void sensorEvent(bool isTrigger, bool onEnter, GameObject targetObject, int colliderIndex)
		{
			// Exits are ignored, so leaving contact never cancels an attack that has already
			// started.
			if (!_initialized || !onEnter) {
				return;
			}

			if (targetObject.tag == "Floor" || targetObject.tag == "WordEntity") {
				proposeNextState(WordEntityState.ATTACK);
			}
		}

		protected void attackEvent(bool isTrigger, bool onEnter, GameObject objectDetected, int colliderIndex)
		{
			if (!_initialized) {
				return;
			}

			if (objectDetected.tag == "WordEntity")
			{
				_targetWordEntity = objectDetected.GetComponentInParent<WordEntity>();
				// Only autonomous entities and artifacts that receive damage are tracked. Other
				// entities, and objects with no WordEntity above them, are skipped.
				if (_targetWordEntity == null || (!_targetWordEntity.isAutonomousEntity() && !_targetWordEntity.isArtifact()) || 
					(_targetWordEntity.isArtifact() && !_targetWordEntity.ToArtifact().receiveDamage))
				{
					Debug.Log ("<color=orange>rechaza objectDetected: </color>" + objectDetected.name + " - entity: " + (_targetWordEntity != null ? _targetWordEntity.name : "null"));
					return;
				}
			
				if (onEnter)
				{
					if (!_detectedEntityTargets.Contains (_targetWordEntity))
					{
						_detectedEntityTargets.Add (_targetWordEntity);
					}
				}
				else
				{
					_detectedEntityTargets.Remove(_targetWordEntity);
				}
			}
			else if( (objectDetected.tag == "Player" && objectDetected.name == "defense") ) {
				if (onEnter) {
					_player = objectDetected.transform.parent.GetComponent<Player>();
				} else {
					_player = null;
				}
			}
		}

		protected override void animationCompletedEvent(string animationName)
		{
			_animationCompletedName = animationName;
			switch (animationName)
			{
			case "idle":
				proposeNextState(WordEntityState.ATTACK, 0);
				break;
			case "attack":
				proposeNextState(WordEntityState.DEAD, 0);
				// By the time the attack animation ends, its trigger has already dealt the damage.
				_entity.finalize();
				break;
			}
		}

		protected override void animationTriggerEvent(string animationName, int triggerIndex)
		{
			switch (animationName)
			{
			case "attack":
				registerDamageToTargets();
				break;
			}
		}

		protected override void registerDamageToTargets()
		{
			for (int i = 0; i < _detectedEntityTargets.Count; i++)
			{
				// Only summons among the tracked targets take damage here, each receiving the full
				// weapon damage and the elemental strengths.
				if (_detectedEntityTargets [i].isSummon ()) {
					_detectedEntityTargets [i].ToSummon ().hitWithElement (
						_entity.weapon.damage,
						_entity.elementalAttackStrength,
						_entity
					);
				}
			}

			// The player is hit at most once. The one seen at the defense collider takes priority;
			// otherwise the inherited player reference is hit only when the item is not launched.
			// Damage is rounded, so 12.6 becomes 13.
			if (_player != null) {
				_player.showDamage (_entity.elementalAttackStrength [0], _entity, Mathf.RoundToInt (_entity.weapon.damage), true);
			} else if(player != null && !_movement.isLaunched)
			{
				player.showDamage (_entity.elementalAttackStrength [0], _entity, Mathf.RoundToInt (_entity.weapon.damage), true);
			}
		

			(_entity as TimerContactExplosive).launchExplosionCallback ();
		}


		#endregion

		#region ATTRIBUTES

		protected List<WordEntity> _detectedEntityTargets;

		private WordEntity _targetWordEntity;

		private CameraWordsLevel _camera;

		#endregion

		private void Update() {
			// While the machine is in ATTACK, the attack animation is replayed whenever layer 0 is
			// not in the Attack state.
			if(_statesMachine.currentState == WordEntityState.ATTACK){
		        if(!_animations.animator.GetCurrentAnimatorStateInfo(0).IsName("Attack"))
		        {
		            _animations.showAttack();
		        }
		    }
		}

		public void startExplosionShake()
		{
			// Shakes the level camera that was cached in Awake.
			_camera.startEartquakeEffect(0f, 10f, 0.5f, 0.1f);
		}
	}

}
