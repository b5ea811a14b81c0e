/*
 * Drives a Unity camera for a level built from word lines. Update picks a routine each frame from
 * the movement type that setupCamera chose: stepping between precomputed vertical stops for the
 * player's current line, tracking the player's x between limits, holding a fixed spot, or
 * following a transform's height. One of the initialize overloads must run first, since they cache
 * the player's avatar and the pivot hierarchy that aiming steers. Coroutines add temporary effects
 * on top (aiming, zoom to a point, shake, go-and-aim, static glide); zoom, shake and go-and-aim
 * clear _movementEnabled so Update leaves the transform alone until they finish. setupCamera,
 * aiming and zooming call StopAllCoroutines, cancelling whichever effect was running.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class CameraWordsLevel : MonoBehaviour
    {
        /// <summary>
        /// Selects the routine Update runs each frame. setupCamera's switch leaves the position
        /// untouched for FOLLOW_PLAYER_VERTICALLY, which is normally entered through
        /// followPlayerVertically(Transform).
        /// </summary>
        public enum MovementType { VERTICAL, HORIZONTAL, STATIC, FOLLOW_PLAYER_VERTICALLY }

        /// <summary>
        /// setCameraTargets moves the camera along its own x by minus this amount after placing it
        /// on the first stop.
        /// </summary>
        private float _horizontalShift;

        /// <summary>
        /// In horizontal mode, horizontalMovement stops advancing past these bounds in the
        /// direction it is heading. _upLimit and _downLimit hold the y of the first and last
        /// vertical stop.
        /// </summary>
        private float _rightLimit;
        private float _leftLimit;
        private float _upLimit;
        private float _downLimit;

        private MovementType _movementType;
        /// <summary>
        /// Scratch destination shared by the movement routines and read by displacementSignX, so
        /// horizontalMovement assigns it before calling that helper.
        /// </summary>
        private Vector3 _targetPosition;
        private const float CAMERA_SPEED = 5f;

        private bool _movementEnabled = false;
        private float _cameraSpeedSmooth;
        private Player _player;
        /// <summary>
        /// One camera stop per word line, indexed by the player's current line. setCameraTargets
        /// rebuilds it with as many entries as word lines passed in.
        /// </summary>
        private List<Vector3> _wordlinesTargets;
        /// <summary>
        /// While either flag is set, verticalMovement and staticMovement return early so they don't
        /// pull against manual viewing or the aiming coroutine.
        /// </summary>
        private bool _onViewMode = false;
        private bool _onTargetMode = false;

        private const float PARAGRAPH_VERTICAL_OFFSET = 0f;
        private const float CUTSCENE_VERTICAL_OFFSET = -500f;
        /// <summary>
        /// _verticalOffset is added to each word line's y, and _currentZ becomes the depth of every
        /// stop. setupCamera swaps them between the paragraph pair and the cutscene pair.
        /// </summary>
        private float _verticalOffset = PARAGRAPH_VERTICAL_OFFSET;
        private const float PARAGRAPH_LEVEL_Z = -1500f;
        private const float CUTSCENE_Z = -1200f;
        private float _currentZ = PARAGRAPH_LEVEL_Z;

        /// <summary>
        /// Aiming rig on the player. The pivot yaws, its first child (_cameraViewTarget) pitches
        /// and is the look-at point, and that child's first and second children are the camera seat
        /// and the sight object. Their initial local rotations are stored so viewTargetMovementEnd
        /// can put the rig back.
        /// </summary>
        private Transform _cameraViewPivot;
        private Quaternion _viewTargetInitialRotation;
        private Quaternion _viewPivotInitialRotation;
        private Transform _cameraViewPoint;
        private Transform _cameraViewTarget;
        private Transform _sight;
        /// <summary>
        /// Local and world rotations of the camera at initialize; vertical and static modes ease
        /// back to them after effects have turned the camera.
        /// </summary>
        private Quaternion _cameraInitialRotation;
        private Quaternion _initialRotation;
        private Transform _playerAnimations;

        /// <summary>
        /// Input wrapper used for axis reads and controller rumble; the _input fields below are
        /// per-frame scratch values.
        /// </summary>
        private Control _control;
        private bool _inputAim;
        private bool _inputShoot;
        private float _inputHorizontal;
        private float _inputVertical;

        // earthquake data
        private EarthquakeInfo _earquakeInfo;
        /// <summary>
        /// When false, the end of a shake leaves _movementEnabled off, so Update stays idle until
        /// something sets it again.
        /// </summary>
        private bool _changePos = true;

        /// <summary>
        /// Carries startEartquakeEffect's four arguments into a coroutine started by name, since
        /// the string form of StartCoroutine takes at most one argument. The coroutine writes
        /// initialPosition back so stopEarthquakeEffect can restore it.
        /// </summary>
        private class EarthquakeInfo
        {
            public float horizontalMagnitude;
            public float verticalMagnitude;
            public float duration;
            public float shakePeriod;
            public Vector3 initialPosition;
        }

        /// <summary>
        /// Set while a shake runs. Paths that cancel coroutines check it first to stop the rumble
        /// turned on by startEartquakeEffect, and activePause uses it to resume rumble.
        /// </summary>
        private bool _playingEarthquateEffect = false;

        /// <summary>
        /// Does the same job as EarthquakeInfo for gotoAndAim, handing three values to a coroutine
        /// started by name.
        /// </summary>
        private GotoAndAimInfo _gotoAndAimInfo;
        private class GotoAndAimInfo
        {
            public Transform cameraPosition;
            public Transform cameraTarget;
            public float zoomDuration;

            public GotoAndAimInfo(Transform camPos, Transform camTgt, float zoomDur)
            {
                cameraPosition = camPos;
                cameraTarget = camTgt;
                zoomDuration = zoomDur;
            }
        }

        /// <summary>
        /// Default aiming limits in degrees: pitch up and down from the rig's rest angle, and yaw
        /// toward the far and near side relative to the player's facing. The fields below hold the
        /// limits in force, which the longer viewTargetMovementStart overload can replace.
        /// </summary>
        private const float UP_VERTICAL_ANGLE = 20f;
        private const float DOWN_VERTICAL_ANGLE = 10f;
        private const float FAR_HORIZONTAL_ANGLE = 40f;
        private const float NEAR_HORIZONTAL_ANGLE = 10f;

        private float _fpsHorizontalSpeed;
        private float _fpsVerticalSpeed;
        private float _upVerticalAngle;
        private float _downVerticalAngle;
        private float _farHorizontalAngle;
        private float _nearHorizontalAngle;

        /// <summary>
        /// Static mode settles on _staticPosition. cameraDisplacement rewrites it and sets
        /// _movingStaticCamera so staticMovement does not pull the camera during the glide.
        /// </summary>
        private Vector3 _staticPosition;
        private bool _movingStaticCamera = false;

        /// <summary>
        /// Callbacks run by zoomMovement. moveStaticCameraToPosition reuses the completed slot, so
        /// starting one replaces the other's pending callback.
        /// </summary>
        private Action _zoomToPointCompletedHandler = null;
        private Action _zoomToPointMiddledHandler = null;

        /// <summary>
        /// Toggled by the player's death and rebirth events through disableCameraMovements and
        /// enableCameraMovements.
        /// </summary>
        private bool _viewModeEnabled = true;
        private bool _targetModeEnabled = true;

        /// <summary>
        /// Transform whose world y the FOLLOW_PLAYER_VERTICALLY mode chases;
        /// followPlayerVertically() logs an error every frame while this is unset.
        /// </summary>
        private Transform _verticalMovementTarget;

        /// <summary>
        /// Caches the avatar and the aiming rig by child name and order, records the camera's
        /// starting rotations, and hooks pause plus the player's death and rebirth events. finalize
        /// unhooks the player events, so the two go in pairs. Run this before setupCamera, because
        /// resetCameraValues uses _playerAnimations and _control.
        /// </summary>
        public void initialize(Player player)
        {
            _player = player;

            _playerAnimations = _player.transform.FindChild("Haimrik_Avatar");

            _cameraViewPivot = _player.transform.FindChild("TargetViewPivots");
            // Without the rig the aiming fields stay null, and the aiming methods read them later;
            // here it only logs.
            if (_cameraViewPivot == null)
            {
                Debug.LogError("Advertencia: El player no tiene el objeto TargetViewPivot utilizaco por el script CameraWordsLevel.");
            }
            else
            {
                // Relies on child order: the pivot's first child is the look-at target, and that
                // target's children 0 and 1 are the camera seat and the sight.
                _cameraViewTarget = _cameraViewPivot.GetChild(0);
                _cameraViewPoint = _cameraViewTarget.GetChild(0);
                _sight = _cameraViewTarget.GetChild(1);

                _viewPivotInitialRotation = _cameraViewPivot.localRotation;
                _viewTargetInitialRotation = _cameraViewTarget.localRotation;
            }
            _cameraInitialRotation = transform.localRotation;
            _initialRotation = transform.rotation;
            _wordlinesTargets = new List<Vector3>();
            
            _control = new Control();

            // OnDisable removes this subscription, so it follows the component's enabled lifetime
            // rather than finalize.
            MenuActions.PauseEvent += activePause;

            _player.rebirthEndEvent += enableCameraMovements;
            _player.deathStartEvent += disableCameraMovements;
        }

        /// <summary>
        /// Variant for a runner player. The rig is passed in, _player stays null, and no death or
        /// rebirth events are hooked. Paths that dereference _player (vertical mode, zoom,
        /// go-and-aim, finalize) need the other overload; the aiming coroutine treats a null player
        /// as facing direction 1.
        /// </summary>
        public void initialize(PlayerRunner player, Transform targetViewPivots)
        {
            _player = null;
            _playerAnimations = player.transform.FindChild("Animations");

            _cameraViewPivot = targetViewPivots;
            if (_cameraViewPivot == null)
            {
                Debug.LogError("Advertencia: El player no tiene el objeto TargetViewPivot utilizaco por el script CameraWordsLevel.");
            }
            else
            {
                _cameraViewTarget = _cameraViewPivot.GetChild(0);
                _cameraViewPoint = _cameraViewTarget.GetChild(0);
                _sight = _cameraViewTarget.GetChild(1);

                _viewPivotInitialRotation = _cameraViewPivot.localRotation;
                _viewTargetInitialRotation = _cameraViewTarget.localRotation;
            }
            _cameraInitialRotation = transform.localRotation;
            _initialRotation = transform.rotation;
            _wordlinesTargets = new List<Vector3>();

            _control = new Control();

            MenuActions.PauseEvent += activePause;
        }

        void OnDisable()
        {
            MenuActions.PauseEvent -= activePause;
        }

        /// <summary>
        /// Unhooks the events added by initialize(Player) and cancels running effects; call it
        /// while _player is still set.
        /// </summary>
        public void finalize()
        {
            _player.rebirthEndEvent -= enableCameraMovements;
            _player.deathStartEvent -= disableCameraMovements;

            resetCameraValues();
        }

        /// <summary>
        /// Cancels running effects, places the camera for the chosen mode and turns Update on.
        /// Example: a VERTICAL setup with customSettings uses its own verticalOffset instead of 0
        /// and builds one stop per word line at z -1500.
        /// </summary>
        public void setupCamera(WordsLevel.CameraSetup cameraSetup, List<Wordline> wordlines)
        {
            resetCameraValues();

            _movementType = cameraSetup.movementType;

            _horizontalShift = cameraSetup.initialShift;

            if (_movementType == MovementType.HORIZONTAL)
            {
                _leftLimit = cameraSetup.leftBound;
                _rightLimit = cameraSetup.rightBound;
            }

            switch (_movementType)
            {
                case MovementType.STATIC:
                    transform.position = cameraSetup.cameraPosition;
                    _staticPosition = cameraSetup.cameraPosition;
                    break;
                case MovementType.HORIZONTAL:
                    // Horizontal mode starts at x 0 and z -1200; from there x follows the player
                    // each frame within the bounds.
                    transform.position = new Vector3(0f, 0f, CUTSCENE_Z);

                    _verticalOffset = CUTSCENE_VERTICAL_OFFSET;
                    _leftLimit = cameraSetup.leftBound;
                    _rightLimit = cameraSetup.rightBound;

                    _currentZ = CUTSCENE_Z;
                    break;
                case MovementType.VERTICAL:
                    // x is zeroed before setCameraTargets, which copies transform.position.x into
                    // each stop.
                    transform.position = new Vector3(0f, 0f, PARAGRAPH_LEVEL_Z);

                    _verticalOffset = PARAGRAPH_VERTICAL_OFFSET;

                    _currentZ = PARAGRAPH_LEVEL_Z;

                    if (cameraSetup.customSettings)
                    {
                        _verticalOffset = cameraSetup.verticalOffset;
                    }

                    setCameraTargets(wordlines);
                    break;
            }

            // Turns Update on even if an earlier effect had left it off.
            _movementEnabled = true;
        }

        /// <summary>
        /// Stops rumble if a shake was running, cancels every coroutine on this component, and
        /// turns the avatar and the camera to world forward. Coroutines cut off here skip their
        /// closing steps, such as setting _movementEnabled or player movement back.
        /// </summary>
        private void resetCameraValues()
        {
            if (_playingEarthquateEffect)
            {
                _control.stopVibration();
            }
            _playingEarthquateEffect = false;

            StopAllCoroutines();

            setPlayerAnimationsRect();

            transform.forward = Vector3.forward;
        }

        /// <summary>
        /// Builds one stop per word line. The first amount-1 stops sit at each line's y plus
        /// _verticalOffset, and the last one is derived from the line spacing. Then it records the
        /// first and last stop as limits and jumps the camera to the first stop, shifted by
        /// _horizontalShift. Needs at least one word line.
        /// </summary>
        private void setCameraTargets(List<Wordline> wordlines)
        {
            var amount = wordlines.Count;

            if (_wordlinesTargets.Count > 0)
            {
                _wordlinesTargets.Clear();
            }

            // A single line gets one stop at its own height.
            if (amount == 1)
            {
                _wordlinesTargets.Add(new Vector3(transform.position.x, wordlines[0].transform.position.y + _verticalOffset, _currentZ));
            }
            else
            {
                for (int i = 0; i < amount - 1; ++i)
                {
                    _wordlinesTargets.Add(new Vector3(transform.position.x, wordlines[i].transform.position.y + _verticalOffset, _currentZ));
                }

                if (amount == 2)
                {
                    // With two lines, the last stop is the midpoint moved back a quarter of the
                    // gap toward the first line. Example: lines at y 100 and 0 give 50 - (-25) =
                    // 75, so the stops are 100 and 75 plus the offset, with x forced to 0.
                    Vector3 centerPos = (wordlines[0].transform.position + wordlines[1].transform.position) / 2f - (wordlines[1].transform.position - wordlines[0].transform.position) / 4f;
                    centerPos.x = 0f;
                    centerPos.y += _verticalOffset;
                    centerPos.z = _currentZ;
                    _wordlinesTargets.Add(centerPos);
                }
                else
                {
                    // v1 and v2 are the spacings of the first and the last pair of lines; they are
                    // positive when the lines descend.
                    var v1 = wordlines[0].transform.position.y - wordlines[1].transform.position.y;
                    var v2 = wordlines[amount - 2].transform.position.y - wordlines[amount - 1].transform.position.y;
                    // If the first gap is under 80% of the last, the final stop sits one first-gap
                    // above the last line; otherwise it repeats the previous stop. Example: y 300,
                    // 250, 100, 0 gives v1 50 < 80, so the final stop is 50. With y 300, 200, 100,
                    // 0, v1 is 100, so it repeats 100.
                    if (v1 < v2 * 0.8f)
                    {
                        _wordlinesTargets.Add(new Vector3(transform.position.x, wordlines[amount - 1].transform.position.y + v1 + _verticalOffset, _currentZ));
                    }
                    else
                    {
                        _wordlinesTargets.Add(_wordlinesTargets[amount - 2]);
                    }
                }
            }

            _upLimit = _wordlinesTargets[0].y;
            _downLimit = _wordlinesTargets[amount - 1].y;

            transform.position = _wordlinesTargets[0];
            // Translate works in the camera's own space, so the shift follows its current
            // orientation.
            transform.Translate(-_horizontalShift, 0f, 0f);
        }

        /// <summary>
        /// Mutes rumble on pause, and on resume restarts it at full strength only while a shake is
        /// still flagged.
        /// </summary>
        private void activePause(bool isPause)
        {
            if (isPause)
            {
                _control.stopVibration();
            }
            else
            {
                if (_playingEarthquateEffect)
                {
                    _control.setVibration(1f);
                }
            }
        }

        /// <summary>
        /// Nothing moves while _movementEnabled is false; zoom, shake and go-and-aim rely on this
        /// while they drive the transform themselves.
        /// </summary>
        void Update()
        {
            if (!_movementEnabled)
                return;

            if (_movementType == MovementType.VERTICAL)
            {
                verticalMovement();
            }
            else if (_movementType == MovementType.HORIZONTAL)
            {
                horizontalMovement();
            }
            else if (_movementType == MovementType.STATIC)
            {
                staticMovement();
            }
            else if (_movementType == MovementType.FOLLOW_PLAYER_VERTICALLY)
            {
                followPlayerVertically();
            }
        }

        /// <summary>
        /// Each frame it moves 2×deltaTime of the remaining gap toward the current line's stop and
        /// snaps once the squared distance is 2 or less (about 1.4 units). Example: a gap of 100 at
        /// deltaTime 0.02 moves 4 units. It then eases rotation back to the initial values at the
        /// same rate.
        /// </summary>
        private void verticalMovement()
        {
            // disable view mode
            if (_onViewMode)
                return;

            // disable view and target mode
            if (_onTargetMode)
                return;

            _targetPosition = _wordlinesTargets[_player.currentLine];
            if (Vector3.SqrMagnitude(_targetPosition - transform.position) > 2f)
            {
                transform.position += (_targetPosition - transform.position) * 2f * Time.deltaTime;
                if (Vector3.SqrMagnitude(_targetPosition - transform.position) <= 2f)
                {
                    transform.position = _targetPosition;
                }
            }

            // Euler-angle distance in degrees, snapping to the stored rotation within 0.1.
            if (Vector3.Distance(_initialRotation.eulerAngles, transform.rotation.eulerAngles) > 0.1f)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, _initialRotation, 2f * Time.deltaTime);
                if (Vector3.Distance(_initialRotation.eulerAngles, transform.rotation.eulerAngles) <= 0.1f)
                {
                    transform.rotation = _initialRotation;
                }
            }

            if (Vector3.Distance(_cameraInitialRotation.eulerAngles, transform.rotation.eulerAngles) > 0.1f)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, _cameraInitialRotation, 2f * Time.deltaTime);
                if (Vector3.Distance(_cameraInitialRotation.eulerAngles, transform.localRotation.eulerAngles) <= 0.1f)
                {
                    transform.localRotation = _cameraInitialRotation;
                }
            }
        }

        /// <summary>
        /// Manual look-ahead. Past the 0.2 dead zone, the negated vertical axis eases toward the
        /// first or the last stop and sets _onViewMode, so verticalMovement stops pulling back.
        /// Easing halts within a squared distance of 10. Back inside the dead zone the flag clears
        /// and the camera returns to the current line.
        /// </summary>
        private void viewVerticalMovement()
        {
            _inputVertical = -_control.detectAxisRaw(RewiredActions.Vertical);
            if (_inputVertical > 0.2f)
            {
                if (Vector3.SqrMagnitude(_wordlinesTargets[0] - transform.position) > 10f)
                {
                    transform.position = Vector3.Lerp(transform.position, _wordlinesTargets[0], 2f * Time.deltaTime);
                }
                _onViewMode = true;
            }
            else if (_inputVertical < -0.2f)
            {
                if (Vector3.SqrMagnitude(_wordlinesTargets[_wordlinesTargets.Count - 1] - transform.position) > 10f)
                {
                    transform.position = Vector3.Lerp(transform.position, _wordlinesTargets[_wordlinesTargets.Count - 1], 2f * Time.deltaTime);
                }
                _onViewMode = true;
            }
            else
            {
                if (_onViewMode)
                {
                    _onViewMode = false;
                }
            }
        }

        /// <summary>
        /// Enters aiming once: it shows the sight, loads speeds and default limits, cancels every
        /// coroutine including a shake (silencing its rumble), and starts targetViewMovement by
        /// name so viewTargetMovementEnd can stop it. A second call while aiming is ignored, speeds
        /// included. Update keeps running, but vertical and static modes return early while aiming.
        /// </summary>
        public void viewTargetMovementStart(float horizontalSpeed, float verticalSpeed)
        {
            if (!_onTargetMode)
            {
                _onTargetMode = true;
                _sight.gameObject.SetActive(true);
                _fpsHorizontalSpeed = horizontalSpeed;
                _fpsVerticalSpeed = verticalSpeed;
                _upVerticalAngle = UP_VERTICAL_ANGLE;
                _downVerticalAngle = DOWN_VERTICAL_ANGLE;
                _farHorizontalAngle = FAR_HORIZONTAL_ANGLE;
                _nearHorizontalAngle = NEAR_HORIZONTAL_ANGLE;

                // stop shake effect
                if (_playingEarthquateEffect)
                {
                    _control.stopVibration();
                }
                _playingEarthquateEffect = false;
                StopAllCoroutines();

                StartCoroutine("targetViewMovement");
                _movementEnabled = true;
            }
        }

        /// <summary>
        /// The angles are applied after the base overload. The coroutine reads them every frame,
        /// so the custom values take effect.
        /// </summary>
        public void viewTargetMovementStart(float horizontalSpeed, float verticalSpeed, float upVerticalAngle, float downVerticalAngle, float farHorizontalHangle, float nearHorizontalAngle)
        {
            viewTargetMovementStart(horizontalSpeed, verticalSpeed);
            // When aiming was already on, the base call does nothing, yet these limits still
            // replace the current ones.
            _upVerticalAngle = upVerticalAngle;
            _downVerticalAngle = downVerticalAngle;
            _farHorizontalAngle = farHorizontalHangle;
            _nearHorizontalAngle = nearHorizontalAngle;
        }

        /// <summary>
        /// Stops the aiming coroutine and returns the rig and avatar to rest. The camera stays
        /// where aiming left it, for vertical or static mode to ease back.
        /// </summary>
        public void viewTargetMovementEnd()
        {
            if (_onTargetMode)
            {
                _onTargetMode = false;

                _sight.gameObject.SetActive(false);
                StopCoroutine("targetViewMovement");
                _cameraViewPivot.localRotation = _viewPivotInitialRotation;
                _cameraViewTarget.localRotation = _viewTargetInitialRotation;
                _playerAnimations.transform.forward = Vector3.forward;
            }
        }

        public bool onTargetMode
        {
            get { return _onTargetMode; }
        }

        /// <summary>
        /// Once per frame, at end of frame, it pulls the camera toward the rig's seat, turns it
        /// toward the look-at point, then reads aim input and rotates the rig within limits: pitch
        /// on the target child, yaw on the pivot. Limits are rebuilt each loop from the fields.
        /// Euler angles wrap to 0–360, so each check accepts either the in-range side or the
        /// wrapped side beyond 270 or below 90.
        /// </summary>
        IEnumerator targetViewMovement()
        {
            var waitForEndOfFrame = new WaitForEndOfFrame();
            var playerDirection = _player != null ? _player.getFlip() : 1;
            var approximationSpeed = 15f;
            var horizontalRotation = new Vector3(0f, _fpsHorizontalSpeed, 0f);
            var verticalRotation = new Vector3(_fpsVerticalSpeed, 0f, 0f);
            var upVerticalAngle = 360f - _upVerticalAngle;
            var nearHorizontalAngle = 360f - _nearHorizontalAngle;

            // Starts from a fixed level pose at paragraph depth before easing toward the seat.
            transform.eulerAngles = Vector3.zero;
            transform.position = new Vector3(0f, 426f, PARAGRAPH_LEVEL_Z);

            while (_onTargetMode)
            {
                playerDirection = _player != null ? _player.getFlip() : 1;
                upVerticalAngle = 360f - _upVerticalAngle;
                nearHorizontalAngle = 360f - _nearHorizontalAngle;

                // approximationSpeed 15 closes 15×deltaTime of the gap per frame, for example a
                // quarter of it at 60 fps.
                if (Vector3.SqrMagnitude(_cameraViewPoint.position - transform.position) > 0.01f)
                    transform.position += (_cameraViewPoint.position - transform.position) * approximationSpeed * Time.deltaTime;


                Vector3 cameraForward = _cameraViewTarget.position - transform.position;
                if (Vector3.SqrMagnitude(cameraForward - transform.forward) > 0.1f)
                {
                    transform.forward = Vector3.Slerp(transform.forward, cameraForward, approximationSpeed * Time.deltaTime);

                    // The avatar turns along the same look vector as the camera.
                    if (_playerAnimations != null)
                    {
                        _playerAnimations.transform.forward = cameraForward;
                    }
                }

                // Aim axes take priority; movement axes are used only when both aim axes read
                // exactly zero. All are negated, and the vertical reads honour the game's
                // inverted-axis setting.
                _inputHorizontal = -_control.detectAxisRaw(RewiredActions.AimH);
                _inputVertical = -_control.detectAxisRaw(RewiredActions.AimV, GameController.instance.axisInverted);
                if (_inputHorizontal == 0f && _inputVertical == 0f)
                {
                    _inputHorizontal = -_control.detectAxisRaw(RewiredActions.Horizontal);
                    _inputVertical = -_control.detectAxisRaw(RewiredActions.Vertical, GameController.instance.axisInverted);
                }

                if (_inputVertical > 0.5f)
                {
                    // Pitch down (positive x) is allowed while the next step stays below
                    // _downVerticalAngle, or while the angle is still in the wrapped range above
                    // 270.
                    if (_cameraViewTarget.localRotation.eulerAngles.x + verticalRotation.x * Time.deltaTime < _downVerticalAngle ||
                        _cameraViewTarget.localRotation.eulerAngles.x > 270f)
                    {
                        _cameraViewTarget.Rotate(verticalRotation * Time.deltaTime, Space.Self);
                    }
                }
                else if (_inputVertical < -0.5f)
                {
                    // Pitch up is checked against 360 minus _upVerticalAngle. With the default 20
                    // the bound is 340: a 3° step from 345 to 342 passes, but one from 341 to 338
                    // does not.
                    if (_cameraViewTarget.localRotation.eulerAngles.x - verticalRotation.x * Time.deltaTime > upVerticalAngle ||
                        _cameraViewTarget.localRotation.eulerAngles.x < 90f)
                    {
                        _cameraViewTarget.Rotate(-verticalRotation * Time.deltaTime, Space.Self);
                    }
                }

                // Yaw direction and bounds depend on facing. At +1 this input turns the pivot
                // negatively down to 360 minus the near angle; at -1 it turns positively up to the
                // far angle. Example with defaults at +1: the bound is 350, so yaw can go from 0
                // (under 90, wrapped side) down to 350.
                if (_inputHorizontal > 0.5f)
                {
                    float horizontalAngle = playerDirection > 0f ? nearHorizontalAngle : _farHorizontalAngle;
                    if ((playerDirection > 0f && (
                        _cameraViewPivot.localRotation.eulerAngles.y - playerDirection * horizontalRotation.y * Time.deltaTime > horizontalAngle ||
                        _cameraViewPivot.localRotation.eulerAngles.y < 90f)) ||
                        (playerDirection < 0f && (
                        _cameraViewPivot.localRotation.eulerAngles.y - playerDirection * horizontalRotation.y * Time.deltaTime < horizontalAngle ||
                        _cameraViewPivot.localRotation.eulerAngles.y > 270f)))
                    {
                        _cameraViewPivot.Rotate(horizontalRotation * -playerDirection * Time.deltaTime);
                    }
                }
                else if (_inputHorizontal < -0.5f)
                {
                    // The opposite input swaps roles: facing +1 turns positively up to the far
                    // angle, and facing -1 turns negatively down to 360 minus the near angle.
                    float horizontalAngle = playerDirection > 0f ? _farHorizontalAngle : nearHorizontalAngle;
                    if ((playerDirection > 0f && (
                        _cameraViewPivot.localRotation.eulerAngles.y + playerDirection * horizontalRotation.y * Time.deltaTime < horizontalAngle ||
                        _cameraViewPivot.localRotation.eulerAngles.y > 270f)) || 
                        (playerDirection < 0f && (
                        _cameraViewPivot.localRotation.eulerAngles.y + playerDirection * horizontalRotation.y * Time.deltaTime > horizontalAngle ||
                        _cameraViewPivot.localRotation.eulerAngles.y < 90f)))
                    {
                        _cameraViewPivot.Rotate(playerDirection * horizontalRotation * Time.deltaTime);
                    }
                }


                yield return waitForEndOfFrame;
            }
        }

        private void pausarJuego()
        {
            // Debug.Break pauses play mode in the editor only.
            Debug.Break();
        }

        /// <summary>
        /// Chases the player's x at five times the gap per second, scaled by Time.smoothDeltaTime,
        /// but only while the camera is inside the limit on the side it is heading toward. Example:
        /// a gap of 10 gives 50 units/s, about 0.83 per frame at 60 fps. Past _rightLimit it can
        /// still move left.
        /// </summary>
        private void horizontalMovement()
        {
            _targetPosition = transform.position;
            _targetPosition.x = _player.transform.position.x;
            if (displacementSignX() > 0f && transform.position.x < _rightLimit ||
                displacementSignX() < 0f && transform.position.x > _leftLimit)
            {
                _cameraSpeedSmooth = _targetPosition.x - transform.position.x;
                _cameraSpeedSmooth = _cameraSpeedSmooth * CAMERA_SPEED;
                transform.position += new Vector3(_cameraSpeedSmooth * Time.smoothDeltaTime, 0f, 0f);
            }
        }

        /// <summary>
        /// Same easing and rotation reset as verticalMovement, aimed at _staticPosition, and also
        /// paused while cameraDisplacement glides the camera.
        /// </summary>
        private void staticMovement()
        {
            // disable view mode
            if (_onViewMode)
                return;

            // disable view and target mode
            if (_onTargetMode)
                return;

            // disable static mode
            if (_movingStaticCamera)
                return;

            _targetPosition = _staticPosition;
            if (Vector3.SqrMagnitude(_targetPosition - transform.position) > 2f)
            {
                transform.position += (_targetPosition - transform.position) * 2f * Time.deltaTime;
                if (Vector3.SqrMagnitude(_targetPosition - transform.position) <= 2f)
                {
                    transform.position = _targetPosition;
                }
            }

            if (Vector3.Distance(_initialRotation.eulerAngles, transform.rotation.eulerAngles) > 0.1f)
            {
                transform.rotation = Quaternion.Lerp(transform.rotation, _initialRotation, 2f * Time.deltaTime);
                if (Vector3.Distance(_initialRotation.eulerAngles, transform.rotation.eulerAngles) <= 0.1f)
                {
                    transform.rotation = _initialRotation;
                }
            }

            if (Vector3.Distance(_cameraInitialRotation.eulerAngles, transform.rotation.eulerAngles) > 0.1f)
            {
                transform.localRotation = Quaternion.Lerp(transform.localRotation, _cameraInitialRotation, 2f * Time.deltaTime);
                if (Vector3.Distance(_cameraInitialRotation.eulerAngles, transform.localRotation.eulerAngles) <= 0.1f)
                {
                    transform.localRotation = _cameraInitialRotation;
                }
            }
        }

        /// <summary>
        /// Freezes Update and, unless the player is dying or dead, cancels the dash and blocks
        /// movement and damage. It then cancels any shake and every coroutine, levels the camera,
        /// and runs zoomMovement. The middle callback fires as the camera starts back, the
        /// completed one once it has returned.
        /// </summary>
        public void zoomToPointEffect(Vector3 targetPosition, float speedIn, float timeInZoom, float speedOut, Action onCompletedHandler = null, Action onMiddleHandler = null)
        {
            _movementEnabled = false;

            if (!_player.isDying && !_player.isDead)
            {
                _player.cancelDash();
                _player.setCanMove(false);
                _player.canDamage = false;
                _player.showIdle();
            }
            _zoomToPointCompletedHandler = onCompletedHandler;
            _zoomToPointMiddledHandler = onMiddleHandler;

            // stop shake effect
            if (_playingEarthquateEffect)
            {
                _control.stopVibration();
            }
            _playingEarthquateEffect = false;

            // stop current coroutine
            StopAllCoroutines();

            transform.eulerAngles = Vector3.zero;

            StartCoroutine(zoomMovement(targetPosition, speedIn, timeInZoom, speedOut));
        }

        /// <summary>
        /// Runs in three phases. It eases in by speedIn×deltaTime of the gap each fixed step until
        /// the squared distance is 0.1 or less, holds for timeInZoom seconds, then eases out by
        /// speedOut. Example: speedIn 5 at 0.02 covers 10% of the gap per step. The return target
        /// is read after the hold, so a line change meanwhile is followed.
        /// </summary>
        private IEnumerator zoomMovement(Vector3 targetPosition, float speedIn, float timeInZoom, float speedOut)
        {
            var waitFixedUpdate = new WaitForFixedUpdate();
            var startPosition = transform.position;

            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPosition, speedIn * Time.deltaTime);
                yield return waitFixedUpdate;
            }

            yield return new WaitForSeconds(timeInZoom);

            startPosition = transform.position;

            if (_movementType == MovementType.STATIC)
            {
                targetPosition = _staticPosition;
            }
            else
            {
                targetPosition = _wordlinesTargets[_player.currentLine];
            }

            // Player movement and damage come back here, before the return leg starts.
            _player.setCanMove(true);
            _player.canDamage = true;

            if (_zoomToPointMiddledHandler != null)
            {
                _zoomToPointMiddledHandler();
            }

            while (Vector3.SqrMagnitude(targetPosition - transform.position) > 0.1f)
            {
                transform.position = Vector3.Lerp(transform.position, targetPosition, speedOut * Time.deltaTime);
                yield return waitFixedUpdate;
            }

            _movementEnabled = true;

            if (_zoomToPointCompletedHandler != null)
            {
                _zoomToPointCompletedHandler();
            }
        }

        /// <summary>
        /// Replaces any shake in progress, reuses one EarthquakeInfo, starts rumble at full
        /// strength, and starts the coroutine by name so stopEarthquakeEffect can cancel it. The
        /// coroutine sets the playing flag and disables Update before its first wait, so both
        /// already hold when this returns.
        /// </summary>
        public void startEartquakeEffect(float horizontalMagnitude, float verticalMagnitude, float duration, float shakePeriod)
        {
            if (_playingEarthquateEffect)
            {
                stopEarthquakeEffect();
            }

            if (_earquakeInfo == null)
            {
                _earquakeInfo = new EarthquakeInfo();
            }

            _control.setVibration(1f);

            _earquakeInfo.horizontalMagnitude = horizontalMagnitude;
            _earquakeInfo.verticalMagnitude = verticalMagnitude;
            _earquakeInfo.duration = duration;
            _earquakeInfo.shakePeriod = shakePeriod;

            StartCoroutine("earthquakeMovement");
        }

        /// <summary>
        /// Shakes the camera around its starting position. The y offset flips sign every half
        /// period; x flips at most once per full period, first on the opening step because the next
        /// time starts at 0. Example: shakePeriod 0.2 flips y every 0.1 s and x about every 0.2 s.
        /// When time runs out or the flag clears, it restores the position, re-enables Update only
        /// if _changePos, and stops rumble.
        /// </summary>
        private IEnumerator earthquakeMovement()
        {
            float horizontalMagnitude = _earquakeInfo.horizontalMagnitude;
            float verticalMagnitude = _earquakeInfo.verticalMagnitude;
            float duration = _earquakeInfo.duration;
            float shakePeriod = _earquakeInfo.shakePeriod;
            
            Debug.Log("<color=blue>Entro a llamar el temblor </color>" + duration);
            WaitForSeconds waitForSeconds = new WaitForSeconds(shakePeriod / 2f);
            Vector3 initialPosition = transform.position;
            // Stored so stopEarthquakeEffect restores the same point.
            _earquakeInfo.initialPosition = initialPosition;

            float endTime = Time.time + duration;
            int directionX = 1;
            int directionY = 1;
            Vector3 translation = Vector3.zero;
            // z stays at the starting depth; x and y are set on the first step.
            translation.z = initialPosition.z;
            float nextHorizontalShakeTime = 0f;
            _playingEarthquateEffect = true;
            _movementEnabled = false;
            while (Time.time < endTime)
            {
                if (!_playingEarthquateEffect)
                {
                    break;
                }

                translation.y = initialPosition.y + verticalMagnitude * directionY;
                directionY *= -1;

                if(Time.time > nextHorizontalShakeTime)
                {
                    nextHorizontalShakeTime = Time.time + shakePeriod;
                    translation.x = initialPosition.x + horizontalMagnitude * directionX;
                    directionX *= -1;
                }

                transform.position = translation;

                yield return waitForSeconds;
            }

            transform.position = initialPosition;
            _playingEarthquateEffect = false;
            if (_changePos)
            {
                _movementEnabled = true;
            }
            _control.stopVibration();
            Debug.Log("<color=blue>Entro a llamar el final temblor</color>");
        }

        /// <summary>
        /// Stopping by name skips the end of earthquakeMovement, so the restore and rumble stop are
        /// done here.
        /// </summary>
        public void stopEarthquakeEffect()
        {
            if (_playingEarthquateEffect)
            {
                transform.position = _earquakeInfo.initialPosition;
                if (_changePos)
                {
                    _movementEnabled = true;
                }
                _control.stopVibration();
            }
            _playingEarthquateEffect = false;
            StopCoroutine("earthquakeMovement");
        }

        /// <summary>
        /// Locks the player (zoom hook, dash cancelled, no movement, no forced dash), freezes
        /// Update, and runs gotoAndAimMovement by name with its arguments packed in
        /// _gotoAndAimInfo. Unlike zoom, it leaves other coroutines running.
        /// </summary>
        public void gotoAndAim(Transform cameraPosition, Transform cameraTarget, float zoomDuration)
        {
            _player.initZoomCameraEffect();
            _player.cancelDash();
            _player.setCanMove(false);
            _player.GetComponent<DashMove>().canForceDash = false;
            _movementEnabled = false;
            _gotoAndAimInfo = new GotoAndAimInfo(cameraPosition, cameraTarget, zoomDuration);

            StartCoroutine("gotoAndAimMovement");
        }


        /// <summary>
        /// Moves the camera toward cameraPosition while turning to cameraTarget, at 3×deltaTime of
        /// the remaining gap per frame. It then waits zoomDuration and returns to the starting
        /// position and direction. The avatar follows the look vector with x mirrored by the
        /// player's facing. At the end, camera and avatar are set to the starting forward and the
        /// player gets control back.
        /// </summary>
        IEnumerator gotoAndAimMovement()
        {
            Transform cameraPosition = _gotoAndAimInfo.cameraPosition;
            Transform cameraTarget = _gotoAndAimInfo.cameraTarget;
            float zoomDuration = _gotoAndAimInfo.zoomDuration;

            var waitForEndOfFrame = new WaitForEndOfFrame();
            var initialPosition = transform.position;
            var initialForward = transform.forward;
            var playerDirection = _player.getFlip();
            var approximationSpeed = 3f;

            bool displacementOk = false;
            bool angleOk = false;
            Vector3 playerForward;

            while (displacementOk == false && angleOk == false)
            {
                if (Vector3.SqrMagnitude(cameraPosition.position - transform.position) > 0.0001f)
                {
                    transform.position += (cameraPosition.position - transform.position) * approximationSpeed * Time.deltaTime;
                } else
                {
                    displacementOk = true;
                }

                Vector3 cameraForward = cameraTarget.position - transform.position;

                playerForward = cameraForward;
                playerForward.x *= playerDirection;

                if (Vector3.SqrMagnitude(cameraForward - transform.forward) > 0.0001f)
                {
                    transform.forward = Vector3.Slerp(transform.forward, cameraForward, approximationSpeed * Time.deltaTime);

                    // set player rotation
                    playerForward = cameraForward;
                    playerForward.x *= playerDirection;
                    _playerAnimations.transform.forward = playerForward;
                }
                else
                {
                    angleOk = true;
                }


                yield return waitForEndOfFrame;
            }

            yield return new WaitForSeconds(zoomDuration);

            angleOk = displacementOk = false;

            while (displacementOk == false && angleOk == false)
            {
                if (Vector3.SqrMagnitude(initialPosition - transform.position) > 0.001f)
                {
                    transform.position += (initialPosition - transform.position) * approximationSpeed * Time.deltaTime;
                }
                else
                {
                    displacementOk = true;
                }

                if (Vector3.SqrMagnitude(initialForward - transform.forward) > 0.0001f)
                {
                    transform.forward = Vector3.Slerp(transform.forward, initialForward, approximationSpeed * Time.deltaTime);

                    // set player rotation
                    playerForward = transform.forward;
                    playerForward.x *= playerDirection;
                    _playerAnimations.transform.forward = playerForward;
                }
                else
                {
                    angleOk = true;
                }

                yield return waitForEndOfFrame;
            }

            {
                // Both end on the camera's starting forward; here the avatar's direction is not
                // mirrored.
                Vector3 v = transform.forward = initialForward;
                _playerAnimations.transform.forward = v;
            }

            _movementEnabled = true;
            _player.setCanMove(true);
            _player.GetComponent<DashMove>().canForceDash = true;
            _player.finishedZoomCameraEffect();
        }

        /// <summary>
        /// Glides the camera to a new static position. The callback shares the zoom's completed
        /// slot and is cleared after use; other coroutines keep running.
        /// </summary>
        public void moveStaticCameraToPosition(Vector3 cameraPosition, float approximationSpeed, Action completeHandler = null)
        {
            _zoomToPointCompletedHandler = completeHandler;
            StartCoroutine(cameraDisplacement(cameraPosition, approximationSpeed));
        }

        /// <summary>
        /// Aims 10% past the destination, so the camera reaches it at speed instead of creeping up
        /// on it. It stops once the distance to the real destination stops shrinking or hits 0,
        /// then snaps. Example: going from x 0 to 100 it heads for 110 and stops on the first frame
        /// that lands past 100. The callback runs before the snap.
        /// </summary>
        IEnumerator cameraDisplacement(Vector3 cameraPosition, float approximationSpeed)
        {
            _movingStaticCamera = true;
            _staticPosition = cameraPosition;
            Vector3 targetPosition = cameraPosition + (cameraPosition - transform.position) * 0.1f;
            float magnitud = Vector3.SqrMagnitude(cameraPosition - transform.position);
            float beforeMagnitud = magnitud;

            while (magnitud > 0f && beforeMagnitud >= magnitud)
            {
                beforeMagnitud = magnitud;
                transform.position += (targetPosition - transform.position) * approximationSpeed * Time.deltaTime;
                magnitud = Vector3.SqrMagnitude(cameraPosition - transform.position);
                yield return new WaitForEndOfFrame();
            }

            if (_zoomToPointCompletedHandler != null)
            {
                _zoomToPointCompletedHandler();
                _zoomToPointCompletedHandler = null;
            }

            transform.position = cameraPosition;
            _movingStaticCamera = false;
        }

        /// <summary>
        /// Moves by the full y gap per second along the camera's own y (Translate uses local
        /// space), and snaps to the target's world y within 2 units.
        /// </summary>
        private void followPlayerVertically()
        {
            if (_verticalMovementTarget == null)
            {
                Debug.LogError("Error en CameraWordsLevel: primero se debe asignar un target transform mediante la funcion followPlayerVertically()");
                return;
            }

            _targetPosition = _verticalMovementTarget.position;
            if (Mathf.Abs(_targetPosition.y - transform.position.y) > 2f)
            {
                transform.Translate(0f, (_targetPosition.y - transform.position.y) * Time.deltaTime, 0f);
                if (Mathf.Abs(_targetPosition.y - transform.position.y) <= 2f)
                {
                    transform.position = new Vector3(transform.position.x, _targetPosition.y, transform.position.z);
                }
            }
        }

        private void setPlayerAnimationsRect()
        {
            _playerAnimations.transform.forward = Vector3.forward;
        }

        private float displacementSignX()
        {
            // Mathf.Sign returns 1 for 0, so a zero gap counts as heading right.
            return Mathf.Sign(_targetPosition.x - transform.position.x);
        }

        private float displacementSignY()
        {
            return Mathf.Sign(_targetPosition.y - transform.position.y);
        }

        /// <summary>
        /// Handlers for the player's rebirth and death events, subscribed in initialize(Player).
        /// </summary>
        private void enableCameraMovements()
        {
            _viewModeEnabled = true;
        }

        private void disableCameraMovements()
        {
            _viewModeEnabled = false;
        }

        /// <summary>
        /// Switches mode without setup: VERTICAL needs stops that setupCamera has already built,
        /// and FOLLOW_PLAYER_VERTICALLY needs a target set first.
        /// </summary>
        public void changeMovementType(MovementType movType)
        {
            _movementType = movType;
        }

        public void followPlayerVertically(Transform target)
        {
            // The target is set before the mode, so Update never sees this mode without it.
            _verticalMovementTarget = target;
            _movementType = MovementType.FOLLOW_PLAYER_VERTICALLY;
        }

        /// <summary>
        /// Returns the live list, so changes made by callers alter the stops the camera uses.
        /// </summary>
        public List<Vector3> wordlinesTargets
        {
            get { return _wordlinesTargets; }
        }

        public bool movementEnabled
        {
            // Setting false halts Update's routines; zoom, shake and go-and-aim set it true when
            // they finish.
            get { return _movementEnabled; }
            set { _movementEnabled = value; }
        }

        public bool changePos
        {
            get { return _changePos; }
            set { _changePos = value; }
        }

        public MovementType movementType
        {
            get { return _movementType; }
            set { _movementType = value; }
        }

        public float rightLimit
        {
            get { return _rightLimit; }
            set { _rightLimit = value; }
        }

        public float leftLimit
        {
            get { return _leftLimit; }
            set { _leftLimit = value; }
        }
    }
}
