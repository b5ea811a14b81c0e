/*
 * Moves the object along its local negative Z at 2500 units per second and deactivates it two
 * seconds after each enable.
 */
using UnityEngine;

public class CannonBallShot : MonoBehaviour
{
	void OnEnable()
	{
		Invoke ("life",2);
	}

	private void life()
	{
		gameObject.SetActive (false);
	}

	void Start ()
	{

	}

	void Update () 
	{
		transform.Translate (0f, 0f,Time.deltaTime * -2500f);
	}

	void OnCollisionEnter(Collision col)
	{
	}


}
