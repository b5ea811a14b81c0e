using UnityEngine;

/// <summary>
/// Keeps this object on the first entity spot of the summon's word every frame.
/// </summary>
public class FollowWord : MonoBehaviour {
    LorriFen.Galdano.Word word;
    static int count;
    float posX = 100.0f;
	// Use this for initialization
	void Start () {
        Debug.Log("name: " + this.name);
        word = this.GetComponent<LorriFen.Galdano.Summon>().word;
    }
	
	// Update is called once per frame
	void Update () {
        // Assumes the word has at least one entity entry; an empty array throws here.
        this.transform.position = word.entitiesData[0].entitySpot.position;
    }
}
