/*
 * Shows the F tutorial when an "Activator" collider enters while the player holds a non-supply
 * item. It removes the tutorials if the hand empties while inside, or on exit. The Player is
 * cached from the first Activator's parents.
 */
using UnityEngine;
using LorriFen.Galdano;

public class TutorialBattering : MonoBehaviour
{
    Player _player;
    bool _isTutorial;

    // Use this for initialization
    void Start()
    {
        
    }

    // Update is called once per frame
    void Update()
    {
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Activator")
        {       
            if (_player == null)
            {
                _player = col.GetComponentInParent<Player>();
            }
            if (_player.currentHandItem != null && !_player.currentHandItem.isSupply())
            {
                _player.tutorialDetector.tutorialF(true);
                _isTutorial = true;
            }
        }
    }

    void OnTriggerStay2D(Collider2D col)
    {
        if(_isTutorial && _player != null && _player.currentHandItem == null)
        {
            _player.tutorialDetector.removeTutorials();
            _isTutorial = false;
        }
    }
    void OnTriggerExit2D(Collider2D col)
    {
        // Any exit, whatever the collider's tag, removes the tutorials once a player is cached.
        if(_player != null)
            _player.tutorialDetector.removeTutorials();
    }
}
