/*
 * Test mover: Awake snaps the object's x to the start marker, and each frame the arrow keys slide
 * it horizontally at 500 units per second.
 */
using UnityEngine;

public class MoveTest : MonoBehaviour {

    public Transform start;

	// Use this for initialization
	void Awake () {

        Debug.Log("Awake");
        transform.position = new Vector3(start.position.x, transform.position.y, transform.position.z);
    }
	
	// Update is called once per frame
	void Update () {



        if (Input.GetKey(KeyCode.RightArrow))
        {
            // Scaling by Time.deltaTime keeps the speed the same at any frame rate.
            transform.position += Vector3.right * Time.deltaTime * 500;

        }

        if (Input.GetKey(KeyCode.LeftArrow))
        {
            transform.position -= Vector3.right * Time.deltaTime * 500;
        }

    }
}
