/*
 * Stores this object's Renderer in the public rend field at startup.
 */
using UnityEngine;

public class FloorMovement : MonoBehaviour {

	public Renderer rend;
	
	void Start () 
	{
		rend = GetComponent<Renderer>();
	}
	
	public void moveTexture(Vector2 vel, bool test = false)
	{
	}
}
