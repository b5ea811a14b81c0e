/*
 * Runs an ocean trap whose idle look changes with the element that hits it, wind to substate 2 and
 * water to 1, and which drives an optional boat. A tool use spawns the boat and matches it to the
 * current substate. finalize releases the boat and resets the substate.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class OceanAI : TrapAI 
	{
		public Boat boat;
		private bool _isBoatAcitved;
		public int subState;

		protected override void initializeFSM ()
		{
			// The boat starts hidden and appears only through hitByUsing.
			boat.gameObject.SetActive (false);
			_statesMachine = new OceanFSM (_entity, this, _animations, _sounds);
		}
		protected override void hitWithElement (float points, WordEntity.Element element, WordEntity hitEntity = null)
		{
			if(element == WordEntity.Element.WIND)
			{
				if(_isBoatAcitved) {
					boat.changetState(Boat.State.WIND);
				}
				subState = 2;
				proposeNextState (WordEntityState.IDLE, subState);
			}
			else if (element == WordEntity.Element.WATER) 
			{
				if(boat.gameObject.activeSelf) {
					boat.changetState(Boat.State.STORM);
				}
				subState = 1;
				proposeNextState (WordEntityState.IDLE, subState);
			}
		}

		protected override void hitByUsing (WordEntity tool)
		{
			if(boat.gameObject.activeSelf)
			{
				return;
			}
			// A second use while the boat is active does nothing.
			_isBoatAcitved = true;
			boat.gameObject.SetActive (true);
			boat.init ();

			// At substate 0 the boat keeps whatever state init gave it.
			if(currentState == WordEntityState.IDLE && subState == 2)
			{
				boat.changetState(Boat.State.WIND);
				proposeNextState (WordEntityState.IDLE, subState);
			}
			else if(currentState == WordEntityState.IDLE && subState == 1)
			{
				boat.changetState(Boat.State.STORM);
				proposeNextState (WordEntityState.IDLE, subState);
			}
		}

		public override void finalize()
		{
			if(boat.gameObject.activeSelf)
			{
				boat.finalice ();
			}
			base.finalize();
			// Reset after base.finalize so the next run starts calm without a boat.
			subState = 0;
			_isBoatAcitved = false;
		}
	}
}
