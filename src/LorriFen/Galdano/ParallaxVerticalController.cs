/*
 * Parallax for vertical movement. In camera mode each of six child planes keeps its x and z and
 * sets y to its recorded start y plus camera y times its factor. In player mode five planes follow
 * the player's x shifted by _dist, as in ParallaxController, with z forced to 0. Awake records
 * each plane's world position before choosing the source from newParallax. resetParallax puts the
 * five moving planes back at those recorded positions.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    [System.Serializable]
    public class ParallaxVerticalController : MonoBehaviour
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
        private Vector3 _initFront1;
        private Vector3 _initFront2;
        private Vector3 _initBack1;
        private Vector3 _initBack2;
        private Vector3 _initBack3;
        private Vector3 _initStatic;

        private void Awake()
        {
            _front1Plane = transform.GetChild(0);
            _front2Plane = transform.GetChild(1);
            _back1Plane = transform.GetChild(2);
            _back2Plane = transform.GetChild(3);
            _back3Plane = transform.GetChild(4);
            _staticPlane = transform.GetChild(5);

            // These are taken in Awake, before any LateUpdate moves the planes. Camera mode uses
            // only their y; resetParallax restores them whole.
            _initFront1 = _front1Plane.transform.position;
            _initFront2 = _front2Plane.transform.position;
            _initBack1 = _back1Plane.transform.position;
            _initBack2 = _back2Plane.transform.position;
            _initBack3 = _back3Plane.transform.position;
            _initStatic = _staticPlane.transform.position;


            if (!newParallax)
                initialize(Camera.main.transform);
            else
                newInitialize(GameObject.Find("Player").GetComponent<Player>());
        }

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
                _front1Plane.position = getPlanePosition(front1Speed, _front1Plane.position, _initFront1.y);
                _front2Plane.position = getPlanePosition(front2Speed, _front2Plane.position, _initFront2.y);
                _back1Plane.position = getPlanePosition(back1Speed, _back1Plane.position, _initBack1.y);
                _back2Plane.position = getPlanePosition(back2Speed, _back2Plane.position, _initBack2.y);
                _back3Plane.position = getPlanePosition(back3Speed, _back3Plane.position, _initBack3.y);
                // With factor 1 the static plane's y is its start y plus the full camera y, so it
                // moves up and down with the camera.
                _staticPlane.position = getPlanePosition(1f, _staticPlane.position, _initStatic.y);
            }
            else
            {
                _front1Plane.position = getNewPlanePosition(front1Speed, _front1Plane.position);
                _front2Plane.position = getNewPlanePosition(front2Speed, _front2Plane.position);
                _back1Plane.position = getNewPlanePosition(back1Speed, _back1Plane.position);
                _back2Plane.position = getNewPlanePosition(back2Speed, _back2Plane.position);
                _back3Plane.position = getNewPlanePosition(back3Speed, _back3Plane.position);
            }
        }

        private Vector3 getPlanePosition(float speed, Vector3 position, float initPos)
        {
            _planePosition.x = position.x;
            // Offset from the recorded start. For example, start y 2, camera y 10 and factor 0.3
            // give 2 + 3 = 5; at camera y 0 the plane sits at its start.
            _planePosition.y = initPos + _camera.position.y * speed;
            _planePosition.z = position.z;
            return _planePosition;

        }

        public Vector3 getNewPlanePosition(float speed, Vector3 position)
        {
            // x is (player x + _dist) × speed, y is kept, and z is always set to 0.
            _planePosition = _player.transform.position;
            _planePosition.x += _dist;
            _planePosition.x *= speed;
            _planePosition.y = position.y;
            _planePosition.z = 0;
            return _planePosition;
        }

        /// <summary>
        /// Does nothing before initialization. Otherwise it clears the offset and restores the five
        /// moving planes' start positions; the static plane is not touched. In camera mode only the
        /// restored x lasts, because the next LateUpdate sets y from the camera again.
        /// </summary>
        public void resetParallax()
        {
            if(!_initialized)
            {
                return;
            }

            _dist = 0;
            _front1Plane.position = _initFront1;
            _front2Plane.position = _initFront2;
            _back1Plane.position = _initBack1;
            _back2Plane.position = _initBack2;
            _back3Plane.position = _initBack3;
        }
    }
}
