/*
 * Sets a private one-time flag when the player enters the trigger while a GameController instance
 * exists, and logs it.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class SkipStartTown : MonoBehaviour
    {
        bool _isSkiped = false;

        void OnTriggerEnter2D(Collider2D col)
        {
            if(_isSkiped)
            {
                return;
            }

            if (col.tag == "Player" && GameController.instance != null)
            {
                _isSkiped = true;
                Debug.Log("Skip Changed true");
            }        
        }
    }
}
