/*
 * Shows the difference between hiding and overriding: ClassS hides printMessage with new and
 * overrides printVirtualMessage. TestInheritance holds a ClassA reference; keys A and S swap in a
 * ClassA or ClassS, and D calls both methods. With a ClassS, D logs "Imprime A." from the hidden
 * method, because a non-virtual call follows the reference type, and "Imprime S virtual." from the
 * override.
 */
using UnityEngine;
// Example

	public class ClassA {
    public ClassA() {

    }

	public void printMessage(){
		Debug.Log ("Imprime A.");
	}

	public virtual void printVirtualMessage(){
		Debug.Log ("Imprime A virtual.");
	}



	}

	public class ClassS : ClassA {
	public ClassS() {
		
	}

	new public void printMessage(){
		Debug.Log ("Imprime S.");
	}
	
	public override void printVirtualMessage(){
		Debug.Log ("Imprime S virtual.");
	}
	
	}


public class TestInheritance : MonoBehaviour {
	
	// Use this for initialization
	ClassA _obj;

	void Start () {
		_obj = new ClassS();
	}
	
	// Update is called once per frame
	void Update () {
		if (Input.GetKeyDown(KeyCode.A))
		{
			Debug.Log("Castea a A");
			_obj = new ClassA();
		}else if (Input.GetKeyDown(KeyCode.S)){
			Debug.Log("Castea a S");
			_obj = new ClassS();
		}else if (Input.GetKeyDown(KeyCode.D)){

			_obj.printMessage();
			_obj.printVirtualMessage();
		}
	}
}
