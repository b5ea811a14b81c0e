/*
 * Swaps control between a main player and a second PlayerMadeleine on a button press. Switching to
 * the second player disables the main player's abilities and saves its sniper-mode state, and
 * switching back re-enables them and restores that state. Each switch then shows a ray effect at
 * the newly active player and plays its sounds. initialize must run first to assign both players
 * and start on the main one.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SwitchCooperativePlayers : MonoBehaviour 
	{
		public PlayerBase mainPlayer;
		public PlayerMadeleine secondPlayer;

		private Control _control;
		private CurrentPlayer _currentPlayer;
		private bool _sniperModeEnabled;
		public Animator ray;

		/// <summary>
		/// True while the main player is in control; read by the pause handler.
		/// </summary>
		private bool _isHaimrik = true;
        private Vector3 _posRayOffset = new Vector3(0,1100,0);
		public WordEntitySounds soundRay;

		private WordEntitySounds _soundController;

		private SpriteRenderer _raySprite;

		void OnEnable()
		{
			MenuActions.PauseEvent += pauseMenuActions;	
		}

		void OnDisable()
		{
			MenuActions.PauseEvent -= pauseMenuActions;		
		}

		/// <summary>
		/// While the second player is active, each pause event switches the main player's controls
		/// off again, keeping them locked.
		/// </summary>
		void pauseMenuActions(bool pauseWindowOpen)
		{
			if(!_isHaimrik)
			{
				secondPlayer.enableControlling(true);

				mainPlayer.activeMovementAndIdle(false);
				mainPlayer.activeFlip(false);
				mainPlayer.activeMovement(false);
				mainPlayer.activeDash(false);
				mainPlayer.activeJump(false);
				mainPlayer.activeDown(false);
				mainPlayer.activeAttack(false);
				mainPlayer.activeFlip(false);
				// The sniper state saved at the switch is kept before it is turned off, so switching
				// back to the main hero can bring it back.
				_sniperModeEnabled = _sniperModeEnabled || mainPlayer.sniperMode.enabled;
				mainPlayer.activeSniperMode(false);
				mainPlayer.activeThrow(false);

				mainPlayer.isWaiting = true;
				
			}
		}

		void Awake()
		{
			_control = new Control();
			// The Default control category is set only when the pause HUD is not showing.
			if(!GameController.instance.globalEvents.hudPause.activeSelf)
				_control.setCategory(CategoryControl.Category.Default);
			_soundController = GetComponent<WordEntitySounds>();
			 _raySprite = ray.GetComponentInChildren<SpriteRenderer>();
		}

		public void initialize(PlayerBase main, PlayerMadeleine second)
		{
            
			Debug.Log("<color=blue> ------>>initialize de SwitchCooperativePlayers </color>");
			mainPlayer = main;
			secondPlayer = second;

			_currentPlayer = CurrentPlayer.MAIN;

			mainPlayer.activeDash(true);
			mainPlayer.activeThrow(true);
			mainPlayer.activeDown(true);
			mainPlayer.activeJump(true);
			mainPlayer.activeAttack(true);
			mainPlayer.isWaiting = false;
			mainPlayer.tutorialDetector.removeTutorials();
			mainPlayer.tutorialDetector.showTutorial(true);
		}

		void Update()
		{
			_control.detectButtonDown(45, switchPlayers, false);
		}
		
		
		enum CurrentPlayer
		{
			MAIN = 0,
			SECOND = 1,
		}

		void switchPlayers(string param)
		{
			// Only the active player's isReadySwitch is checked; the sound index is 1 when going
			// to the second player and 0 when going back.
			if(_currentPlayer == CurrentPlayer.MAIN)
			{
				if(mainPlayer.isReadySwitch)
				{	
					_soundController.play(WordEntityState.TURN, 1);
					swithToPlayer(CurrentPlayer.SECOND);
				}
			}
			else
			{
				if(secondPlayer.isReadySwitch)
				{
					_soundController.play(WordEntityState.TURN, 0);
					swithToPlayer(CurrentPlayer.MAIN);
				}
			}
		}

		void swithToPlayer(CurrentPlayer player)
		{
			if(player == CurrentPlayer.MAIN)
			{
				if(!mainPlayer.isReadySwitch)
				{
					return;
				}

				mainPlayer.activeMovementAndIdle(true);
				mainPlayer.activeMovement(true);
				mainPlayer.activeDash(true);
				mainPlayer.activeJump(true);
				mainPlayer.activeDown(true);
				mainPlayer.activeAttack(true);
				mainPlayer.activeFlip(true);
                mainPlayer.activeSniperMode(_sniperModeEnabled);
				mainPlayer.activeThrow(true);

				mainPlayer.isWaiting = false;

				mainPlayer.tutorialDetector.showTutorial(true);
				
				secondPlayer.showTutorial(false);
				secondPlayer.enableControlling(false);				
				_isHaimrik = true;

				_currentPlayer = CurrentPlayer.MAIN;
				ray.transform.position = mainPlayer.transform.position;

				_raySprite.sortingOrder = 0;
				
			}
			else
			{
				secondPlayer.enableControlling(true);
				secondPlayer.showTutorial(true);

				mainPlayer.tutorialDetector.showTutorial(false);

				mainPlayer.activeMovementAndIdle(false);
				mainPlayer.activeFlip(false);
				mainPlayer.activeMovement(false);
				mainPlayer.activeDash(false);
				mainPlayer.activeJump(false);
				mainPlayer.activeDown(false);
				mainPlayer.activeAttack(false);
				mainPlayer.activeFlip(false);
				// This is a plain assignment, unlike the pause handler, which keeps an earlier
				// true value.
				_sniperModeEnabled = mainPlayer.sniperMode.enabled;
                mainPlayer.activeSniperMode(false);
				mainPlayer.activeThrow(false);

				mainPlayer.isWaiting = true;
				
				_isHaimrik = false;
				_currentPlayer = CurrentPlayer.SECOND;
				ray.transform.position = secondPlayer.transform.position;

				// Sorting order -2 puts the ray lower in the draw order than in the main-player
				// case, which uses 0.
				_raySprite.sortingOrder = -2;
			}
			ray.gameObject.SetActive(true);
			// The ray starts 1100 units above the active player, and its thunder_active animation
			// restarts from its first frame.
			ray.transform.position += _posRayOffset;
			ray.Play("thunder_active", 0, 0f);
			soundRay.play(WordEntityState.ATTACK, 0);
		}
	}
}
