using UnityEngine;

public class SpinningWheel : MonoBehaviour
{
    public float speed;

	//Use this for initialization
	void Start () 
    {
	}
	
	//Update is called once per frame
	void Update ()
    {
        //Rotate the object in a z direction
        transform.Rotate(new Vector3(0, 0, Time.deltaTime * speed));
	}
}
