/*
 * Runic gate that dies once all of its rune locks are broken. initialize reads the lock count from
 * the entity's instance parameters, shows that many locks and starts a looping idle sound. Each
 * openRuneLock call plays the break animation, queues the lock for hiding and lowers the remaining
 * count, and at zero the gate goes to DYING.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano {
	public class RunicGatesAI : WallAI {

		[SerializeField]
		GameObject[] _runeLocks;
		int _numLocks;
		int _lockCount;

		/// <summary>
		/// Indices of broken locks waiting to be hidden, first in first out; each disableLock call
		/// removes the oldest, matching the equal 0.2 s delay each was queued with.
		/// </summary>
		List<int> _disableList = new List<int>(); 

		public RunicGatesAI () {}
		
		protected override void Awake () {
			base.Awake ();
			this._animations.setAnimationEventsHandlers (this.animationCompletedEvent, this.animationTriggerEvent);
			this.initializeFSM ();
		}

		protected override void initializeFSM () {
			this._statesMachine = new WallFSM (this._entity, this, this._animations, this._sounds);
		}
				
		protected override void animationCompletedEvent (string animationName) {

			Debug.Log ("<color=green>SE COMPLETO LA ANIMACION: </color>" + animationName + " " + this.name);

			switch (animationName) {
			case "appear":
				this.proposeNextState (WordEntityState.IDLE, 0);
				break;
			
			case "dying":
				this.proposeNextState (WordEntityState.DEAD, 0);
				break;
				
			case "hurt":
				this.proposeNextState (WordEntityState.IDLE, 0);
				break;
						
			default:
				break;
			}
		}

		public override void initialize () {
			this._initialized = true;
			this.proposeNextState (WordEntityState.IDLE, 0);
			// instanceParameters must be an integer string, e.g. "3" shows three locks; anything
			// else makes int.Parse throw.
			this._lockCount = this._numLocks = int.Parse (this._entity.instanceParameters);
			this.Invoke ("startIdleSounds", 4);

			this.initializeRuneLocks (this._numLocks);
			this._disableList.Clear ();
		}

		public override void finalize () {
			base.finalize ();
			this._lockCount = this._numLocks;
		}

		void initializeRuneLocks (int numLocks) {
			// Asking for more locks than exist logs and leaves the locks as they were; otherwise,
			// e.g. with 5 locks and numLocks 3, indices 0 to 2 are shown and 3 and 4 hidden.
			if (numLocks > this._runeLocks.Length) {
				Debug.LogError ("No se pueden inializar mas rune locks de las que tiene la entidad Runic Gates.");
				return;
			}

			for (int i = 0; i < this._runeLocks.Length; i++) {
				if (i < numLocks) {
					this._runeLocks [i].SetActive (true);
					this._runeLocks [i].GetComponent<Animator> ().Play ("Idle");
				} else {
					this._runeLocks [i].SetActive (false);
				}
			}
		}

		public void openRuneLock (int index) {
			if (index >= this._numLocks) {
				Debug.LogError ("No se puede abrir un rune locks con indice mayor a los inicializados.");
				return;
			}
			// A hidden or already queued lock is ignored, so each lock lowers _lockCount once.
			if (!this._runeLocks [index].activeSelf || this._disableList.Contains (index)) {
				return;
			}

			Debug.Log ("<color=blue>---> openRuneLock </color>" + index);

			this._runeLocks [index].GetComponent<Animator> ().Play ("Broke");
			this._disableList.Add (index);
			this.Invoke ("disableLock", 0.2f);

			this._lockCount --;

			this._sounds.play (WordEntityState.HURT);

			if (this._lockCount == 0) {
				this.proposeNextState (WordEntityState.DYING, 0);

				// CancelInvoke here also cancels the disableLock just queued and the idle sound
				// loop; disableAllLocks, scheduled after the cancel, hides the remaining locks and
				// clears the queue.
				this.stopIdleSounds ();
				this.Invoke ("disableAllLocks", 0.3f);
			}
		}

		void disableLock () {
			int index = this._disableList [0];
			this._runeLocks [index].SetActive (false);

			this._disableList.RemoveAt (0);
		}

		void disableAllLocks () {
			this._disableList.Clear ();
			for (int i = 0; i < this._runeLocks.Length; i++) {
				if (this._runeLocks [i].activeSelf) {
					this._runeLocks [i].SetActive (false);
				}
			}
		}

		private void startIdleSounds () {
			this._sounds.play (WordEntityState.IDLE);
			this.Invoke ("startIdleSounds", 2);
		}

		private void stopIdleSounds () {
			this.CancelInvoke ();
		}
	}
}
