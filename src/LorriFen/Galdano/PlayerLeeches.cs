/*
 * Builds a player for the leech levels by adding or fetching its behaviour components in Awake. It
 * uses PlayerDyingLeeches as the death handler and running as the only movement mode. showDamage
 * sends BITE and ICE straight to the damage component, without animation while the appear
 * component is active, and leaves other elements to the base handling. startLeeches and endLeeches
 * play sounds 0 and 1 on the current level's audio controller.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerLeeches : PlayerBase
	{
		protected virtual void Awake()
		{
			// _isLoadedAwake keeps the components from being added a second time if Awake runs
			// again.
			if(_isLoadedAwake)
			{
				return;
			}

			_control = new Control();
			_rigi = GetComponent<Rigidbody2D>();
			_flip = gameObject.AddComponent<Flip>();
			oi = GetComponentInChildren<Animator>();
			_playerDash = gameObject.AddComponent<PlayerDash>();
			_playerAppear = gameObject.AddComponent<PlayerAppear>();
			_playerThrow = gameObject.AddComponent<PlayerThrow>();
			_playerRebirth = gameObject.AddComponent<PlayerRebirth>();
			_playerDamage = gameObject.AddComponent<PlayerDamage>();
			_playerDown = gameObject.AddComponent<PlayerDown>();
			_playerAttack = gameObject.AddComponent<PlayerAttack>();
			_processButtons = GetComponentInChildren<ProcessButtons>();
			_playerMovement = gameObject.AddComponent<PlayerMovement>();
			_playerJump = gameObject.AddComponent<PlayerJump>();
			_playerDying = gameObject.AddComponent<PlayerDyingLeeches>();
			_sniperMode = gameObject.AddComponent<PlayerSniperMode>();
			_detectCollision = GetComponentInChildren<DetectCollision>();
			// The state manager goes on the animator's object, which later animation calls use
			// through _animationManager.
			_animationManager = oi.gameObject.AddComponent<StateManager>();
			_handCollision = GetComponentInChildren<HandCollision>();
			_physicCollider = GetComponent<CircleCollider2D>();
			_soundControllerEntity = GetComponent<WordEntitySounds>();
			_animationItem = GetComponentInChildren<AnimationTakeItem>();

			_isLoadedAwake = true;

			// Velocidad original
			_playerMovement.onlyRun = true;
			 

			oi.GetComponent<AnimationEventsController>().initializeSoundEvents(enterToPlaySoundWalk);
			oi.gameObject.AddComponent<PlayerCountSteps>();

			// The static pause event holds a reference to this player from here on.
			MenuActions.PauseEvent += pauseActivated;
		}


		public override void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true)
		{
			
			if(damageType == WordEntity.Element.BITE || damageType == WordEntity.Element.ICE)
			{
				// During appear, damage is applied silently and the caller's showAnim is ignored.
				if(_playerAppear.enabled)
				{
					_playerDamage.showDamage(damageType, hitpoint, false);
				}
				else
				{
					_playerDamage.showDamage(damageType, hitpoint, showAnim);
				}
			}
			else
			{
				base.showDamage(damageType, hitpoint, showAnim);
			}
		}

		public void startLeeches()
		{
			_levelsManager.currentLevel.GetComponent<GenericAudioController>().playSound(0);
		}

		public void endLeeches()
		{
			_levelsManager.currentLevel.GetComponent<GenericAudioController>().playSound(1);
		}
	}
}
