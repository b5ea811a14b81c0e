/*
 * Adds chain climbing to the minecart player. A trigger detector reports links tagged "Activator".
 * If the player is allowed to grab, it becomes kinematic, is parented to the touched link, and the
 * camera follows it vertically. While grabbed, Update reads the vertical axis and moves the player
 * along the link's up vector, and the jump button releases it. Leaving every overlapping link, or
 * pressing down after reaching a DOWN end, also releases it and sets a falling flag. A later floor
 * or platform collision clears that flag, and a second detector marks landings after a fast fall
 * as fatal.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen;

namespace LorriFen.Galdano {
	public class PlayerChains : PlayerMinecart {

		[SerializeField]
		private ColliderEventsController _floorDetector;
		[SerializeField]
		private ColliderEventsController _chainLinkDetector;
		[SerializeField]
		private BoxCollider2D _tutorialContact;

		/// <summary>
		/// Set by floorDetectorHandler on a fast downward hit. It is consumed when a Wordline
		/// collider is touched, and cleared after a chain-fall landing or on restart.
		/// </summary>
		private bool _killOnLanding;
		
		//Vertical movement
		private SheryanChainLink _lastChainLink;

		private bool _grabbedToChains;
		private float _inputVertical;

		private bool _cameraFollowingPlayerVertically;
		/// <summary>
		/// Links overlapping the chain detector while grabbed. When this empties on an exit event,
		/// the player drops off the chain.
		/// </summary>
		private List<SheryanChainLink> _chainsInContact = new List<SheryanChainLink>();
		private CameraWordsLevel _camera;
		/// <summary>
		/// Set by startFalling. It lets a floor or platform collision count as a landing even when
		/// the player is neither jumping nor dashing.
		/// </summary>
		private bool _isFallingForChainEnd;

		/// <summary>
		/// Tracks enter and exit of a TOP end link, so moving up is blocked only while that link
		/// overlaps.
		/// </summary>
		private bool _topOfChainReached;
		/// <summary>
		/// Set only by a DOWN end link while grabbed, and cleared on each grab. Once set, pressing
		/// down releases the player.
		/// </summary>
		private bool _downOfChainReached;

		protected override void Awake(){
			base.Awake ();

			_floorDetector.triggerEventHandler = floorDetectorHandler;
			_chainLinkDetector.triggerEventHandler = chainLinkDetectorHandler;

			_camera = Camera.main.GetComponent<CameraWordsLevel> ();

			// Swaps the inherited appear component for a PlayerAppearMask on the same object.
			Destroy (_playerAppear);
			_playerAppear = gameObject.AddComponent<PlayerAppearMask> ();
		}

		public override void restart (){
			base.restart ();
			
			_killOnLanding = false;
			_grabbedToChains = false;
			_chainsInContact.Clear ();
			_cameraFollowingPlayerVertically = false;

			_isFallingForChainEnd = false;
			_camera.changeMovementType (CameraWordsLevel.MovementType.VERTICAL);

			_topOfChainReached = false;
		}	

		private void floorDetectorHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
			if (!onEnter) {
				return;
			}

			// Only enter events matter. For example, a velocity.y of -1200 on touching the floor
			// arms _killOnLanding, while -900 does not.
			if (hitObject.gameObject.tag == "Floor" || hitObject.gameObject.tag == "Platform") {
				Debug.Log ("<color=orange>_rigi.velocity.y: </color>" + _rigi.velocity.y);
				if (_rigi.velocity.y < -1000) {
					Debug.Log("<color=orange>_killOnLanding es puesto en true.</color>");
					_killOnLanding = true;
				}
			}
		}

		public override void OnCollisionEnter2D(Collision2D col) {
			Debug.Log ("<color=green>OnCollisionEnter2D - col.gameObject.tag: </color>" + col.gameObject.tag + "- col.gameObject.name: " + col.gameObject.name + " - _isFallingForChainEnd: " + _isFallingForChainEnd);

			//line
			var line = col.gameObject.GetComponentInParent<Wordline>();
			if (line != null) {
				_currentLine = line.id;
				Debug.Log ("<color=orange>_killOnLanding: </color>" + _killOnLanding);
				// A fast landing kills only when the player is not holding the chain.
				if (_killOnLanding && !_grabbedToChains) {
					transform.parent = null;
					showDying (true);
				}
				// The first Wordline contact after climbing returns the camera from following the
				// player to its vertical mode.
				if (_cameraFollowingPlayerVertically) {
					_camera.changeMovementType (CameraWordsLevel.MovementType.VERTICAL);
					_cameraFollowingPlayerVertically = false;
				}
			} else {
				Debug.Log ("<color=purple>--- line es nulo !!! ---</color>");
			}

			if( (col.gameObject.tag == "Floor") || (col.gameObject.tag == "Platform")) {
				// The landing logic runs only after a jump, a dash, or a fall off a chain.
				if (_playerJump.isJump || _isDashing || _isFallingForChainEnd) {
					Debug.Log ("<color=purple>--- entro aqui 1 ---</color>");
					if (col.gameObject.tag == "Platform") {
						_isPlatform = true;
					}
						
					// The idle animation is shown only for a survivable landing, and the kill flag
					// is then cleared so it cannot affect the next landing.
					if(_isFallingForChainEnd) {
						_isFallingForChainEnd = false;
						if (!_killOnLanding) {
							showIdle ();
						}
						_killOnLanding = false;
					}

					_isGrounded = true;

					_playerJump.deactiveJump ();

					if (_isJump) {				
						//SOUND
						_soundControllerEntity.play (WordEntityState.LANDING, (int)currentTypeOfStep);			
					}

					// Drops links left over from climbing so a stale count cannot trigger a
					// release later.
					_chainsInContact.Clear ();
					Debug.Log ("<color=purple>--- entro aqui 2 ---</color>");

					// A dash landing returns here so movement is not re-enabled mid-dash.
					if (_isDashing) {
						return;
					}

					if(!_inZoomMode && !_playerAppear.enabled && !_playerDying.enabled && !_playerDamage.enabled) {
						activeMovement (true);
					}
				}
			}	
		}

		private void grabToChains(){
			Debug.Log ("<color=magenta>--- grabToChains ---</color>");
			
			showClimbing ();
			_tutorialContact.enabled = false;

			_rigi.velocity = Vector2.zero;
			// Kinematic mode stops gravity from acting, so position comes only from the Translate
			// calls in updateMovement.
			_rigi.isKinematic = true;

			_grabbedToChains = true;
			_downOfChainReached = false;

			_camera.followPlayerVertically (transform);
			_cameraFollowingPlayerVertically = true;

			PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.CLIMBING);
		}

		public void releaseFromChains(){
		}

		/// <summary>
		/// Chain input is handled only while grabbed; the numbers passed to _control select the
		/// axis and the button.
		/// </summary>
		protected void Update(){
			base.Update ();
			if (!_grabbedToChains) {
				return;
			}

			_inputVertical = _control.detectAxis (5);
			updateMovement ();
			_control.detectButtonDown (6, startJumpInRope);
		}

		private void updateMovement(){			
			// Input beyond ±0.5 counts as a press. Movement is 150 units per second along the
			// link's up vector, so about 2.5 units per frame at 60 fps.
			if (_inputVertical > 0.5f && !_topOfChainReached) {
				transform.Translate (_lastChainLink.transform.up * Time.deltaTime * 150f, Space.Self);
		
			} else if (_inputVertical < -0.5f) {
				if (_downOfChainReached) {
					Debug.Log("<color=red>FINALIZA CADENA POR CONTACTO CON EL FINAL.</color>");
					_lastChainLink = null;
					endChainContact ();
					_animationManager.play ("JumpStart");

					PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.FALLING);
				
				} else {
					transform.Translate (-_lastChainLink.transform.up * Time.deltaTime * 150f, Space.Self);
				}
			}

			// The release branch above clears _grabbedToChains and nulls _lastChainLink, so this
			// guard keeps the realignment from dereferencing null. The realignment snaps x onto
			// the link's axis and matches its rotation.
			if (_grabbedToChains) {
				transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
				transform.up = _lastChainLink.transform.up;
			}
		}

		private void chainLinkDetectorHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
			if(hitObject.tag != "Activator") {
				return;
			}

			var chainLink = hitObject.GetComponent<SheryanChainLink>();
			if(chainLink == null) {
				return;
			}

			Debug.Log ("<color=magenta>chainLinkDetectorHandler</color>");

			// End links never start a grab; they only set the top or bottom flags.
			if(chainLink.isEndOfChain) {
				Debug.Log ("<color=magenta>isTopOfChain - </color>" + onEnter);
				if(chainLink.endType == SheryanChainLink.ChainEnd.TOP) {
					_topOfChainReached = onEnter;
				}else if(chainLink.endType == SheryanChainLink.ChainEnd.DOWN && _grabbedToChains) {
					_downOfChainReached = true;
				}
				return;
			}

			if(onEnter){
				// The grab happens first, so the same enter event then makes this link the current
				// one.
				if(!_grabbedToChains && canGrabToChain(chainLink)) {
					grabToChains ();
				}

				if(!_grabbedToChains) {
					return;
				}

				updateChainLinkInContact (chainLink);

				// The Contains check keeps each link in the list once, so the count matches the
				// links actually overlapping.
				if(!_chainsInContact.Contains(chainLink)) {
					_chainsInContact.Add (chainLink);
					Debug.Log("<color=magenta>se agrega: " + chainLink + " - count: " + _chainsInContact.Count + "</color>");
				}

			} else {
				// Release happens only when the last overlapping link exits.
				if(_chainsInContact.Contains(chainLink)) {
					_chainsInContact.Remove (chainLink);
					Debug.Log("<color=magenta>se retira: " + chainLink + " - count: " + _chainsInContact.Count + "</color>");
					if(_chainsInContact.Count == 0) {
						Debug.Log("<color=magenta>aqui 3 sale de cadena</color>");
						_lastChainLink = null;
						endChainContact ();
						_animationManager.play ("JumpStart");

						PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.FALLING);
					}
				}
			}
		}

		/// <summary>
		/// A grab is refused while the player holds an item, is already grabbed, is dying, or is in
		/// the CART zone. It is also refused when moving away from the link: with a velocity.x of 5
		/// and the player at x 10 beside a link at 8, dist is 2, so the result is false. A
		/// velocity.x of zero always passes the direction check.
		/// </summary>
		private bool canGrabToChain(SheryanChainLink chainLink){
			if(_currentHandItem != null || _grabbedToChains || _playerDying.enabled) {
				return false;
			}

			if(_currentActionZone == ActionZones.CART) {
				return false;
			}

			var hv = _rigi.velocity.x;

			var dist = this.transform.position.x - chainLink.transform.position.x;
			if((hv > 0 && dist > 0) || (hv < 0 && dist < 0)) {
				return false;
			}

			return true;
		}

		/// <summary>
		/// Parenting makes the player move with the link, and zeroing local x centres the player on
		/// it.
		/// </summary>
		private void updateChainLinkInContact(SheryanChainLink chainLink){
			Debug.Log ("updateChainLinkInContact: " + chainLink.name);

			_lastChainLink = chainLink;

			transform.parent = _lastChainLink.transform;
			transform.localPosition = new Vector3(0, transform.localPosition.y, transform.localPosition.z);
		}

		/// <summary>
		/// The guard makes repeat calls do nothing. The order of steps is: restore controls and
		/// physics, unparent, reset rotation, re-enable the tutorial contact, then mark falling.
		/// </summary>
		private void endChainContact(){
			if(!_grabbedToChains) {
				return;
			}

			Debug.Log("<color=magenta>endChainContact</color>");
			
			activeFlip (true);
			activeMovement (true);
			
			_rigi.isKinematic = false;
			_grabbedToChains = false;

			transform.parent = null;
			PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.IDLE);
			transform.eulerAngles = Vector3.zero;

			_tutorialContact.enabled = true;

			startFalling ();
		}

		/// <summary>
		/// endChainContact reports IDLE first, and JUMP is reported after the jump starts.
		/// </summary>
		private void startJumpInRope(string param){
			Debug.Log ("<color=red>startJumpInRope</color>");

			endChainContact ();
			_playerJump.enabled = true;
			_playerJump.showJump ();

			PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.JUMP);
		}

		public void startFalling(){
			Debug.Log ("<color=red>startFalling</color>");

			_isGrounded = false;
			_isFallingForChainEnd = true;
		}

		public SheryanChainLink lastChainLink{ get { return _lastChainLink;} } 
		public bool grabbedToChains { get { return _grabbedToChains;} }
	}
}
