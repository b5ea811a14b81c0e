using UnityEngine;
using LorriFen.Galdano;

public class PlayerStop : MonoBehaviour {

    // time to stop the player
    public float stopTime;

    // if can only to stop the player in once
    public bool stopOnce;

    // player components
    private Player _player;

    // if we have stopped the player
    bool _playerStoped = false;


    /*
    * detects the player trigger
    */
    void OnTriggerEnter2D(Collider2D collider)
    {
        // Only the "Activator" collider triggers the stop; its parent must hold a Player.
        if (collider.tag == "Activator")
        {
            // With stopOnce, later entries are ignored once a stop has happened.
            if (stopOnce && _playerStoped)
            {
                return;
            }

            // We get the component
            _player = collider.GetComponentInParent<Player>();

            // We detain the movement of player
            _player.setCanMove(false);
            // The player stays frozen for stopTime seconds, then enablePlayerMovement restores
            // movement.
            _player.canDown = true;

            // We mark that we did stopped the player
            _playerStoped = true;

            // we invoke the restoring of player movement
            Invoke("enablePlayerMovement", stopTime);
        }
    }

    /*
    * restores the movement of the player
    */
    private void enablePlayerMovement()
    {
        // We get the component
        Player tempPlayer = _player.GetComponentInParent<Player>();

        // We enable the player movement
        tempPlayer.setCanMove(true);
    }

}
