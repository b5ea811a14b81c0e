/*
 * Keeps a pool of twenty containers, each holding an inactive fireball prefab, and drops fireballs
 * onto the player's position. fireBallAttack runs attackSecuence. Each round it reserves a
 * container, waits timeBetwenBalls, then places the ball 1800 units up above where the player
 * stood and activates it.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano {
public class FireBallManager : MonoBehaviour {

	public GameObject fireBallPrefab;
	public GameObject playerGO;
	Player player;
	GameObject fireBallPool;
	int numberballs;
	int ammountFireBallsPool = 20;
	float timeBetwenBalls = 1;
	bool isDragon = true;

	void Start () {
		// The player object comes from the field, else GameController, else any Player found in
		// the scene.
		if(playerGO == null){
			playerGO = GameController.instance.player;
		}
		player = FindObjectOfType<Player> ();
		if(playerGO == null){
			playerGO = player.gameObject;
		}
		fireBallPool = new GameObject("PoolFireballs");
		fireBallPool.transform.parent = transform;

		for(int i = 0;i<ammountFireBallsPool;i++){
			GameObject container = new GameObject("FireBall");
			container.transform.parent = fireBallPool.transform;
			GameObject fireBall = Instantiate(fireBallPrefab);
			fireBall.transform.parent = container.transform;
			fireBall.SetActive(false);
			container.SetActive(false);
		}
	}

	public void fireBallAttack(int numberballs = 10){
		this.numberballs = numberballs;
		// stopFireBallAttack's StopAllCoroutines ends this coroutine.
		StartCoroutine("attackSecuence");
	}

	public void stopFireBallAttack(){
		StopAllCoroutines ();
		foreach(Transform child in fireBallPool.transform){
			if(child.gameObject.activeSelf){
				child.GetChild(0).gameObject.SetActive(false);
				child.gameObject.SetActive(false);
			}
		}
	}

	IEnumerator attackSecuence(){
		if (playerGO == null) {
			Debug.Log ("<color=blue>El pinche FireBallManager no tiene referencia del pinche playerGO.</color>");
			yield return null;
		}
		for(int i = 0;i<numberballs;i++){
			// The position is taken before the wait, so the player has timeBetwenBalls (1 s) to
			// move away.
			Vector3 posPlayer = playerGO.transform.position;
			GameObject fireBall = activateFireBall(posPlayer);
			yield return new WaitForSeconds(timeBetwenBalls);
			fireBall.transform.position = new Vector3(posPlayer.x,1800,posPlayer.z);
			fireBall.gameObject.SetActive (true);
		}
	}

	GameObject activateFireBall(Vector3 pos){
		foreach (Transform child in fireBallPool.transform) {
			if(!child.gameObject.activeSelf){
				// Activating only the container reserves the slot during the wait, while the ball
				// stays hidden. Returns null when all twenty containers are active.
				child.gameObject.SetActive(true);
				return child.transform.GetChild(0).gameObject;
			}
		}
		return null;
	}
}}
