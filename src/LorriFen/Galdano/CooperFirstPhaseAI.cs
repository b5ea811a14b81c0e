/*
 * Runs a boss that hides off-screen and reappears through teleporters. startShowTele waits briefly
 * in showPortal and then places the boss at a teleporter with TELEPORT substate 1. When the
 * portal_out animation completes, the boss chases, and Update turns it back once the player passes
 * it. Entering a teleporter while heading back calls hideTeloport with substate 2. When the
 * portal_in animation completes, disapear parks the boss far away and, after a lethal hit, raises
 * finishPhase. Fire hits stun the boss for eight seconds and leave it open to normal damage.
 */
using System;
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CooperFirstPhaseAI : MobAI
	{
		public Animator blood;
		public ParticleSystem puff;

		private GameObject _stopFirstMovement;
		/// <summary>
		/// Parking position used by disapear while the boss is hidden.
		/// </summary>
		private Vector3 _posDisapear = new Vector3(1000, 1000, 0);
		/// <summary>
		/// Holds -1 whenever the boss is not standing inside a teleporter trigger.
		/// </summary>
		private int _indexTele = -1;
		private TeleporterCooper _lastTelePlayer;
		private Coroutine _coroutineShowTele;
		private int _currentLineCooper;
		private LevelCooperBossFirstPhase _levelCooper;
		private bool _canHide = true;
		private Word _torch;
		private BoxCollider2D _portalBoxCol;
		/// <summary>
		/// Cleared by hideTeloport and set again by showCooper, so hits land only while the boss is
		/// showing.
		/// </summary>
		private bool _canDamage = true;
		/// <summary>
		/// Allows one stun per appearance. Only disapear and finalize set it back.
		/// </summary>
		private bool _canStun = true;

		public Action finishPhase;
		public Action<int> portalEnter;
		public Action<int> portalExit;
		public Action<int> portalUsed;
		public Action attackPlayerDelegate;

		private bool _canShowHimself;
		private bool _isVisible;
		private bool _backToBase;
		private bool _isInTele;
		private bool _playerLeftInStun;
		private bool _isStun;
		private bool _isDead;
		private bool _finishTeleExit;

		public override void initialize ()
		{
			base.initialize ();

			_entity.defense [0].triggerEventHandler = defenseColliderHit;
			// Update does nothing until disapear sets this again, so the boss stays inactive until
			// its first portal_in animation completes.
			_initialized = false;

			_currentLineCooper = _entity.word.lineIndex;
			_torch = this.GetComponent<AutonomousEntity> ().level.GetComponent<LevelCooperBossFirstPhase> ().torch;

			finishTeleportExit();
		}

		protected override void initializeFSM ()
		{
			_statesMachine = new CooperFSM (_entity, this, _animations, _movement, _sounds);
		}

		public override void finalize ()
		{
			Debug.Log ("finalize Cooper");
			base.finalize ();
			_animations.animator.gameObject.SetActive (true);

			if (_stopFirstMovement != null) {
				_stopFirstMovement.SetActive (true);
			}

			// Stopping these prevents a pending returnStun, activatePortalInShow or showPortal
			// from acting on the reset state.
			StopAllCoroutines ();
			CancelInvoke ();

			_canShowHimself = false;
			_isVisible = false;
			_backToBase = false;
			_isInTele = false;
			_playerLeftInStun = false;
			_canHide = true;
			_isStun = false;
			_canDamage = true;
			_finishTeleExit = false;

			Debug.Log ("_indexTele: " + _indexTele);
			// The assignments in this method restore the same values the fields start with.
			_indexTele = -1;

			_isDead = false;
			_canStun = true;

			if(_portalBoxCol != null){
				_portalBoxCol.enabled = true;
			}
		}

		private void defenseColliderHit (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			if (onEnter) {
				// Triggers are recognised by object name. The StopCopper object is switched off
				// after its first contact, so it fires only once until finalize re-enables it.
				if (hitObject.name == "StopCopper") {
					_stopFirstMovement = hitObject;
					hideTeloport ();
					_stopFirstMovement.SetActive (false);
				}

				if (hitObject.name == "TeleCooper" ) {
					_isInTele = true;
					_indexTele = hitObject.GetComponent<TeleporterCooper> ().index;
					if (portalEnter != null) {
						portalEnter (_indexTele);
					}

					// While heading back, touching a teleporter hides the boss at once.
					if (_backToBase) {
						hideTeloport ();
					}
				}
			} else {
				if (hitObject.name == "TeleCooper") {
					_isInTele = false;
					Debug.Log ("_indexTele: " + _indexTele);
					_indexTele = -1;
					if (portalExit != null) {
						// The index is read from the teleporter that was left, because _indexTele
						// has already been reset to -1.
						portalExit (hitObject.GetComponent<TeleporterCooper> ().index);
					}
				}
			}
		}

		protected override void animationCompletedEvent(string animationName) {
			base.animationCompletedEvent (animationName);
			switch (animationName) {
			case "portal_out":
				finishTeleportExit ();
				break;
			case "portal_in":
				disapear ();
				break;
			// After an attack the boss heads back. It hides if it is inside a teleporter;
			// otherwise it turns away from the player and chases.
			case "attack":
				_backToBase = true;
				if (_isInTele) {
					hideTeloport();
					return;
				}
				avoidPlayer ();
				proposeNextState (WordEntityState.CHASE);
				break;
			case "teleport":
				checkPlayerAfterTele ();
				break;
			case "damage":
				returnStun ();
				break;
			default:
				break;
			}

		}

		private void lookPlayer(){
			if (_currentLineCooper > _player.currentLine && _movement.currentDirection > 0) {
				proposeNextState (WordEntityState.TURN);
			}

			if (_currentLineCooper < _player.currentLine && _movement.currentDirection < 0) {
				proposeNextState (WordEntityState.TURN);
			}

			if (_currentLineCooper == _player.currentLine) {
				if (transform.position.x > _player.transform.position.x && _movement.currentDirection > 0) {
					proposeNextState (WordEntityState.TURN);
				}
				if (transform.position.x < _player.transform.position.x && _movement.currentDirection < 0) {
					proposeNextState (WordEntityState.TURN);
				}
			}
		}

		/// <summary>
		/// The mirror of lookPlayer. Each condition uses the opposite direction sign, so the boss
		/// ends up facing away from the player.
		/// </summary>
		private void avoidPlayer(){
			Debug.Log ("avoidPlayer");
			if (_currentLineCooper > _player.currentLine && _movement.currentDirection < 0) {
				proposeNextState (WordEntityState.TURN);
			}

			if (_currentLineCooper < _player.currentLine && _movement.currentDirection > 0) {
				proposeNextState (WordEntityState.TURN);
			}

			if (_currentLineCooper == _player.currentLine) {
				
				if (transform.position.x > _player.transform.position.x && _movement.currentDirection < 0) {
					proposeNextState (WordEntityState.TURN);
				}
				if (transform.position.x < _player.transform.position.x && _movement.currentDirection > 0) {
					proposeNextState (WordEntityState.TURN);
				}
			}
		}

		/// <summary>
		/// While heading back, the boss only turns away from a player on the same line. Otherwise
		/// it faces the player. CHASE is proposed in both cases.
		/// </summary>
		private void checkPlayerAfterTele(){
			Debug.Log ("<color=white> El back to base en el check player after tele: </color>" + _backToBase);
			if (_backToBase) {
				if (_currentLineCooper == _player.currentLine) {

					if (transform.position.x > _player.transform.position.x && _movement.currentDirection < 0) {
						proposeNextState (WordEntityState.TURN);
					}
					if (transform.position.x < _player.transform.position.x && _movement.currentDirection > 0) {
						proposeNextState (WordEntityState.TURN);
					}
				}
			} else {
				lookPlayer ();
			}

			proposeNextState(WordEntityState.CHASE);
		
		}

		public void chaseAfterPlayerTeleported(){
			// Ignored while heading back or during TELEPORT substate 0.
			if (_backToBase || (currentState == WordEntityState.TELEPORT && currentSubStateId == 0))
				return;

			lookPlayer ();
			proposeNextState (WordEntityState.CHASE);

		}

		public override void teleported (int destinationIndex)
		{
			proposeNextState (WordEntityState.TELEPORT, 0);
			// The destination index is stored as the boss's line, and lookPlayer and avoidPlayer
			// compare against it.
			_currentLineCooper = destinationIndex;
		}


		/// <summary>
		/// Marks the exit as done, which lets Update start its turn-back check. IDLE is proposed
		/// before CHASE.
		/// </summary>
		private void finishTeleportExit(){
			_finishTeleExit = true;

			proposeNextState (WordEntityState.IDLE);

			proposeNextState (WordEntityState.CHASE, currentSubStateId);
		}

		private void hideTeloport(){
			
			// Hiding is blocked while the boss is stunned.
			if (!_canHide)
				return;
			Debug.Log ("hideTeloport");
			if (portalUsed != null) {
				// _indexTele is -1 when the boss is outside any teleporter trigger.
				portalUsed (_indexTele);
			}

			_canDamage = false;
			proposeNextState(WordEntityState.TELEPORT, 2);

		}

		private void disapear(){
			// Hiding the animator and parking the boss ends an appearance. The per-appearance
			// flags are reset so the next showCooper starts fresh.
			_animations.animator.gameObject.SetActive (false);
			transform.position = _posDisapear;
			_isVisible = false;
			_backToBase = false;
			_initialized = true;
			_finishTeleExit = false;
			_canStun = true;

			// A lethal hit only sets _isDead, so the phase ends after this hide animation
			// completes.
			if (_isDead) {
				if (finishPhase != null) {
					finishPhase ();
				}
			}
		}



		public void startShowTele(TeleporterCooper tele){
			if (_player.isDying || _player.isDead || _player.GetComponent<PlayerRebirth>().enabled || _isDead)
				return;
			
			// The teleporter is recorded even while the boss is visible, but no new appearance
			// starts then. Restarting the coroutine makes only the latest request count.
			_lastTelePlayer = tele;
			if (_isVisible)
				return;
			
			if (_coroutineShowTele != null)
				StopCoroutine (_coroutineShowTele);
			_coroutineShowTele = StartCoroutine (showPortal (tele));
		}

		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity )
		{	
			if (!_canDamage)
				return;
			
			// For example, with 10 hit points, a hit of 10 leaves 0, which is not above 0, so it
			// takes the lethal branch.
			if (_entity.hitPoints - points > 0) { 
				if (element == WordEntity.Element.FIRE) {
					// A non-lethal fire hit stuns the boss instead of costing hit points.
					stun (null);
				} else {
					// Other elements cost hit points only if the HURT transition is accepted.
					if (proposeNextState (WordEntityState.HURT)) {
						blood.gameObject.SetActive (true);
						blood.Play ("BloodSplash", 0, 0f);
						_entity.modifyHitPoints(-points);

						if (_lifeBar != null)
							_lifeBar.cropSprite (points);

						// Completing the damage animation calls returnStun, so a pending timed
						// call is cancelled to avoid a second one.
						CancelInvoke ("returnStun");
						_animations.animator.Play ("Copper_damage");
					}
				}
			} else {
				
				if (_isDead) 
					return;
				// The lethal hit ends any stun, marks the boss dead and disables pausing.
				// finishPhase waits for disapear.
				returnStun ();
				blood.gameObject.SetActive (true);
				blood.Play ("BloodSplash", 0, 0f);
				_entity.modifyHitPoints(-points);

				if (_lifeBar != null)
					_lifeBar.cropSprite (points);

				_isDead = true;
				GlobalValues.set(ConstValues.CAN_PAUSE, false);
			}
		}

		public void stun(BoxCollider2D colTorch){
			if (_isStun || !_canStun)
				return;
			Debug.Log ("stun");
			puff.Clear ();
			puff.Play ();

			// The fire path passes null, so returnStun then has no collider to re-enable.
			_portalBoxCol = colTorch;

			_torch.GetComponent<BoxCollider2D> ().enabled = true;

			proposeNextState (WordEntityState.IDLE);

			_animations.animator.Play ("Copper_stun");
			_sounds.play(WordEntityState.HURT, 1);

			_isStun = true;
			_canStun = false;

			// The boss cannot hide while stunned and is marked as heading back, so its next
			// teleporter entry after recovery hides it.
			_canHide = false;

			_backToBase = true;

			// Which side the player is on is recorded now, and returnStun uses it later to choose
			// the facing.
			if (_player.transform.position.x > transform.position.x) {
				_playerLeftInStun = false;
			} else {
				_playerLeftInStun = true;
			}

			_movement.stop();

			Invoke ("returnStun", 8f);
		}

		/// <summary>
		/// Re-enables the stored collider and allows hiding again. Inside a teleporter the boss
		/// hides. Otherwise it turns so its direction is positive when the player was at or left of
		/// its x, negative otherwise, and then chases.
		/// </summary>
		private void returnStun(){
			Debug.Log ("returnStun");
			if(_portalBoxCol != null){
				_portalBoxCol.enabled = true;
			}

			_isStun = false;
			_canHide = true;

			if (_isInTele) {
				hideTeloport();
				return;
			}

			if (_playerLeftInStun) {
				if (_movement.currentDirection < 0) {
					proposeNextState (WordEntityState.TURN);
				}
				proposeNextState (WordEntityState.CHASE);
			} else {
				if (_movement.currentDirection > 0) {
					proposeNextState (WordEntityState.TURN);
				}
				proposeNextState (WordEntityState.CHASE);
			}
		}

		/// <summary>
		/// After 0.5 seconds the boss appears only if allowed. When the teleporter's exit side
		/// matches the player's side, it appears at that teleporter. Otherwise it uses the
		/// neighbouring teleporter on the other side, and nothing happens if that neighbour is
		/// null.
		/// </summary>
		private IEnumerator showPortal(TeleporterCooper tele){
			Debug.Log ("showPortal");
			yield return new WaitForSeconds (0.5f);
			if (!_canShowHimself)
				yield break;
			
			if (tele.exitLeft && _player.isLeft) {
				if (_movement.currentDirection > 0) {
					_movement.turn ();
				}
				showCooper(tele.transform.position);
				yield break;
			}

			if (!tele.exitLeft && !_player.isLeft) {
				if (_movement.currentDirection < 0) {
					_movement.turn ();
				}
				showCooper(tele.transform.position);
				yield break;

			}

			if (tele.exitLeft && !_player.isLeft) {
				if (tele.leftTele != null) {
					if (_movement.currentDirection < 0) {
						_movement.turn ();
					}	
					showCooper(tele.leftTele.transform.position);
				}
				yield break;
			}

			if (!tele.exitLeft && _player.isLeft) {
				if (tele.rightTele != null) {
					if (_movement.currentDirection > 0) {
						_movement.turn ();
					}
					showCooper(tele.rightTele.transform.position);
				}
				yield break;
			}

		}

		private void showCooper(Vector3 pos){
			Debug.Log ("showCooper");
			// The boss can take damage again for this appearance.
			_canDamage = true;
			transform.position = pos;

			_animations.animator.gameObject.SetActive (true);
			proposeNextState (WordEntityState.TELEPORT, 1);

			_isVisible = true;

			// The delay means the portalUsed callback reads _indexTele after the boss has been
			// moved to the teleporter.
			Invoke ("activatePortalInShow", 0.1f);
		}

		private void activatePortalInShow(){
			if (portalUsed != null) {
				portalUsed (_indexTele);
			}
		}

		protected override void registerDamageToTargets()
		{
			for (int a = 0; a < _detectedPlayers.Count; a++)
			{
				// attackPlayerDelegate fires once for each detected player.
				_detectedPlayers[a].showDamage(_entity.elementalAttackStrength[0], Mathf.RoundToInt(_entity.ToAutonomousEntity().damage), true);
				if (attackPlayerDelegate != null)
					attackPlayerDelegate ();
			}
		}

		protected override void chaseState ()
		{
			// Chasing here only checks for the switch to ATTACK.
			if (_perception.playerInAttackZone) {
				proposeNextState (WordEntityState.ATTACK);
				return;
			}
		}

		protected override void idleState ()
		{
		}


		/// <summary>
		/// The turn-back check only fires when the boss is visible, not stunned, has finished its
		/// exit and is moving away from the player's side. Setting _backToBase makes it fire once
		/// per appearance.
		/// </summary>
		void Update(){
			if (!_initialized)
				return;
			
			processCurrentState ();

			if (_isVisible && !_isStun && _finishTeleExit) {
				if (!_backToBase && _movement.currentDirection < 0 && !_player.isLeft) {
					proposeNextState (WordEntityState.TURN);
					proposeNextState (WordEntityState.CHASE);
					_backToBase = true;
					if (_isInTele) {
						hideTeloport();
					}
				} else if (!_backToBase && _movement.currentDirection > 0 && _player.isLeft) {
					proposeNextState (WordEntityState.TURN);
					proposeNextState (WordEntityState.CHASE);
					_backToBase = true;
					if (_isInTele) {
						hideTeloport();
					}
				}

			}

		}


		public void changeCanShowHimself(bool can){
			// Requests are ignored while the player is dying, dead or being reborn.
			if (_player.isDying || _player.isDead || _player.isRebirth)
				return;
			
			_canShowHimself = can;
		}

		public void changeBackToBase(bool change){
			_backToBase = change;
		}

	}
}
