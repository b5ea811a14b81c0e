/*
 * Sets up the skin variant of the leech player. It uses the same component build as PlayerLeeches,
 * but with PlayerDamageLeechesSkin, PlayerDownSkin and PlayerDyingLeechesSkin, and it replaces the
 * appear component with PlayerAppearMask. It does not call the base Awake, so every component
 * added there has to be added here as well. skinManager is assigned from outside and used by
 * PlayerDownSkin.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerLeechesSkin : PlayerLeeches
	{
		public SkinManager skinManager;
		protected override void Awake()
		{
			if(_isLoadedAwake)
			{
				return;
			}

			Debug.Log("PlayerWater.Awake");

			_control = new Control();
			_rigi = GetComponent<Rigidbody2D>();
			_flip = gameObject.AddComponent<Flip>();
			oi = GetComponentInChildren<Animator>();
			_playerDash = gameObject.AddComponent<PlayerDash>();
			_playerAppear = gameObject.AddComponent<PlayerAppear>();
			_playerThrow = gameObject.AddComponent<PlayerThrow>();
			_playerRebirth = gameObject.AddComponent<PlayerRebirth>();
			_playerDamage = gameObject.AddComponent<PlayerDamageLeechesSkin>();
			_playerDown = gameObject.AddComponent<PlayerDownSkin>();
			_playerAttack = gameObject.AddComponent<PlayerAttack>();
			_processButtons = GetComponentInChildren<ProcessButtons>();
			_playerMovement = gameObject.AddComponent<PlayerMovement>();
			_playerJump = gameObject.AddComponent<PlayerJump>();
			_playerDying = gameObject.AddComponent<PlayerDyingLeechesSkin>();
			_sniperMode = gameObject.AddComponent<PlayerSniperMode>();
			_detectCollision = GetComponentInChildren<DetectCollision>();
			_animationManager = oi.gameObject.AddComponent<StateManager>();
			_handCollision = GetComponentInChildren<HandCollision>();
			_physicCollider = GetComponent<CircleCollider2D>();
			_soundControllerEntity = GetComponent<WordEntitySounds>();
			_animationItem = GetComponentInChildren<AnimationTakeItem>();
			oi.gameObject.AddComponent<PlayerCountSteps>();
			


			_isLoadedAwake = true;

			Debug.Log("PlayerWater.Awake Down: " + _playerDown);

			// Velocidad original
			_playerMovement.onlyRun = true;

			// PlayerAppear is added and then destroyed, so _playerAppear ends up as the mask
			// variant. Unity delays Destroy until the end of the frame, so both components exist
			// briefly.
			Destroy(_playerAppear);
			_playerAppear = gameObject.AddComponent<PlayerAppearMask>();

			oi.GetComponent<AnimationEventsController>().initializeSoundEvents(enterToPlaySoundWalk);

			MenuActions.PauseEvent += pauseActivated;
		}
	}
}
