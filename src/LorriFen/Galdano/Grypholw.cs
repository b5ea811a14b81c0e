/*
 * Drives a flying boss enemy. appear plays its entry, and animation-complete callbacks chain rise
 * and exitScreen into an endless attack loop. Each dive goes from an alternating screen corner
 * toward the player, then waitAttack schedules the next. attackWitter ends the loop once the
 * current dive and exit flight finish, then flies at the witter. smash dives to smashPos and hands
 * off to changePhaseWitter. _coroutineMovement holds the one tracked movement; stopMovement
 * cancels it before a new path starts.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Grypholw : MonoBehaviour
	{
		public Transform cornerLeft;
		public Transform cornerRight;
		public Transform endDown;
		public ColliderEventsController attackCollider;
		public Transform line;
		public Witter witter;
		public ChangePhaseWitter changePhaseWitter;
		public Word catapult;
		public Animator bloodSplash;
		public Transform smashPos;

		private WordsLevel _level;
		private Player _player;
		private Animator _animator;
		private AnimationEventsController _animationController;
		/// <summary>
		/// Latest moveFromTo run; stopMovement can only stop the coroutine stored here.
		/// </summary>
		private Coroutine _coroutineMovement;
		/// <summary>
		/// True while the player is inside attackCollider. damagePlayer checks it at the attack
		/// animation's hit frame.
		/// </summary>
		private bool _canDamagePlayer;
		/// <summary>
		/// Flipped after every dive, so dives alternate corners, starting from the right after
		/// reset.
		/// </summary>
		private bool _attackLeft;
		private bool _canAttackPlayer = true;
		/// <summary>
		/// True for the length of a dive; startAttackWitter waits for it to clear.
		/// </summary>
		private bool _isAttacking;
		private bool _exitScreen;
		private Transform _initParent;
		private WordEntitySounds _sound;
		/// <summary>
		/// Stays false until attack first runs, so the sensor ignores the player during the entry
		/// sequence.
		/// </summary>
		private bool _completeAppear;

		void Start()
		{
			_level = GetComponentInParent<WordsLevel>();
			_animator = GetComponentInChildren<Animator>();
			_animationController = _animator.GetComponent<AnimationEventsController>();
			_animationController.initialize(animationComplete, animationTrigger);

			attackCollider.triggerEventHandler = sensorTriggerEvent;

			endDown.parent = line;

			_initParent = transform.parent;

			_sound = GetComponent<WordEntitySounds>();

			// The corners are parented to the main camera with mirrored local offsets, so dives
			// always start from the same two screen corners wherever the camera is.
			cornerLeft.transform.parent = Camera.main.transform;
			cornerRight.transform.parent = Camera.main.transform;

			cornerLeft.transform.localPosition = new Vector3(-1348f, 780, 1136);
			cornerRight.transform.localPosition = new Vector3(1348, 780, 1136);

			// Starts hidden; appear or attack reactivates it.
			gameObject.SetActive(false);
		}

		private void sensorTriggerEvent(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
		{
			if(!_completeAppear) return;
			if(onEnter){
				if(hitObject.tag == "Player"){
					_canDamagePlayer = true;
					_animator.Play("Gryphowl_attack");
					_sound.play(WordEntityState.ATTACK,1);
				}
			}else{
				if(hitObject.tag == "Player"){
					_canDamagePlayer = false;
				}
			}
		}

		//animation Action
		private void animationComplete(string animName)
		{
			switch(animName){
			case "appear":
				StartCoroutine(rise());
				break;
			case "rise":
				StartCoroutine(exitScreen());
				break;
			case "smash":
				stopMovement();
				_animator.Play("Gryphowl_fly");
				// After a smash the boss flies 3000 units right at 600 units per second.
				_coroutineMovement = StartCoroutine(moveFromTo(transform.position, transform.position + new Vector3(3000f,0,0), 600, null));
				break;
			case "attack":
			case "attack_witter":
				_animator.Play("Gryphowl_fly");
				break;
			}
		}
		private void animationTrigger(string animName, int index)
		{
			switch(animName){
			case "attack":
				damagePlayer();
				break;
			case "attack_witter":
				bloodSplash.gameObject.SetActive(true);
				witter.showReleaseGrypholw();
				// Witter hit frame: shows blood, releases the witter and rises 1000 units.
				_coroutineMovement = StartCoroutine(moveFromTo(transform.position, transform.position + new Vector3(0f,1000f,0f), 500f, null));
				break;
			}
		}

		//save for reset
		public void reset()
		{
			// CancelInvoke drops pending attack and savePoint calls. StopAllCoroutines ends
			// movement, rise, exitScreen and startAttackWitter.
			CancelInvoke();
			StopAllCoroutines();
			transform.parent = _initParent;
			_canAttackPlayer = true;
			_isAttacking = false;
			transform.localRotation = Quaternion.identity;
			_attackLeft = false;
			_canDamagePlayer = false;
			_exitScreen = false;

			attackCollider.GetComponent<BoxCollider2D>().enabled = true;

			// Undoes the y mirroring that right-corner dives apply.
			transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.y), transform.localScale.z);

			gameObject.SetActive(false);
			_completeAppear = false;

			bloodSplash.gameObject.SetActive(false);

			Debug.Log ("<<<---reset--->>>");
		}
		public void savePoint()
		{
			Debug.Log ("<<<---savePoint--->>>");
			// Restarts the attack loop 5 seconds later; attack reactivates the object itself.
			Invoke("attack", 5);
		}

		//Function for eventWord
		public void appear(Vector3 pos)
		{
			catapult.entitiesData[0].entity.sensor[0].GetComponent<BoxCollider2D>().enabled = true;

			// _player is set only here, and posBeyondPlayer and damagePlayer dereference it, so
			// appear must run before any attack.
			_player = _level.levelsManager.player;

			transform.position = pos;

			gameObject.SetActive(true);

			// Passing layer 0 and time 0 restarts the clip from its start even if it is already
			// playing.
			_animator.Play("Gryphowl_appear", 0, 0);

			_sound.play(WordEntityState.ATTACK,0);
		}

		IEnumerator rise()
		{
			_animator.Play("Gryphowl_rise");
			yield return new WaitForSeconds(0.5f);
			_coroutineMovement = StartCoroutine(moveFromTo(transform.position, transform.position + new Vector3(0,1000f,0), 1000, null));
		}

		IEnumerator exitScreen()
		{
			stopMovement();
			_animator.Play("Gryphowl_fly");
			// 2000 units at 600 per second takes about 3.3 s. The 3 s wait ends first, and
			// attack's stopMovement cuts the flight short.
			_coroutineMovement = StartCoroutine(moveFromTo(transform.position, transform.position + new Vector3(2000f,0,0), 600, null));
			yield return new WaitForSeconds(3);
			_exitScreen = true;
			attack();
		}

		public void endDownParent(Transform parent)
		{
			endDown.transform.parent = parent;
		}

		public void attack()
		{
			// Set before the _canAttackPlayer check, so the sensor is armed even when dives are
			// disabled.
			_completeAppear = true;

			Debug.Log("attack Grypholw");
			if(!gameObject.activeSelf){
				gameObject.SetActive(true);
			}

			if(!_canAttackPlayer) return;

			// rotateTo rotates relative to the current angle, so the previous dive's rotation must
			// be cleared or angles would accumulate.
			transform.localRotation = Quaternion.identity;
			transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.y), transform.localScale.z);
			_animator.Play("Gryphowl_smash1");
			_isAttacking = true;
			_sound.play(WordEntityState.ATTACK,0);
			stopMovement();
			if(_attackLeft){
				// endDown is placed 4500 units past the corner toward the player, then its local z
				// under its parent is forced to -2.
				endDown.transform.position = posBeyondPlayer(cornerLeft);
				endDown.transform.localPosition = new Vector3(endDown.transform.localPosition.x, endDown.transform.localPosition.y, -2);
				// StartCoroutine cannot run on an inactive object, so the dive is skipped if a
				// parent is disabled.
				if(gameObject.activeInHierarchy)
					_coroutineMovement = StartCoroutine(moveFromTo(cornerLeft.position, endDown, 1400, waitAttack));
			}else{
				endDown.transform.position = posBeyondPlayer(cornerRight);
				endDown.transform.localPosition = new Vector3(endDown.transform.localPosition.x, endDown.transform.localPosition.y, -2);
				if(gameObject.activeInHierarchy)
					_coroutineMovement = StartCoroutine(moveFromTo(cornerRight.position, endDown, 1400, waitAttack));
				// From the right corner the dive heads leftward, so rotateTo turns the sprite by
				// roughly 180 degrees; negating the y scale mirrors it back upright.
				transform.localScale = new Vector3(transform.localScale.x, -transform.localScale.y, transform.localScale.z);
			}
			_attackLeft = !_attackLeft;

		}

		private void waitAttack()
		{
			_isAttacking = false;
			transform.localRotation = Quaternion.identity;
			transform.localScale = new Vector3(transform.localScale.x, Mathf.Abs(transform.localScale.y), transform.localScale.z);
			// Each finished dive queues the next one a second later. The loop ends when
			// _canAttackPlayer is false or reset cancels invokes.
			Invoke("attack",1);
		}


		//Coordenadas a las que el attackCollider choca con la pared al quedar fuera del collider del player
		private Vector3 posBeyondPlayer(Transform startPos)
		{
			Vector3 dir = _player.transform.position - startPos.position;
			dir.Normalize();
			rotateTo(dir);
			dir = dir * 4500;
			dir += startPos.position;
			return dir;
		}

		private void rotateTo(Vector3 direction)
		{
			// transform.Rotate adds to the current rotation, so callers reset localRotation first.
			float angle = Mathf.Atan2(direction.y, direction.x) * Mathf.Rad2Deg;
			transform.Rotate(0, 0, angle);
		}

		private IEnumerator moveFromTo(Vector3 posStart, Vector3 posEnd, float speed, System.Action endAction = null)
		{
			Debug.Log ("start Movement Grypholw");
			transform.position = posStart;
			// Step is the fraction of the path covered per fixed update. For speed 1400, distance
			// 4500 and fixedDeltaTime 0.02, step is about 0.0062, or roughly 161 updates. With
			// zero distance the float step is infinite, and the loop ends after one update.
			float step = (speed/(posStart-posEnd).magnitude) * Time.fixedDeltaTime;
			float t = 0;
			while (t <= 1.0f) {
				t += step; // Goes from 0 to 1, incrementing by step each time
				transform.position = Vector3.Lerp(posStart, posEnd, t); // Move objectToMove closer to b
				yield return new WaitForFixedUpdate();        // Leave the routine and return here in the next fixed update
			}
			// The last loop pass overshoots t past 1 and Lerp clamps it; this snaps exactly to the
			// end before endAction runs.
			transform.position = posEnd;
			if(endAction != null){
				endAction();
			}
		}

		private IEnumerator moveFromTo(Vector3 posStart, Transform posEnd, float speed, System.Action endAction = null)
		{
			Debug.Log ("start Movement Grypholw");
			transform.position = posStart;
			// Step uses the starting distance, but the target is re-read every update, so the path
			// follows endDown if it or its parent moves.
			float step = (speed/(posStart-posEnd.position).magnitude) * Time.fixedDeltaTime;
			float t = 0;
			while (t <= 1.0f) {
				t += step; // Goes from 0 to 1, incrementing by step each time
				transform.position = Vector3.Lerp(posStart, posEnd.position, t); // Move objectToMove closer to b
				yield return new WaitForFixedUpdate();        // Leave the routine and return here in the next fixed update
			}
			transform.position = posEnd.position;
			if(endAction != null){
				endAction();
			}
			Debug.Log ("Stop Movement Grypholw");
		}
			
		private void damagePlayer()
		{
			// Damage lands only if the player is still inside the collider at the hit frame and
			// the player base is not in zoom mode.
			if(_canDamagePlayer && !_player.toPlayerBase().inZoomMode){
				_player.showDamage(WordEntity.Element.NEUTRAL, 2, true);
			}
		}

		private void stopMovement()
		{
			Debug.Log("stopMovement");
			if(_coroutineMovement != null){
				StopCoroutine(_coroutineMovement);
			}
		}

		public bool canAttackPlayer { 
			get {
				return _canAttackPlayer;
			}
			set{
				_canAttackPlayer = value;
			}
		}

		public void attackWitter()
		{
			Debug.Log("attackWitter");
			// Pending attack invokes still fire but now return early, though they still reactivate
			// the object.
			_canAttackPlayer = false;

			StartCoroutine(startAttackWitter());
		}

		private IEnumerator startAttackWitter()
		{
			// Waits until no dive is in progress and exitScreen has finished, so the witter attack
			// does not interrupt either.
			while(_isAttacking || !_exitScreen){
				yield return new WaitForEndOfFrame();
			}
			// Flies from the left corner to a point 200 units left of and 150 units above the
			// witter, then plays the witter attack.
			_coroutineMovement = StartCoroutine(moveFromTo(cornerLeft.position, witter.transform.position + new Vector3(-200,150,0), 1000, showAttackWitter));

		}

		private void showAttackWitter()
		{
			_animator.Play("Gryphowl_witter");
			witter.showAttackGrypholw();
		}

		private void moveWitterAtacked()
		{
			witter.setEndMovementAction(witter.showDown);
			witter.forceNextWord(WordsWitter.SMASH);
		}

		public void smash()
		{
			transform.localRotation = Quaternion.identity;
			_animator.Play("Gryphowl_fly");
			_coroutineMovement = StartCoroutine(moveFromTo(transform.position, transform.position+new Vector3(2000,0,0), 600, flyToSmash));
		}

		private void flyToSmash()
		{
			// With attackCollider off, the smash dive cannot start a player attack or deal damage.
			enableAttackCollider(false);
			_animator.Play("Gryphowl_smash1");
			_sound.play(WordEntityState.ATTACK,0);
			// Rotation was cleared in smash, so this sets the dive angle from the left corner
			// toward smashPos absolutely.
			rotateTo(smashPos.position - cornerLeft.position);
			_coroutineMovement = StartCoroutine(moveFromTo(cornerLeft.position, smashPos, 1000, callChangePhase));
		}

		private void callChangePhase()
		{
			// Drops 50 units, clears the dive rotation and restores the original parent before
			// changePhaseWitter takes over.
			transform.position += new Vector3(0, -50, 0);
			transform.localRotation = Quaternion.identity;
			transform.parent = _initParent;
			_animator.Play("Gryphowl_smash2");
			changePhaseWitter.changePhase();
		}

		public void enableAttackCollider(bool enable)
		{
			attackCollider.GetComponent<BoxCollider2D>().enabled = enable;
		}
	}
}
