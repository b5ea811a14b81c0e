/*
 * Lets the player fire test arrows toward where the camera is looking. It polls the control every
 * frame and fires at most one arrow per SHOOT_PERIOD.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TestArrowShooter : MonoBehaviour
    {
        public GameObject arrowPrefab;
        public float arrowStrenght;
        public Transform arrowSpot;

        private Player _player;
        private CameraWordsLevel _camera;
        private Control _control;
        private float _lastShoot;
        private const float SHOOT_PERIOD = 0.5f;

        public TestArrowShooter()
        {
        }

        private void Awake()
        {
            _player = GetComponent<Player>();
            _camera = Camera.main.GetComponent<CameraWordsLevel>();
        }

        void Start()
        {
            _control = ManagerController.instance.getControl();
        }

        void Update()
        {
            _control.detectButton(RewiredActions.Actions, checkShooting);
        }

        void checkShooting(string parameter)
        {
            // With a 0.5 second period, shots at 1.0 s, 1.3 s and 1.6 s produce arrows at 1.0 s
            // and 1.6 s only.
            if (Time.time > _lastShoot + SHOOT_PERIOD) {
                shootArrow();
                _lastShoot = Time.time;
            }
        }

        public void shootArrow()
        {
            // This is the vector from arrowSpot to a point 1200 units ahead of the camera. For
            // example, with the camera at the origin looking along +z and the spot at (10,0,0),
            // the result is (-10,0,1200), so the arrow aims almost straight ahead and slightly
            // toward the view center.
            Vector3 cameraVector = _camera.transform.forward * 1200f - (arrowSpot.position - _camera.transform.position);
            cameraVector.Normalize();

            GameObject arrow = Instantiate(arrowPrefab);
            arrow.transform.position = arrowSpot.position;
            arrow.transform.forward = cameraVector;
            arrow.layer = LayerMask.NameToLayer("PlayerAttack");

            // Uses the default force mode, so the launch speed depends on the arrow's mass.
            arrow.GetComponent<Rigidbody>().AddForce(arrowStrenght * cameraVector);
        }


    }
}
