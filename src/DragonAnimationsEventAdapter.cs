/*
 * Forwards animation events to the second-phase dragon controller: showIdle and changeCanAttack
 * both end its current action animation, and the other handlers do nothing.
 */
using UnityEngine;

public class DragonAnimationsEventAdapter : MonoBehaviour {
	[SerializeField] private DragonRunnerSecondPhase _dragonController;

	public void showIdle(){
		_dragonController.endActionAnimation();
	}

	public void stopFlame (){}

	public void changeCanAttack(){
		_dragonController.endActionAnimation();
	}

	public void soundAttackFront(){
	}

	public void animStopFlame (){}
	public void animChangeCanAttack(){}
}
