/*
 * Keeps a text object across scene loads and moves it to a fixed position per scene build index.
 * Indices 55 and 1 have positions; any other index puts it at the origin.
 */
using UnityEngine;

using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class TrialVersion : MonoBehaviour {
	public GameObject Text;
	// Use this for initialization
	void Start () {
        DontDestroyOnLoad(this.gameObject);
        SceneManager.sceneLoaded += OnSceneLoaded;
		// Start uses index 55's position whatever scene is open; later loads use their real index.
		Vector3 posText = getIndexScene(55);
		Text.transform.position = posText;
    }
	
    void OnSceneLoaded(Scene scene, LoadSceneMode mode)
    {
        Debug.Log("----->Debug del texto: " + scene.buildIndex);
        Vector3 posText = getIndexScene(scene.buildIndex);
		Text.transform.position = posText;
    }

    Vector3 getIndexScene(int scene) 
    {
        switch(scene)
        {
            case 55:
					return new Vector3(723, -523, -9);
            case 1:
					return new Vector3(680, -502, 0);
			default:
				break;
        }
        return Vector3.zero;
    }
}
