/*
 * Each LateUpdate, places six child planes to follow either the main camera or the object named
 * "Player" horizontally. Each plane's x is scaled by its own factor, while its y and z are kept.
 * Awake takes children 0 to 5 in fixed order (front1, front2, back1, back2, back3, static) and
 * chooses the source from newParallax. LateUpdate runs after every Update of the frame, so the
 * planes use the source's position for that frame.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    [System.Serializable]
    public class ParallaxController : MonoBehaviour
    {
        public GameObject parallaxCamera;

        public float front1Speed;
        public float front2Speed;
        public float back1Speed;
        public float back2Speed;
        public float back3Speed;

        private Transform _front1Plane;
        private Transform _front2Plane;
        private Transform _back1Plane;
        private Transform _back2Plane;
        private Transform _back3Plane;
        private Transform _staticPlane;
        private Transform _camera;

        private bool _initialized;

        private Vector3 _planePosition;

        public bool newParallax;

        private Player _player;
        public float _dist;

        private void Awake()
        {
            _front1Plane = transform.GetChild(0);
            _front2Plane = transform.GetChild(1);
            _back1Plane = transform.GetChild(2);
            _back2Plane = transform.GetChild(3);
            _back3Plane = transform.GetChild(4);
            _staticPlane = transform.GetChild(5);

            // The player is found by the GameObject name "Player" and its Player component.
            if(!newParallax)
                initialize(Camera.main.transform);
            else
                newInitialize(GameObject.Find("Player").GetComponent<Player>());
        }

        /// <summary>
        /// Public, so the planes can be rebound to another camera after Awake.
        /// </summary>
        public void initialize(Transform camera)
        {
            _camera = camera;
            _initialized = true;
        }

        private void newInitialize(Player player)
        {
            _player = player;
            _initialized = true;
        }

        private void LateUpdate()
        {
            if (!_initialized)
            {
                return;
            }

            if (!newParallax)
            {
                _front1Plane.position = getPlanePosition(front1Speed, _front1Plane.position);
                _front2Plane.position = getPlanePosition(front2Speed, _front2Plane.position);
                _back1Plane.position = getPlanePosition(back1Speed, _back1Plane.position);
                _back2Plane.position = getPlanePosition(back2Speed, _back2Plane.position);
                _back3Plane.position = getPlanePosition(back3Speed, _back3Plane.position);
                // The static plane uses factor 1, so its x always equals the camera's x and it
                // stays fixed horizontally on screen.
                _staticPlane.position = getPlanePosition(1f, _staticPlane.position);
            }
            else
            {
                // In player mode the static plane is never moved.
                _front1Plane.position = getNewPlanePosition(front1Speed, _front1Plane.position);
                _front2Plane.position = getNewPlanePosition(front2Speed, _front2Plane.position);
                _back1Plane.position = getNewPlanePosition(back1Speed, _back1Plane.position);
                _back2Plane.position = getNewPlanePosition(back2Speed, _back2Plane.position);
                _back3Plane.position = getNewPlanePosition(back3Speed, _back3Plane.position);
            }
        }

        /// <summary>
        /// Returns the camera's x times speed, with the plane's own y and z. For example, camera x
        /// 10 and speed 0.5 give plane x 5, so the plane covers half the camera's horizontal
        /// travel.
        /// </summary>
        private Vector3 getPlanePosition(float speed, Vector3 position)
        {

            _planePosition = _camera.position;
            _planePosition.x *= speed;
            _planePosition.y = position.y;
            _planePosition.z = position.z;
            return _planePosition;
            
        }

        /// <summary>
        /// The dist offset is added before scaling. For example, player x 10, dist 2 and speed 0.5
        /// give (10 + 2) × 0.5 = 6.
        /// </summary>
        public Vector3 getNewPlanePosition(float speed, Vector3 position)
        {
            _planePosition = _player.transform.position;
            _planePosition.x += dist;
            _planePosition.x *= speed;
            _planePosition.y = position.y;
            _planePosition.z = position.z;
            return _planePosition;
        }

        /// <summary>
        /// Only clears the offset. Does nothing before initialization; the planes pick up the
        /// change on the next LateUpdate.
        /// </summary>
        public void resetParallax()
        {
            if(!_initialized)
            {
                return;
            }

            dist = 0;
        }

        /// <summary>
        /// Wraps the public _dist field, so the inspector value and this property share storage.
        /// </summary>
        public float dist
        {
            get
            {
                return _dist;
            }
            set
            {
                _dist = value;
            }
        }
    }
}
