/*
 * Moves the camera to follow the player, on X, on Y or both, using a proportional step clamped by
 * a left limit, a selectable right limit, and up/down limits. The public isHorizontal and
 * isVertical flags choose the axes and are also toggled from outside, for example by AttackGoblin.
 * Two coroutine effects take over the camera: zoomToPointEffect travels to a point and back while
 * optionally shrinking the orthographic size, then restores follow flags and player control.
 * zoomToZ eases to a point and optionally back, calling middle and completion handlers. Update
 * follows only while _movementEnabled is true.
 */
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class MoveCamereTown : MonoBehaviour
    {
        public enum MovementType { STATIC, HORIZONTAL, VERTICAL}
        #region private fields
        MovementType _movementType;
        Vector3 _targetPosition;

        /// <summary>
        /// Created in Start with a single entry, the player's transform, so the target helpers
        /// reduce to the player's position.
        /// </summary>
        Transform[] _targetObjects;

        /// <summary>
        /// Gain of the proportional follow: the speed is the remaining gap times 5.
        /// </summary>
        const float CAMERA_SPEED = 5f;

        bool _movementEnabled;

        /// <summary>
        /// Private and not assigned in this class, so it stays 0 and the target helpers take their
        /// averaging branch.
        /// </summary>
        int _targetInd;

        /// <summary>
        /// Captured in Start only when horizontal follow is enabled at that time; otherwise it
        /// stays 0.
        /// </summary>
        float _cameraHeight;

        float _cameraSpeedSmooth;
        #endregion

        #region serialize fields and public variables
        /// <summary>
        /// Successive right-hand X limits. _indexLimitRight selects the active one, and nextIndex
        /// moves forward through them.
        /// </summary>
        public float[] rightLimit;
        int _indexLimitRight;
        public float leftLimit;
        
        public float upLimit;
        /// <summary>
        /// Extra offset added to the vertical limit checks and to the vertical speed.
        /// </summary>
        public float deltaY;

        public float downLimit;

        public bool isHorizontal;
        public bool isVertical;
        
        public GameObject player;
        Player _player;
        Camera _componentCamera;
        /// <summary>
        /// Amount subtracted from (zooming in) or added to (zooming out) the orthographic size on
        /// each fixed step of zoomMovement.
        /// </summary>
        public float velOrtChange = 5f;
        #endregion

        #region delegate variables
        System.Action _actionFinalZoom;

        System.Action _zoomToPointCompletedHandler;
        System.Action _zoomToPointMiddledHandler;
        #endregion

        #region unity functions
        // Use this for initialization
        public void Start()

        {
            // The follow height is read here, before isHorizontal can be changed at runtime.
            if (isHorizontal) _cameraHeight = transform.position.y;
            _movementEnabled = true;
            _targetObjects = new Transform[1];
            _targetObjects[0] = player.transform;

            _player = player.GetComponent<Player>();
            _componentCamera = GetComponent<Camera>();
        }

        public void setCameraMovement(MovementType type)
        {
            _movementType = type;
            switch (_movementType)
            {
                case MovementType.STATIC:
                    isHorizontal = isVertical = false;
                    // STATIC also snaps the camera to the origin on X and Y, keeping its Z.
                    transform.position = new Vector3(0f, 0f, transform.position.z);
                    break;
                case MovementType.HORIZONTAL:
                    isHorizontal = true;
                    isVertical = false;
                    break;
                case MovementType.VERTICAL:
                    isVertical = true;
                    isHorizontal = false;
                    break;
            }
        }
        
        void Update()
        {
            // Follow pauses while this is false; zoomMovement always sets it back to true, while
            // zoomMovementInZ does so only when zoomOut is set.
            if(_movementEnabled)
                cameraMovement();
        }

        #endregion

        #region public gets/sets
        public bool movementEnabled
        {
            get
            {
                return _movementEnabled;
            }

            set
            {
                _movementEnabled = value;
            }
        }

        /// <summary>
        /// There is no bounds check, so the value must be a valid index into rightLimit, or
        /// getRightLimit and horizontal follow will index outside the array.
        /// </summary>
        public int indexLimitRight
        {
            set
            {
                _indexLimitRight = value;
            }
        }
        #endregion

        #region public functions
        public void nextIndex()
        {
            // Stops at the last limit. With three limits, the index goes 0 → 1 → 2 and then stays
            // at 2.
            if (rightLimit.Length - 1 > _indexLimitRight)
            {
                _indexLimitRight++;
            }
        }
        /// <summary>
        /// Obtiene la posición X del limite derecho.
        /// </summary>
        /// <returns>X limite derecho</returns>
        public float getRightLimit()
        {
            return rightLimit[_indexLimitRight];
        }
        #endregion

        #region private functions
        void cameraMovement()
        {
            if (isHorizontal)
            {
                _targetPosition.x = getTargetPositionX();
                _targetPosition.y = _cameraHeight;
                _targetPosition.z = transform.position.z;
                // The camera moves only toward a target that is right of it while it is still
                // below the active right limit, or toward one that is left of it while it is above
                // leftLimit.
                if ((displacementSignX() > 0 && transform.position.x < rightLimit[_indexLimitRight]) || (displacementSignX() < 0 && transform.position.x > leftLimit))
                {
                    // Proportional step. With a gap of 100 units and smoothDeltaTime 0.02, the
                    // camera moves 100 × 5 × 0.02 = 10 units this frame, and less on each
                    // following frame as the gap shrinks.
                    _cameraSpeedSmooth = _targetPosition.x - transform.position.x;
                    _cameraSpeedSmooth *= CAMERA_SPEED;
                    transform.position += new Vector3(_cameraSpeedSmooth * Time.smoothDeltaTime, 0, 0);
                }
            }
            if (isVertical)
            {
                _targetPosition.y = getTargetPositionY();
                _targetPosition.z = transform.position.z;
                if ((displacementSignY() > 0 && transform.position.y + deltaY < upLimit) || (displacementSignY() < 0 && transform.position.y - deltaY > downLimit))
                {
                    _cameraSpeedSmooth = _targetPosition.y - transform.position.y;
                    _cameraSpeedSmooth *= CAMERA_SPEED;
                    // deltaY is added to the rate. For example, with a gap of 40 and deltaY 10,
                    // the camera moves at 40 × 5 + 10 = 210 units per second.
                    transform.position += new Vector3(0f, (_cameraSpeedSmooth + deltaY) * Time.smoothDeltaTime, 0f);
                }

            }
        }

        /// <summary>
        /// Player input is frozen and the player is shown idle before the effect starts;
        /// zoomMovement gives control back at its end.
        /// </summary>
        public void zoomToPointEffect(Vector3 targetPosition, Vector3 endPosition, float speedIn, float timeInZoom, float speedOut, bool zoomIn, bool vertical, bool horizontal, System.Action actionFunction = null)
        {
            // targetPosition = combination:pos, toward the point where. endPosition: pos, come back
            _player.setCanMove(false);
            _player.showIdle();

            if (actionFunction == null)
            {
                StartCoroutine(zoomMovement(targetPosition, endPosition, speedIn, timeInZoom, speedOut, zoomIn, vertical, horizontal));
            }
            else
            {
                StartCoroutine(zoomMovement(targetPosition, endPosition, speedIn, timeInZoom, speedOut, zoomIn, vertical, horizontal, actionFunction));
            }
        }

        /// <summary>
        /// The position is lerped from the fixed start toward the target with t = count × speed ×
        /// deltaTime, so t grows linearly. With speedIn 2 and a 0.02 step, t rises by 0.04 per step
        /// and the camera arrives after about 25 steps. Each leg ends once the squared distance is
        /// 0.1 or less.
        /// </summary>
        IEnumerator zoomMovement(Vector3 targetPosition, Vector3 endPosition, float speedIn, float timeInZoom, float speedOut, bool zoomIn, bool vertical, bool horizontal, System.Action actionFunction = null)
        {
            WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();
            Vector3 startPosition = transform.position;
            float startSize = _componentCamera.orthographicSize;
            // Also stored in a field; each zoom still calls the callback it was given when it
            // ends.
            _actionFinalZoom = actionFunction;
            int count = 0;

            // Both follow flags are cleared so cameraMovement does not fight the effect. At the
            // end they are set from the horizontal and vertical arguments, not from the values
            // they had before.
            isHorizontal = false;
            isVertical = false;

            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                count++;
                transform.position = Vector3.Lerp(startPosition, targetPosition, count * speedIn * Time.deltaTime);
                // Shrinks the view size by a fixed amount every tick; it is set back to where it
                // was when the return leg ends.
                if (zoomIn) _componentCamera.orthographicSize -= velOrtChange;
                yield return waitFixedUpdate;
            }

            yield return new WaitForSeconds(timeInZoom);
            // The return leg starts from wherever the first leg stopped, and count is reset so t
            // starts again from zero.
            targetPosition = endPosition;
            startPosition = transform.position;
            count = 0;

            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                count++;
                transform.position = Vector3.Lerp(startPosition, targetPosition, count * speedOut * Time.deltaTime);
                if (zoomIn) _componentCamera.orthographicSize += velOrtChange;
                yield return waitFixedUpdate;
            }
            // The size is set exactly back to its starting value, because the two legs can take
            // different numbers of steps.
            if (zoomIn) _componentCamera.orthographicSize = startSize;

            _player.setCanMove(true);
            _movementEnabled = true;

            isHorizontal = horizontal;
            isVertical = vertical;

            if (actionFunction != null)  actionFunction();

        }

        /// <summary>
        /// Handlers are kept in fields because the coroutine reads them later. StopAllCoroutines
        /// ends any zoom already running on this component, and the rotation is reset to zero
        /// first.
        /// </summary>
        public void zoomToZ(Vector3 targetPosition, float speedIn, float timeInZoom, float speedOut, bool zoomOut, System.Action onCompletedHandler = null, System.Action onMiddleHandler = null)
        {
            _zoomToPointCompletedHandler = onCompletedHandler;
            _zoomToPointMiddledHandler = onMiddleHandler;
            StopAllCoroutines();
            transform.eulerAngles = Vector3.zero;
            StartCoroutine(zoomMovementInZ(targetPosition,speedIn, timeInZoom, speedOut, zoomOut));
        }

        IEnumerator zoomMovementInZ(Vector3 targetPosition, float speedIn, float timeInZoom, float speedOut, bool zoomOut)
        {
            WaitForFixedUpdate waitFixedUpdate = new WaitForFixedUpdate();


            Vector3 initPosition = transform.position;
            Vector3 startPosition = transform.position;
            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {

                // Each step covers a fixed fraction of the remaining distance. With speedIn 5 and
                // a 0.02 step, that is 10%, so the camera slows as it approaches and stops at a
                // squared distance of 0.1.
                transform.position = Vector3.Lerp(transform.position, targetPosition, speedIn * Time.deltaTime);
                yield return waitFixedUpdate;
            }
            // Only with zoomOut does the camera call the middle handler, wait, return to its
            // initial position and re-enable follow. The completion handler runs in both cases.
            if (zoomOut)
            {
                if(_zoomToPointMiddledHandler != null)
                {
                    _zoomToPointMiddledHandler();
                }
                yield return new WaitForSeconds(timeInZoom);
                startPosition = transform.position;
                targetPosition = initPosition;
                while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
                {
                    transform.position = Vector3.Lerp(transform.position, targetPosition, speedOut * Time.deltaTime);
                    yield return waitFixedUpdate;
                }
                _movementEnabled = true;
            }

            if(_zoomToPointCompletedHandler != null)
            {
                _zoomToPointCompletedHandler();
            }
        }

        public void cancelAll()
        {
            // Stopping the coroutines leaves the follow flags, _movementEnabled, the orthographic
            // size and player control as they were at that moment.
            StopAllCoroutines();
        }
        #endregion


        #region private auxiliar functions

        float getTargetPositionX()
        {
            // 1 selects the second target and 2 the first. Any other value averages the first
            // target with the second one if it exists; with a single target, this divides by 1 and
            // gives the player's X.
            if (_targetInd == 1) return _targetObjects[1].position.x;

            else if (_targetInd == 2) return _targetObjects[0].position.x;

            return (_targetObjects[0].position.x + ((_targetObjects.Length > 1) ? _targetObjects[1].position.x : 0)) / _targetObjects.Length;
        }

        float getTargetPositionY()
        {
            // The 500-unit upward offset is applied to the first target only. For example, a
            // player at y = 0 gives a target of 500.
            if (_targetInd == 1) return _targetObjects[1].position.y + 500f;

            else if (_targetInd == 2) return _targetObjects[0].position.y + 500f;

            return (_targetObjects[0].position.y + 500f + ((_targetObjects.Length > 1) ? _targetObjects[1].position.y : 0f)) / _targetObjects.Length;
        }

        float displacementSignX()
        {
            // Mathf.Sign returns 1 for zero, so a zero gap counts as a positive displacement.
            return Mathf.Sign(_targetPosition.x - transform.position.x);
        }

        float displacementSignY()
        {
            return Mathf.Sign(_targetPosition.y - transform.position.y);
        }
        #endregion
    }
}
