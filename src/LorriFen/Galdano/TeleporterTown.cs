/*
 * Moves the player from the home area into the town. beforeTeleporter shows messageLater, and
 * three seconds later teleporterPlayer hides it, activates the town at the origin, deactivates
 * home, places the player and turns on horizontal camera follow. It then fades in and runs a
 * camera zoom. The fade callback activates prefabParade, and the zoom callback gives the player
 * movement back. startTeleporter only prints a message.
 */
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
	public class TeleporterTown : MonoBehaviour
	{
        Fade _fadeController;
        Player _player;

        public GameObject prefabTown;
        public GameObject prefabHome;
        public GameObject prefabParade;
        public GameObject messageLater;

        void Start()
        {
            _fadeController = Camera.main.GetComponent<Fade>();
            _player = FindObjectOfType<Player>();
        }

        void beforeTeleporter()
        {
            messageLater.SetActive(true);
            Invoke("teleporterPlayer", 3);
        }
        void teleporterPlayer()
        {
            messageLater.SetActive(false);
            prefabTown.SetActive(true);
            prefabTown.transform.position = new Vector2(0, 0);
            prefabHome.SetActive(false);
            _player.transform.position = new Vector2(12130.28f, -386);
            Camera.main.GetComponent<MoveCamereTown>().isHorizontal = true;
            // The fade and zoomIn start in the same frame, and each reports through its own
            // callback, so the parade and player movement are enabled independently.
            _fadeController.startFade(true, 1, 1, afterTeleporter);
            zoomIn();
        }

        void afterTeleporter()
        {
            prefabParade.SetActive(true);
        }

        void zoomIn()
        {
            Vector3 _intialPos = new Vector3(11863, -132, 10);
            Vector3 _finalPos = new Vector3(12003.78f, 90.34941f, 10);
            Camera.main.GetComponent<MoveCamereTown>().zoomToPointEffect(_intialPos, _finalPos, 1, 0.5f, 1, true, true, true, enablePlayerMovement);
        }

        void enablePlayerMovement()
        {
            Debug.Log("<color=red>TeleporterTown . enablePlayerMovement</color>");
            _player.setCanMove(true);
        }

        public void startTeleporter()
        {
            print("Va a cambiar al jugador");
        }
    }
}
