/*
 * Swings the object about z between 0 and -_angle degrees at _speed degrees per second; each
 * enable resets both values to 20.
 */
using UnityEngine;

public class Decoy : MonoBehaviour {
	private float _speed=20;
	private float _angle=20;
	void Start () {}

	void OnEnable()
	{
		changeMoveDecoy(20f,20f);
	}

	void Update()
	{
		this.transform.localEulerAngles = new Vector3(0f, 0f, -Mathf.PingPong (Time.time*_speed,_angle));
	}


	public void changeMoveDecoy(float speed,float angle)
	{
		_speed=speed;
		_angle=angle;
	}
}
