using UnityEngine;
using Rewired;

public class Test : MonoBehaviour {




    Player _inputPlayer;

	// Use this for initialization
	void Start () {

        _inputPlayer = ReInput.players.GetPlayer(0);


    }
	
	// Update is called once per frame
	void Update () {

 

        // The "MoveH" and "Dash" names must exist in the Rewired input setup, or these reads will
        // not work.
        float xRaw = _inputPlayer.GetAxisRaw("MoveH");
        Debug.Log("Value: " + xRaw);

        if (_inputPlayer.GetButton("Dash"))
        {
            Debug.Log("Dash");
        }

    }
}
