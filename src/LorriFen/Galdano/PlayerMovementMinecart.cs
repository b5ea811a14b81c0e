/*
 * Drives player movement in two modes chosen by canMoveMinecart. Cart mode reads raw horizontal
 * input at speed 250 and pushes or pulls the PlayerMinecart's held cart. Otherwise input goes
 * through the base checkDirection and movementAxisX at speed 500. Animation names are sent to the
 * state manager only when they change.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class PlayerMovementMinecart : PlayerMovement{
        public bool isMoving {
            get;
            private set;
        }

		bool		_canMoveMinecart;
		bool		_grabLeftPart;
		int			_invertPositionMovement;
		string		_stateMinecart;
		string		_currentState;
		bool		_isMineCartInPosition;

		protected override void Update() {
			if ( _canMoveMinecart ) {
				_speed				= 250.0f;
				_inputX				= _player.control.detectAxisRaw( RewiredActions.Horizontal );
				movementAxisXMinecart();
			} else {
				_speed				= 500.0f;
				if( _onlyRun || _onlyWalk ) {
					_inputX			= _player.control.detectAxisRaw( RewiredActions.Horizontal );
					_inputY			= _player.control.detectAxisRaw( RewiredActions.Vertical );
					if ( _player.mixInputMovement ){
						// Mixing folds vertical input into horizontal: x 0 and y 1 become x 1,
						// while any nonzero x sets y to 0.
						if( _inputX == 0 ) {
							_inputX		= _inputY;
						} else {
							_inputY		= 0.0f;
						}
					}
				} else {
					_inputX			= _player.control.detectAxis( RewiredActions.Horizontal );
					_inputY			= _player.control.detectAxis( RewiredActions.Vertical );
					if ( _player.mixInputMovement ){
						if( _inputX == 0 ) {
							_inputX		= _inputY;
						} else {
							_inputY		= 0.0f;
						}
					}
				}
				checkDirection();
				movementAxisX();
			}
		}

		protected void movementAxisXMinecart() {
			// Relies on the player being a PlayerMinecart that holds a cart.
			if ( _inputX == 0 || _isColliding) {
				showAnimMinecart( "Haimrik_mineCar" );
				( _player as PlayerMinecart ).artifactMinecart.artifactStand();
				isMoving = false;
			} else {
				// With grabLeftPart true (factor 1), input -1 gives -1, which means pulling, and
				// input 1 means pushing. grabLeftPart false reverses this.
				if ( ((Mathf.Sign(_inputX) * _invertPositionMovement) < 0.0f) ) {
					showAnimMinecart( "Haimrik_pulling" );
				} else {
					showAnimMinecart( "Haimrik_pushing" );
				}
				isMoving = true;
				// Vector2.right.x is 1, so this is ±250.
				float directionToMove = Vector2.right.x * _speed * Mathf.Sign( _inputX );
				applyVelocity(directionToMove, _rigi.velocity.x);
				( _player as PlayerMinecart ).artifactMinecart.setInputPosition( transform.position, (int)Mathf.Sign(_inputX ));
			}
		}

		public	bool	canMoveMinecart{
			get{
				return _canMoveMinecart;
			}
			set{
				_canMoveMinecart	= value;
				// Clearing the cached name lets the next session replay its first animation, even
				// when that name is unchanged.
				if ( !_canMoveMinecart ) {
					_currentState	= string.Empty;
				}
			}

		}
		public	bool	grabLeftPart{
			get{
				return _grabLeftPart;
			}
			set{
				_grabLeftPart	= value;
				if ( _grabLeftPart ) {
					_invertPositionMovement		= 1;
				} else {
					_invertPositionMovement		= -1;
				}
			}

		}
		private void	showAnimMinecart( string newState ) {

			if ( newState == _currentState ) {
				return;
			}
			_currentState		= newState;
			_animationManager.play( _currentState, null );
		}

		public	void		setMineCartInPosition(){
			_isMineCartInPosition = true;
			// Writes the field directly, bypassing the setter, so _currentState is not cleared.
			_canMoveMinecart = false;
		}
	}
}
