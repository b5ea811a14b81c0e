/*
 * Minecart player behaviour that differs from PlayerMinecart in three places: Awake adds
 * PlayerAppearMask instead of PlayerAppear, changeLine does not call hideItemsHands, and
 * endArtifactManipulation also removes tutorials when no cart is held. Grabbing in the CART zone
 * reparents the cart under the player and enables cart mode on PlayerMovementMinecart. While a
 * cart is held, artifact and zone overrides do nothing and teleporting shifts the player by 200 on
 * x. stopPlayerMinecartInPosition and artifactMinecart are not overrides, so they hide the
 * inherited members.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class PlayerMinecartWithMask : PlayerMinecart {
		protected override void Awake() {
			// Guards against a second run, which would add duplicate components and a second
			// PauseEvent subscription.
			if ( _isLoadedAwake ) {
				return;
			} else {
				_control			= new Control();
				_rigi				= GetComponent<Rigidbody2D>();
				_flip				= gameObject.AddComponent<Flip>();;
				oi				= GetComponentInChildren<Animator>();
				_playerDash			= gameObject.AddComponent<PlayerDash>();
				// The one component that differs from PlayerMinecart's setup.
				_playerAppear		= gameObject.AddComponent<PlayerAppearMask>();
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
        		// Example: a player at x 5 and a cart at x 8 give grabLeftPart true, and a flip
        		// happens only if _isLeft is true. With the player at x 8 or more, the opposite
        		// holds.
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
        		_artifactMinecart				= _currentArtifact;
				_cartParent						= _artifactMinecart.transform.parent;
				// The cart now moves with the player's transform until a release path restores
				// _cartParent.
				_artifactMinecart.transform.parent	= transform;
				_playerMovement.enabled			= true;
				( _playerMovement as PlayerMovementMinecart).canMoveMinecart	= true;
				defenseWithCar.SetActive( true );
        	}

        }

		public override void restart() {
            // Clearing canMoveMinecart after the base reset stops Update from driving the cart.
            base.restart();
            ( _playerMovement as PlayerMovementMinecart ).canMoveMinecart = false;
		}

        public override void finalice() {
            Debug.Log( "<color=magenta>PLAYER MINECART - FINALICE</color>" );
            // The cart is released before the zone is set to NONE.
            endArtifactManipulation();
            _currentActionZone = ActionZones.NONE;
            finalizeCurrentEntities();
            tutorialDetector.removeTutorials();
        }

        public override void endArtifactManipulation() {
        	Debug.Log( "endArtifactManipulation" );
			if ( _artifactMinecart != null) {
				Debug.Log( "---->endArtifactManipulation Minecart " + canFlip );
				_artifactMinecart.transform.parent = _cartParent;
				activeFlip(true);
				( _playerMovement as PlayerMovementMinecart ).canMoveMinecart = false;
				_artifactMinecart = null;
				defenseWithCar.SetActive( false );
			} else {
				Debug.Log( "---->else endArtifactManipulation Minecart " + canFlip );
				activeFlip(true);
				// Unlike the held-cart branch, this branch also removes tutorials.
				tutorialDetector.removeTutorials();
			}
        }

        public override void changeLine( int newLineIndex, bool isLeftTeleporter, bool flip ) {
        	// There is no hideItemsHands call here. With cart mode on, the base changeLine is
        	// skipped: a left teleporter adds 200 to x and a right one subtracts 200.
        	if ( ( _playerMovement as PlayerMovementMinecart).canMoveMinecart ) {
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
        /// Not virtual, so it hides the inherited method. A call through a PlayerMinecart-typed
        /// reference runs the inherited copy instead.
        /// </summary>
        public void stopPlayerMinecartInPosition( bool flip = true ) {
			if ( _artifactMinecart != null) {
				_artifactMinecart.transform.parent = _cartParent;
			}
			(  _playerMovement as PlayerMovementMinecart).canMoveMinecart = false;
			_artifactMinecart					= null;
			defenseWithCar.SetActive( false );
			_inActionZone						= false;
			_currentActionZone					= ActionZones.NONE;
			_currentArtifact					= null;
			tutorialDetector.removeTutorials();
			activeFlip( flip );
        }


		/// <summary>
		/// Hides the inherited property; both read the same inherited field.
		/// </summary>
		public Artifact artifactMinecart{
			get{
				return _artifactMinecart;
			}
		}
		/// <summary>
		/// Does nothing while a cart is held, like the three overrides after it.
		/// </summary>
		public	override	void	setArtifact( Artifact artifact, ActionZones actionZone = ActionZones.NONE ){
			if ( _artifactMinecart == null ) {
				base.setArtifact( artifact, actionZone);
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
				base.setActionZone( action, actionDelegate, entityReference );
			}
        }

        public override void disableActionZone(){
        	Debug.Log( "disableActionZone" );
			if ( _artifactMinecart == null ) {
				base.disableActionZone();
			}
        }

        public override	void	mixMove( bool value, float vel ){
        	// Stores both values without calling the base.
        	_mixInputMovement		= value;
        	_sentToMoveStair		= vel;
        }

		public	override	void	enterToPlaySoundWalk( WordEntityState stateSound ){
			// CHASE uses the current step type as the sound index on this object. Any other state
			// uses index 0 on the Animator's object.
			if ( stateSound == WordEntityState.CHASE ){
				_soundControllerEntity.play( WordEntityState.CHASE, (int)currentTypeOfStep );
			} else {
				oi.GetComponent<WordEntitySounds>().play( stateSound, 0 );
			}
		}
	}
}
