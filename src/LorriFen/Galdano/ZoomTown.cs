/*
 * Zooms the town camera toward a point when something enters this trigger, and swaps the animated
 * desk in for the static one. In loop mode every entry zooms again. Otherwise only the first entry
 * zooms, and it passes afterBook as a callback that enables and starts this object's conversation
 * and puts the "Player" object into town mode. An object named exactly "Book_Forzado " (with a
 * trailing space) also sets the camera's velOrtChange to 2 before zooming.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ZoomTown : MonoBehaviour
    {

        private MoveCamereTown _moveCameraTown;
        public Vector3 targetPosition;
        public Vector3 endPosition;
        public bool isLoop;
        public bool isVertical;
        public bool isHorizontal;
        private bool _isEnter;

        public GameObject deskAnim;
        public GameObject  deskNoAnim;


        void Start()
        {
            _moveCameraTown = Camera.main.GetComponent<MoveCamereTown>();
        }

        void afterBook()
        {
            GetComponent<ConversationController>().canShowConversationEvent = true;
            GetComponent<ConversationController>().showConversation(string.Empty);
            GameObject playerAux = GameObject.Find("Player");
            if (playerAux != null)
            {
                playerAux.GetComponent<Player>().modeTown = true;
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (isLoop)
            {
                _moveCameraTown.zoomToPointEffect(targetPosition, endPosition, 1, 1.5f, 1f, true, false, false);
                deskAnim.SetActive(true);
                deskNoAnim.SetActive(false);
            }
            else if (!_isEnter)
            {
                _isEnter = true;
                // The comparison includes the trailing space, so a name without it does not match.
                if (gameObject.name == "Book_Forzado ")
                {
                    _moveCameraTown.velOrtChange = 2;
                }
                _moveCameraTown.zoomToPointEffect(targetPosition, endPosition, 1, 1.5f, 1f, true, false, false, afterBook);
                deskAnim.SetActive(true);
                deskNoAnim.SetActive(false);
            }
        }
    }
}
