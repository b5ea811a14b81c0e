/*
 * Staggers scene start-up. The editor context command records the active GameObjects carrying
 * MonoBehaviours (except cameras and this object) and deactivates them. At runtime, Start
 * re-enables them one every 0.01667 s, makes Player bodies kinematic, and finally calls
 * GameController.townLoaded. The remaining public methods edit the list.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class TownInitializer : MonoBehaviour {

	public List<GameObject> sceneObjects;
	public bool changesInReorderableList;
	public bool objectListFold;

	[ContextMenu("get monobehaviours and disable all")]
	public void detectMonobehabiourObjects() {
		MonoBehaviour[] monoObjects = GameObject.FindObjectsOfType<MonoBehaviour>();
		if(monoObjects == null) {
			Debug.LogError("No se encontro Monobehaviours en la escena.");
			return ;
		}
		Debug.Log("Se detectaron " + monoObjects.Length + " MonobBehaviours ");
		if(sceneObjects == null) {
			sceneObjects = new List<GameObject>();
			} else {
				sceneObjects.Clear();
			}
		for(int i = 0; i < monoObjects.Length; i++) {
			if(monoObjects[i].GetComponent<Camera>() != null) { continue; }
			// An object with several MonoBehaviours is added only once, because after its first
			// deactivation it is inactive and skipped. Objects whose ancestor was already
			// deactivated are skipped the same way.
			if(monoObjects[i].gameObject.activeInHierarchy == false) { continue; }
			if(monoObjects[i].gameObject == this.gameObject) { continue; }
			sceneObjects.Add(monoObjects[i].gameObject);
			monoObjects[i].gameObject.SetActive(false);
		}
		Debug.Log("Se deshabilitaron " + sceneObjects.Count + " MonobBehaviours ");
	}

	[ContextMenu("enable detected monobehaviours") ]
	public void enableMonobehabiourObjects() {
		if(sceneObjects == null || sceneObjects.Count == 0) {
			Debug.LogError("No hay Monobehaviours para habilitar.");
			return ;
		}
		for(int i = 0; i < sceneObjects.Count; i++) {
			sceneObjects[i].SetActive(true);
		}
		Debug.Log("Se habilitaron " + sceneObjects.Count + " MonobBehaviours ");
	}

	void Start() {
		Debug.Log("### Comienza Coroutina de inicializacion de Town ###");
		StartCoroutine("enableSceneObjects");
	}

	IEnumerator enableSceneObjects() {
		// Roughly one 60 fps frame between activations, so 50 objects take about 0.85 s before
		// townLoaded runs.
		yield return new WaitForSeconds(0.01667f);

		for(int i = 0; i < sceneObjects.Count; i++) {
			sceneObjects[i].SetActive(true);
			if(sceneObjects[i].GetComponent<Player>()!=null){
				sceneObjects [i].GetComponent<Rigidbody2D> ().bodyType = RigidbodyType2D.Kinematic;
			}
			yield return new WaitForSeconds(0.01667f);
		}
		GameController.instance.townLoaded ();
		Debug.Log("### Finaliza Coroutina de inicializacion de Town ###");
	}

	public void deleteLastObjectInList() {
		// Throws on an empty list. List.Remove deletes the first equal element, so with duplicates
		// (such as several nulls) an earlier entry is removed.
		GameObject obj = sceneObjects[sceneObjects.Count - 1];
		sceneObjects.Remove(obj);
	}

	public void createEmptyObject() {
		sceneObjects.Add(null);
	}




}
