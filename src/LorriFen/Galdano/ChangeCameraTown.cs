/*
 * Swaps rendering from the main camera to a secondary camera and back, locking the player while
 * the swap lasts. The first changeCamera overload can switch back on its own after timeInCamera;
 * otherwise the caller must call resetCamera later. The second overload runs zoomMovement, which
 * moves this object to a target and back and can shrink the orthographic size while it goes. Its
 * last step is resetCamera. _isInChange drops any request that arrives while a swap is active.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class ChangeCameraTown : MonoBehaviour
    {
        public Camera secondaryCamera;

        public float timeInCamera;

        private Player _playerComponent;

        private Camera _principalCamera;

        private bool _isInChange;

        void Start()
        {
            _principalCamera = Camera.main;
            _playerComponent = FindObjectOfType<Player>();
        }

        /// <summary>
        /// With haveTime true, resetCameraInGame runs by name through Invoke after timeInCamera
        /// seconds; with false, the secondary camera stays until a reset method is called.
        /// </summary>
        public void changeCamera(bool haveTime)
        {
            if (_isInChange)
            {
                return;
            }
            _isInChange = true;
            _playerComponent.setCanMove(false);
            _principalCamera.enabled = false;
            secondaryCamera.enabled = true;

            if (haveTime)
            {
                Invoke("resetCameraInGame", timeInCamera);
            }
        }

        public void changeCamera(Vector3 targetPosition, bool zoom, float speedIn, float timeInZoom, float timeStartDelay, float timeEndDelay)
        {
            if (_isInChange)
            {
                return;
            }
            _isInChange = true;
            _playerComponent.setCanMove(false);
            _principalCamera.enabled = false;
            secondaryCamera.enabled = true;

            StartCoroutine(zoomMovement(targetPosition, zoom, speedIn, timeInZoom, timeStartDelay, timeEndDelay));
        }

        /// <summary>
        /// The Lerp factor is count × speedIn × deltaTime, so it grows by one step each fixed
        /// update. For example, with speedIn 1 and a deltaTime of 0.02, the factor reaches 1 after
        /// 50 steps.
        /// </summary>
        IEnumerator zoomMovement(Vector3 targetPosition, bool zoom, float speedIn, float timeInZoom, float timeStartDelay, float timeEndDelay)
        {
            WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();
            Vector3 startPosition = transform.position;
            Vector3 initPos = transform.position;
            float initSize = secondaryCamera.orthographicSize;
            int count = 0;
            yield return new WaitForSeconds(timeStartDelay);
            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                count++;
                transform.position = Vector3.Lerp(startPosition, targetPosition, count * speedIn * Time.deltaTime);
                if (zoom && secondaryCamera.orthographicSize > 5)
                {
                    // The orthographic size shrinks by 5 on every step in while it stays above zero,
                    // and grows by 5 on every step back until it reaches its starting size again.
                    secondaryCamera.orthographicSize -= 5;
                }
                yield return waitFixedUpdate;
            }

            // Holds at the target for timeInZoom seconds, then lerps back to the starting position
            // with the step count reset.
            yield return new WaitForSeconds(timeInZoom);

            targetPosition = initPos;
            startPosition = transform.position;
            count = 0;

            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                Debug.Log("la magnitud es " + startPosition + "     "+ targetPosition);
                count++;
                transform.position = Vector3.Lerp(startPosition, targetPosition, count * speedIn * Time.deltaTime);
                if (zoom)
                {
                    // Mathf.Min caps the growing size at initSize, the size read before the zoom
                    // began.
                    secondaryCamera.orthographicSize = Mathf.Min(secondaryCamera.orthographicSize + 5, initSize);
                }
                yield return waitFixedUpdate;
            }

            // After the final delay, resetCamera runs with its default argument, which gives
            // movement back.
            yield return new WaitForSeconds(timeEndDelay);
            resetCamera();
        }

        /// <summary>
        /// The argument goes straight to setCanMove, so the default of true re-enables the player
        /// and false leaves them locked.
        /// </summary>
        public void resetCamera(bool blockPlayer = true)
        {
            _isInChange = false;
            _playerComponent.setCanMove(blockPlayer);
            _principalCamera.enabled = true;
            secondaryCamera.enabled = false;
        }

        /// <summary>
        /// Called by name through Invoke, so renaming it breaks the timed reset in changeCamera.
        /// </summary>
        public void resetCameraInGame()
        {
            _isInChange = false;
            _playerComponent.setCanMove(true);
            _principalCamera.enabled = true;
            secondaryCamera.enabled = false;
        }

        void Update()
        {
        }
    }
}
