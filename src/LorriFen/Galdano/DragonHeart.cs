/*
 * Shows the dragon's heart and shield. The heart's animation stage follows lost life, and the
 * shield opens or closes only when its state changes. A projectile hit damages the Dragon,
 * refreshes the heart stage and closes the shield.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class DragonHeart : MonoBehaviour {

	public Animator heart;
	public Animator shield;
	Dragon dragon;
	bool shieldOpen;

	const int NUM_HEART_FASES = 5;

	void Start () {
		dragon = transform.GetComponentInParent<Dragon>  ();
		showHeart ();
		updateHeart ();
		closeShield ();
	}

	void OnTriggerEnter (Collider col) {
		if (col.tag == "Projectile") {
			if(dragon.secondTime&&dragon.isThird&&col.name == "attack collider"){
				return;
			}
			dragon.showDamage ();
		
			updateHeart ();
			closeShield ();
		}
	}

	public void updateHeart(){
		// Example: with initialLife 10 and currentLife 7, tmp is 0.3, and 0.3 * 5 = 1.5 rounds up
		// to stage 2. At full life the stage is 0 and is raised to 1.
		float tmp = ((float)(dragon.initialLife-dragon.currentLife) / dragon.initialLife);
		int fase = (int) Mathf.Ceil(tmp*NUM_HEART_FASES);
		if(fase == 0){
			fase = 1;
		}
		heart.Play ("DragonHeartFase" + fase);

	}

	void alergonDead(){
		dragon.alergon.Play("Algernon_dead");
	}

	public void closeShield(){
		// shieldOpen starts false, so the closeShield call in Start plays nothing.
		if(!shieldOpen)
			return;
		shield.Play ("DragonHeartShield_closed");
		shieldOpen = false;
	}

	public void openShield(){
		if(shieldOpen)
			return;
		shield.Play ("DragonHeartShield_opened");
		shieldOpen = true;
	}

	public void showHeart(){
		heart.gameObject.SetActive (true);
		shield.gameObject.SetActive (true);
	}
	public void hideHeart(){
		heart.gameObject.SetActive (false);
		shield.gameObject.SetActive (false);
	}
}}
