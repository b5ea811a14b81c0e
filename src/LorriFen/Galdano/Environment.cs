/*
 * Acts as a level-wide spell. invoke() plays the appear animation and gathers every summon in the
 * level that its element can hit, starting those not yet placed. It then registers itself as the
 * level's current environment and, after _effectDelay, hits all gathered summons at once.
 * Animation completions then chain appear, idle, dying and finalize.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Environment : Magic
	{
		//INSPECTOR PROPERTIES
		[SerializeField]
		protected	bool				_parentingWithCamera		=	false;

		//PRIVATE PROPERTIES
		protected	List<Summon>		_enemyTargets				=	new List<Summon>();

		//FUNCTIONS
		protected override void Awake()
		{
			base.Awake();

			_animations	=	GetComponent<WordEntityAnimations>();
			// Animation completion events are what drive the appear, idle and dying sequence
			// below.
			_animations.setAnimationEventsHandlers(completedEventHandler, null);
			_sounds		=	GetComponent<WordEntitySounds>();
		}

		public override	void initialize(string instanceParameters = "")
		{
			base.initialize(instanceParameters);
			
			// With camera parenting the environment sits at the camera's local origin and follows
			// it.
			transform.position	= Vector3.zero;

			_type	=	Type.ENVIRONMENT;
			if(_parentingWithCamera)
			{
				transform.parent		=	Camera.main.transform;
				transform.localPosition	=	Vector3.zero;
			}
		}

		public override	void finalize()
		{
			base.finalize();

			CancelInvoke();

			// Cancels a pending activateEffect and drops targets, so a finalized environment deals
			// no late damage.
			_enemyTargets.Clear();
		}

		public	void endEffect()
		{
			_animations.showDying();
			_sounds.play(WordEntityState.DYING);
		}

		public	override	void invoke()
		{
			// Invoking the environment that is already current returns early, so targets are not
			// hit twice.
			if(_word.level.currentEnvironment == this)
			{
				Debug.Log("<color=blue>Se retorna el invoke porque esta activo el mismo environment.</color>");
				return;
			}

			_animations.showAppear();
			_sounds.play(WordEntityState.APPEAR);
			
			for (int i = 0; i < _level.entities.Count; i++)
			{
				if(!_level.entities[i].isSummon())
				{
					continue;
				}
				Summon summon	=	_level.entities[i].ToSummon();
				if(!summon.canHitWithElement(_elementalAttackStrength))
				{
					continue;
				}
				// Unless told to ignore them, unplaced summons are initialized at their word's
				// appear position. Summons without a word are still targeted.
				if(!_ignoreNonInitialized  && !summon.initialized && summon.word != null)
				{
					Vector3 appearPosition = summon.word.getAppearPositionFromEntity(summon);
					summon.initialize(appearPosition);
				}
				_enemyTargets.Add(summon);
			}

			_level.setCurrentEnvironment(this);
			
			Invoke("activateEffect", _effectDelay);
		}

		private	void activateEffect()
		{
			for (int i = 0; i < _enemyTargets.Count; i++)
			{
				_enemyTargets[i].hitWithElement(_damage, _elementalAttackStrength, this);
			}

			// Cleared after the hits so the next invoke gathers a fresh list.
			_enemyTargets.Clear();
		}
		
		private void completedEventHandler(string animationName)
		{
			switch(animationName)
			{
			case "appear":
				_animations.showIdle();
				_sounds.play(WordEntityState.IDLE);
				break;
				
			case "idle":
				endEffect();
				break;
				
			case "dying":
				finalize();
				break;
			}
		}
	}
}
