/*
 * Adds physics props to a word entity's animations. Awake collects the child
 * PhysicObjectControllers, attacking or dying makes them non-kinematic, and finalize puts them
 * back to the values they recorded at start.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class HoleAnimations : WordEntityAnimations
	{
		private PhysicObjectController [] _physicObjects;

		// **************************************************
		protected void Awake ()
		{
			base.Awake ();

			_physicObjects = GetComponentsInChildren <PhysicObjectController> ();
		}

		// **************************************************
		public override void finalize ()
		{
			for (int i = 0; i < _physicObjects.Length; i++)
				_physicObjects [i].restartToInitialValues ();
		}

		// ****************************************************************
		public override void showAttack (int subState = 0)
		{
			// Always plays attack substate 0 and sound 0, whatever subState was passed.
			base.showAttack (0);

			GetComponent <WordEntitySounds> ().play (WordEntityState.ATTACK, 0);

			for (int i = 0; i < _physicObjects.Length; i++)
				_physicObjects [i].setKinematic (false);
		}

		// ****************************************************************
		public override void showDying (int index = 0)
		{
			for (int i = 0; i < _physicObjects.Length; i++)
				_physicObjects [i].setKinematic (false);

			// Index 0 plays Dying, and any other index n plays Dying_n, so 2 gives Dying_2.
			if (index == 0)
				_animator.Play ("Dying");
			else
				_animator.Play ("Dying_" + index.ToString ());
		}
	}
}
