/*
 * Reacts to the player landing on a leaf. It plays a sound and sets the player's gravity scale to
 * 200. On the first landing it enables PlayerGrab and shows the rising-up help. It shows the leaf
 * particle object for five seconds when that object is inactive. From the first particle
 * activation on, Update rotates the stick every frame from this object's world position.
 */
using UnityEngine;

namespace LorriFen.Galdano {
    public class FallLeaf : MonoBehaviour {
        #region PRIVATE_MEMBERS

        /// <summary>
        /// Indica si Galdano entro en contacto con la hoja.
        /// </summary>
        private bool _isEnter;

        /// <summary>
        /// Set on the first particle activation and never cleared, so the stick keeps rotating from
        /// then on.
        /// </summary>
        private bool _moveStick;

        private float _stickAngle;

        private MoveCamereTown _cameraTown;

        /// <summary>
        /// Only the first landing enables grabbing and shows the help.
        /// </summary>
        private bool _firstTime = true;

        private WordEntitySounds _soundController;
        #endregion

        #region PUBLIC_MEMBERS

        public GameObject particleLeaf;

        /// <summary>
        /// Rama se mueve cuando Galdano entra en contacto con ella. 
        /// </summary>
        public GameObject stick;
        #endregion
        #region UNITY_CALLS

        void Start() {
            _cameraTown = Camera.main.GetComponent<MoveCamereTown>();
            _soundController = GetComponent<WordEntitySounds>();
        }

        void OnCollisionEnter2D(Collision2D col) {
            if (col.gameObject.tag == "Player" && !_isEnter) {
                _soundController.play(WordEntityState.TURN);
                col.gameObject.GetComponent<Rigidbody2D>().gravityScale = 200;
                if (_firstTime) {
                    col.gameObject.GetComponent<PlayerGrab>().enabled = true;
                    col.gameObject.GetComponent<Player>().showRisingUp();
                }
                // The particle object is shown and the stick started only if it is inactive, so
                // repeat landings within five seconds only play the sound and set gravity.
                if (!particleLeaf.activeSelf) {
                    particleLeaf.SetActive(true);
                    _moveStick = true;
                    _isEnter = true;
                    Invoke("deactiveLeaf", 5);
                }
                _firstTime = false;
            }
        }

        void OnCollisionExit2D(Collision2D col) {
            if (col.gameObject.tag == "Player") {
                _isEnter = false;
            }
        }


        void deactiveLeaf() {
            particleLeaf.SetActive(false);
        }



        void Update() {
            if (!_moveStick)
                return;

            // Atan2(x, y) measures the angle from the world y axis toward x. At position (1, 1)
            // this gives 45°, so the stick is set to a z rotation of -135°.
            _stickAngle = Mathf.Atan2(transform.position.x, transform.position.y) * Mathf.Rad2Deg;
            stick.transform.rotation = Quaternion.Euler(new Vector3(0f, 0f, -_stickAngle - 90));
        }
        #endregion
    }
}
