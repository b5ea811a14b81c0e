/*
 * Restarts named states on two animators, one for the heart shield opening or closing and one for
 * the current heart phase.
 */
using UnityEngine;

public class DragonHeartAnimations : MonoBehaviour {
	[SerializeField] private Animator _heartShield;
	[SerializeField] private Animator _heartPhases;

	public void openShield(){
		_heartShield.Play("DragonHeartShield_opened",0,0);
	}
	public void closeShield(){
		Debug.Log("<color=red>DragonHeartAnimations.closeShield</color>");
		_heartShield.Play("DragonHeartShield_closed",0,0);
	}

	public void playHeartPhase(int phase){
		// For phase 2 this plays the state "DragonHeartFase2" on layer 0 from normalized time 0,
		// so it restarts even if it is already playing.
		_heartPhases.Play("DragonHeartFase"+phase,0,0);
	}
}
