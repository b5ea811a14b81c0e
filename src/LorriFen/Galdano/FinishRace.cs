/*
 * Ends the race on the first trigger entry: it stops the colliding Player, starts the
 * RaceController's final animation, then disables itself.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class FinishRace : MonoBehaviour {

	public bool finishRace;

	void OnTriggerEnter2D(Collider2D col){
		finishRace = true;

		col.transform.parent.GetComponent<Player>().setCanMove(false);
		col.transform.parent.GetComponent<Player>().showIdle();

		GetComponentInParent<RaceController>().doFinalAnimation();

		gameObject.SetActive(false);
	}
}
}
