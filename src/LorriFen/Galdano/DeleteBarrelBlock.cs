/*
 * Counts how often this component is disabled, and only on the second disable releases the
 * referenced player's left lock and movement stop.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class DeleteBarrelBlock : MonoBehaviour
    {
        public Player _player;
        private int cont;

        void OnDisable()
        {
            cont ++;
            // Exact equality makes the release happen once; a third or later disable leaves the
            // player as it is.
            if(cont == 2)
            {
                _player.lockLeft = false;
                _player.detectCollision.stopMovement = false;
            }
        }
    }

}
