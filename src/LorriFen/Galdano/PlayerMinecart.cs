/*
 * Lets the player grab a minecart and push or pull it. In the CART action zone,
 * startAtifactManipulation picks the grab side, reparents the cart under the player and turns on
 * cart mode in PlayerMovementMinecart. While a cart is held, artifact and action-zone changes are
 * ignored, and changeLine shifts the player sideways instead of calling the base.
 * endArtifactManipulation, stopPlayerMinecartInPosition and finalice release the cart by restoring
 * its saved parent. Each cast of _playerMovement relies on the PlayerMovementMinecart added in
 * Awake.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class PlayerMinecart : PlayerBase {
		/// <summary>
		/// Switched on when a cart is grabbed, and off again by endArtifactManipulation and
		/// stopPlayerMinecartInPosition.
		/// </summary>
		public GameObject defenseWithCar;
		/// <summary>
		/// Parent the cart had before the grab. It is restored on release so the cart stops
		/// following the player.
		/// </summary>
		protected		Transform _cartParent;
		/// <summary>
		/// Held cart, or null when there is none. Its null check gates the four artifact and
		/// action-zone overrides below.
		/// </summary>
		protected		Artifact _artifactMinecart;

		protected override void Awake() {
			// Runs the setup at most once per instance. A second run would add another copy of
			// each component and subscribe to PauseEvent a second time.
			if ( _isLoadedAwake ) {
				return;
			} else {
				_control			= new Control();
				_rigi				= GetComponent<Rigidbody2D>();
				_flip				= gameObject.AddComponent<Flip>();;
				oi				= GetComponentInChildren<Animator>();
				_playerDash			= gameObject.AddComponent<PlayerDash>();
				_playerAppear		= gameObject.AddComponent<PlayerAppear>();
				_playerThrow		= gameObject.AddComponent<PlayerThrow>();
				_playerRebirth		= gameObject.AddComponent<PlayerRebirth>();
				_playerDamage		= gameObject.AddComponent<PlayerDamageMinecart>();
				_playerDown			= gameObject.AddComponent<PlayerDown>();
				_playerAttack		= gameObject.AddComponent<PlayerAttack>();
				_processButtons		= GetComponentInChildren<ProcessButtons>();
				_playerMovement		= gameObject.AddComponent<PlayerMovementMinecart>();
				_playerJump			= gameObject.AddComponent<PlayerJump>();
				_playerDying		= gameObject.AddComponent<PlayerDying>();
				_sniperMode			= gameObject.AddComponent<PlayerSniperMode>();
				_detectCollision	= GetComponentInChildren<DetectCollision>();
				_animationManager	= oi.gameObject.AddComponent<StateManager>();
				_handCollision		= GetComponentInChildren<HandCollision>();
				_physicCollider		= GetComponent<CircleCollider2D>();
				_soundControllerEntity		= GetComponent<WordEntitySounds>();
				_animationItem		= GetComponentInChildren<AnimationTakeItem>();
				_isLoadedAwake		= true;
				_playerMovement.onlyRun = true;
				_sniperMode.enabled	= false;
				oi.GetComponent<AnimationEventsController>().initializeSoundEvents( enterToPlaySoundWalk );
				oi.gameObject.AddComponent<PlayerCountSteps>();
				LorriFen.Galdano.MenuActions.PauseEvent += pauseActivated;

			}
		}

		public override void startAtifactManipulation(){
        	Debug.Log( "startAtifactManipulation Zone: " + _currentActionZone );
        	if ( _currentActionZone != ActionZones.CART) {
        		base.startAtifactManipulation();
        	} else {
        		// A player at exactly the cart's x takes the else branch. Being left of the cart
        		// sets grabLeftPart true and flips only when _isLeft is true. Otherwise
        		// grabLeftPart is false and it flips only when _isLeft is false. Needs
        		// _currentArtifact to be set.
        		if ( transform.position.x < _currentArtifact.transform.position.x ) {
        			( _playerMovement as PlayerMovementMinecart).grabLeftPart = true;
        			if ( _isLeft ) {
        				_flip.flipWithoutRestrict();
        			}
        		} else {
        			( _playerMovement as PlayerMovementMinecart).grabLeftPart = false;
        			if ( ! _isLeft ) {
        				_flip.flipWithoutRestrict();
        			}
        		}
        		// The parent is saved before reparenting so the release paths can put the cart
        		// back.
        		_artifactMinecart				= _currentArtifact;
				_cartParent						= _artifactMinecart.transform.parent;
				_artifactMinecart.transform.parent	= transform;
				_playerMovement.enabled			= true;
				( _playerMovement as PlayerMovementMinecart).canMoveMinecart	= true;
				defenseWithCar.SetActive( true );
        	}

        }

		public override void restart() {
            // Turning cart mode off afterwards also empties the movement's remembered animation
            // name, so the next grab replays its first animation.
            base.restart();
            ( _playerMovement as PlayerMovementMinecart ).canMoveMinecart = false;
		}

        public override void finalice() {
            Debug.Log( "<color=magenta>PLAYER MINECART - FINALICE</color>" );
            // Releases the cart before the zone and current entities are reset.
            endArtifactManipulation();
            _currentActionZone = ActionZones.NONE;
            finalizeCurrentEntities();
            tutorialDetector.removeTutorials();
        }

        public override void endArtifactManipulation() {
        	Debug.Log( "endArtifactManipulation" );
			// Flipping is re-enabled either way. Only a held cart is restored to its parent,
			// stopped, and has defenseWithCar hidden.
			if ( _artifactMinecart != null) {
				Debug.Log( "---->endArtifactManipulation Minecart " + canFlip );
				_artifactMinecart.transform.parent = _cartParent;
				activeFlip(true);
				(  _playerMovement as PlayerMovementMinecart).canMoveMinecart = false;
				_artifactMinecart				= null;
				defenseWithCar.SetActive( false );
			} else {
				Debug.Log( "---->else endArtifactManipulation Minecart " + canFlip );
				activeFlip(true);
			}
        }

        public override void changeLine( int newLineIndex, bool isLeftTeleporter, bool flip ) {
        	hideItemsHands();
        	// While a cart is being pushed, a left teleporter moves the player +200 on x and a
        	// right one -200. Only the line index, item animations and name bar are updated; the
        	// base is skipped.
        	if ( ( _playerMovement as PlayerMovementMinecart ).canMoveMinecart ) {
        		Debug.Log( "Change line minecart: " + isLeftTeleporter );
        		if ( isLeftTeleporter ) {
        			transform.position += new Vector3( 200.0f, 0.0f, 0.0f );
        		} else {
        			transform.position += new Vector3( -200.0f, 0.0f, 0.0f );
        		}
        		_currentLine = newLineIndex;
        		_animationItem.cancelAnimations();
        		nameLifeBar.hide();
        	} else {
        		base.changeLine( newLineIndex, isLeftTeleporter, flip );
        	}

        }

        /// <summary>
        /// Besides releasing the cart, also leaves the action zone and drops the current artifact.
        /// The caller picks the value passed to activeFlip.
        /// </summary>
        public void stopPlayerMinecartInPosition( bool flip = true ) {
			if ( _artifactMinecart != null) {
				_artifactMinecart.transform.parent = _cartParent;
			}
			( _playerMovement as PlayerMovementMinecart ).canMoveMinecart = false;
			_artifactMinecart				= null;
			defenseWithCar.SetActive( false );
			_inActionZone					= false;
			_currentActionZone				= ActionZones.NONE;
			_currentArtifact				= null;
			tutorialDetector.removeTutorials();
			activeFlip( flip );
        }

		public Artifact artifactMinecart{
			get{
				return _artifactMinecart;
			}
		}
		public	override	void	setArtifact( Artifact artifact, ActionZones actionZone = ActionZones.NONE ){
			// Ignored while a cart is held, as are the next three overrides, so the base state
			// stays as it was at grab time.
			if ( _artifactMinecart == null ) {
        		base.setArtifact( artifact, actionZone );
			}
		}

		public	override	void	disableArtifact(){
			if ( _artifactMinecart == null ) {
				base.disableArtifact();
			}
		}

		public	override	void	setActionZone( ActionZones action, System.Func<bool> actionDelegate, ScenaryEntity entityReference ){
			Debug.Log( "setActionZone" );
			if ( _artifactMinecart == null ) {
				base.setActionZone( action, actionDelegate, entityReference);
			}
        }

        public override void disableActionZone(){
        	Debug.Log( "disableActionZone" );
			if ( _artifactMinecart == null ) {
				base.disableActionZone();
			}
        }

        public override	void	mixMove( bool value, float vel ){
        	// Only stores the two values; the base is not called.
        	_mixInputMovement		= value;
        	_sentToMoveStair		= vel;
        }

		public	override	void	enterToPlaySoundWalk( WordEntityState stateSound ){
			// CHASE plays on this object's WordEntitySounds with the step type as index. Any other
			// state plays on the Animator object's WordEntitySounds with index 0.
			if ( stateSound == WordEntityState.CHASE ){
				_soundControllerEntity.play( WordEntityState.CHASE, (int)currentTypeOfStep );
			} else {
				oi.GetComponent<WordEntitySounds>().play( stateSound, 0 );
			}
		}
	}
}
