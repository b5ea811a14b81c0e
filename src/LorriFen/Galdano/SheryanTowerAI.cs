/*
 * Tower wall that, when its FSM enters DYING, plays a lateral dying animation and moves its
 * teleporter defense to its parent's origin, hiding it half a second later; initialize shows the
 * defense again and restores the transform saved in Awake.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	
	public class SheryanTowerAI : WallAI {

		[SerializeField]
		private Animator _lateralAnimator;
		[SerializeField]
		private Transform _defenseForTeleporter;
		private TransformBackup _defenseTeleporterBackup;


		public SheryanTowerAI () {}

		protected override void Awake () {
			base.Awake ();

			this._defenseTeleporterBackup = new TransformBackup (this._defenseForTeleporter, false);
		}

		protected override void initializeFSM () {
			this._statesMachine = new SheryanTowerFSM (this._entity, this, this._animations, this._sounds);
		}

		public override  void initialize () {
			base.initialize ();

			this._defenseForTeleporter.gameObject.SetActive (true);
			this._defenseTeleporterBackup.pasteTransformData (this._defenseForTeleporter);
		}

		public void showLateralDying () {
			// Plays from the start on layer 0, even if the animation is already running.
			this._lateralAnimator.Play ("Dying Lateral", 0, 0);

			this.startDefenseTeleporterDisplacement ();
		}

		private void startDefenseTeleporterDisplacement () {
			this._defenseForTeleporter.localPosition = Vector3.zero;

			this.Invoke ("disableDefenseForTeleporter", 0.5f);
		}

		private void disableDefenseForTeleporter () {
			this._defenseForTeleporter.gameObject.SetActive (false);
		}
	}
}
