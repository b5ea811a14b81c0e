/*
 * Drives the snake boss: after an entry slide from the left it climbs or descends toward waypoints
 * of its current floor, lunges at the runner when its attack collider touches an object tagged
 * Masamba, and plays a damage animation when an obstacle hits it. The level controller calls
 * initialize to reset state, startAppearMovement to begin, changeFloorTo and floorTranslated to
 * retarget, and finalize to stop. Update acts only while _followingPointsEnabled is set;
 * startFollowingPoints turns it on, and an attack or finalize turns it off. The target point, its
 * index and _verticalSpeed are shared between Update, the retargeting methods and the floor
 * switch.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class CooperSnakeForm : MonoBehaviour {

    [SerializeField]
    private Animator _cooper;

    [SerializeField]
    private Transform _head;

    /// <summary>
    /// -1 means no point has been chosen yet, so the first iterateToNextTargetPoint picks index 0.
    /// </summary>
    private int _currentTargetIndex = -1;

    [SerializeField]
    private ColliderEventsController _attackEffector;

    [SerializeField]
    private float _pointSpeed;

    [SerializeField]
    private Transform[] _firstFloorPoints;

    [SerializeField]
    private Transform[] _secondFloorPoints;

    [SerializeField]
    private Transform[] _thirdFloorPoints;

    [SerializeField]
    private Transform[] _parts;

    /// <summary>
    /// Values 1 to 3 select a point array in currentFloorPoints; any other value yields null.
    /// </summary>
    private int _currentFloor;

    private Transform _currentTarget;

    private bool _followingPointsEnabled;

    private LevelCooperFinalPhase _levelController;

    private float _verticalSpeed;

    private TransformBackup _backupParent;

    private TransformBackup[] _backupParts;

    private Animator _animator;

    private MasambaRunner _masambaRunner;

    /// <summary>
    /// Set while the damage animation plays so that repeated obstacle hits are ignored; cleared
    /// when that animation reports completion.
    /// </summary>
    private bool _inDamage;

    private int _movementDirection;

    private WordEntitySounds _sounds;


    void Awake() {
        _attackEffector.triggerEventHandler = attackEffectorActivated;

        // Backups are taken once, from the scene pose; initialize pastes them back onto the same
        // transforms at the start of each run.
        _backupParent = new TransformBackup(transform, false);

        _backupParts = new TransformBackup[_parts.Length];
        for (int i = 0; i < _parts.Length; i++) {
            _backupParts[i] = new TransformBackup(_parts[i], false);
        }

        _animator = GetComponentInChildren<Animator>();

        GetComponentInChildren<AnimationEventsController>().initialize(animationCompleted, animationTrigger);

        _sounds = GetComponent<WordEntitySounds>();
    }

    public void initialize(LevelCooperFinalPhase levelController) {
        _levelController = levelController;
        _currentFloor = 1;

        _currentTargetIndex = -1;
        _currentTarget = null;
        _verticalSpeed = 0;

        _followingPointsEnabled = false;

        _inDamage = false;

        _cooper.Play("Copper_idleMasamba");


        _backupParent.pasteTransformData(transform);

        for (int i = 0; i < _parts.Length; i++) {
            _backupParts[i].pasteTransformData(_parts[i]);
        }
    }


    public void startAppearMovement() {
        StartCoroutine("appearMovement");
    }

    IEnumerator appearMovement() {

        float startX = transform.localPosition.x;

        // Starts 100 units left of its placed x and slides back at 100/3 units per second, so the
        // slide takes about three seconds after a one-second wait; the last frame can overshoot
        // startX by one step.
        float spaceBack = 100;

        transform.localPosition = transform.localPosition - new Vector3(spaceBack, 0f, 0f);

        float step = spaceBack / 3;

        yield return new WaitForSeconds(1f);

        while (transform.localPosition.x < startX) {
            transform.localPosition = transform.localPosition + new Vector3(step, 0f, 0f) * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        
        _sounds.play(WordEntityState.APPEAR);

        // Point following starts only once the slide ends, so Update stays idle during the entry.
        startFollowingPoints();
    }


    public void finalize() {
        _followingPointsEnabled = false;

        CancelInvoke();

        StopAllCoroutines();
    }

    private void startFollowingPoints() {
        iterateToNextTargetPoint();

        _followingPointsEnabled = true;
    }


    void Update() {
        if (!_followingPointsEnabled) {
            return;
        }

        // Moves vertically only while the target is still above it (positive speed) or below it
        // (negative speed). Once that height is reached, or the speed is zero, it waits until the
        // target's x falls behind the snake's x before taking the next point. The snake's x is not
        // changed here.
        if ((_verticalSpeed > 0 && (_currentTarget.position.y - transform.position.y) > 0) || (_verticalSpeed < 0 && (_currentTarget.position.y - transform.position.y) < 0)) {
            transform.Translate(0f, _verticalSpeed * Time.deltaTime, 0f);
        } else {
            if (_currentTarget.position.x < transform.position.x) {
                iterateToNextTargetPoint();
            }
        }

    }

    private Transform[] currentFloorPoints {
        get {
            switch (_currentFloor) {
            case 1:
                return _firstFloorPoints;
            case 2:
                return _secondFloorPoints;
            case 3:
                return _thirdFloorPoints;
            }

            return null;
        }
    }

    private void iterateToNextTargetPoint() {
        // The next point is read before the index advances, and the index then wraps the same way.
        // Example with three points: index 2 gives point 0 and index 0; index -1 gives point 0 and
        // index 0.
        _currentTarget = getNextTargetPoint();

        if (_currentTargetIndex + 1 > currentFloorPoints.Length - 1) {
            _currentTargetIndex = 0;
        } else {
            _currentTargetIndex++;
        }

        Debug.Log("floorSpeed: " + _levelController.floorSpeed);
        // This is the slope to the target scaled by the size of the floor speed. Example:
        // floorSpeed -10 with a target 20 higher and 40 further right gives 10 * 20 / 40 = 5 units
        // per second upward.
        _verticalSpeed = Mathf.Abs(_levelController.floorSpeed) * (_currentTarget.position.y - transform.position.y) / (_currentTarget.position.x - transform.position.x);
    }


    private Transform getNextTargetPoint() {
        if (_currentTargetIndex + 1 > currentFloorPoints.Length - 1) {
            return currentFloorPoints[0];
        }

        return currentFloorPoints[_currentTargetIndex + 1];
    }


    public void floorTranslated() {
        iterateToNextTargetPoint();
    }


    public void changeFloorTo(int floorIndex) {
        if (floorIndex == _currentFloor) {
            return;
        }

        _currentFloor = floorIndex;

        // After a floor switch the stored index belongs to the old array, so the target is found
        // by position instead of by stepping the index.
        _currentTarget = getNearestTargetPoint();

        _verticalSpeed = Mathf.Abs(_levelController.floorSpeed) * (_currentTarget.position.y - transform.position.y) / (_currentTarget.position.x - transform.position.x);

        Debug.Log("<color=magenta>changeFloorTo - _currentFloor: " + _currentFloor + " - _currentTarget: " + _currentTarget + " - _verticalSpeed: " + _verticalSpeed + "</color>");
    }


    private Transform getNearestTargetPoint() {
        int nearestIndex = 0;

        float nearestDistance = Mathf.Infinity;

        float nextDistance = 0;

        bool findNext = false;

        // Only points to the right of the current target count. Among them, the point with the
        // smallest squared distance to the current target wins; squared distance gives the same
        // order as distance without a square root.
        for (int i = 0; i < currentFloorPoints.Length; i++) {

            if (_currentTarget.position.x < currentFloorPoints[i].position.x) {
                nextDistance = Vector3.SqrMagnitude(currentFloorPoints[i].position - _currentTarget.position);

                if (nextDistance < nearestDistance) {
                    nearestIndex = i;
                    nearestDistance = nextDistance;

                    findNext = true;
                }
            }
        }

        // When no point of the new floor lies ahead, the old target and index are kept.
        if (findNext) {
            _currentTargetIndex = nearestIndex;

            return currentFloorPoints[nearestIndex];
        } else {
            Debug.Log("no se encontro punto en el siguiente nivel.");
            return _currentTarget;
        }
    }


    public void hitWithObstacle() {
        Debug.Log("<color=red>CooperSnakeForm lo golpeo el obstaculo.</color>");

        // Hits during an ongoing damage animation are dropped; animationCompleted clears
        // _inDamage.
        if (_inDamage) {
            return;
        }

        _inDamage = true;

        _animator.Play("Damage", 0, 0f);


        _sounds.play(WordEntityState.HURT);
    }


    private void attackEffectorActivated(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        // Only entering contacts start an attack, and the runner is looked up from a parent of the
        // tagged collider.
        if (!onEnter) {
            return;
        }

        if (hitObject.tag == "Masamba") {
            MasambaRunner masamba = hitObject.GetComponentInParent<MasambaRunner>();

            if (masamba != null) {
                _masambaRunner = masamba;

                attackToMasamba();
            }
        }
    }

    private void attackToMasamba() {
        _animator.Play("Attack", 0, 0f);

        _sounds.play(WordEntityState.ATTACK);

        // Following stays off after an attack; only a new appear sequence re-enables it.
        _followingPointsEnabled = false;

        StartCoroutine("attackMovement");

        Debug.Log("<color=orange>attackToMasamba</color>");
    }

    private IEnumerator attackMovement() {
        // Each frame moves y by 10 * deltaTime of the remaining gap, about a sixth at 60 fps,
        // until the head is within 5 units of the runner. Then the bite lands and the snake drifts
        // with the floor speed for three seconds.
        while (Mathf.Abs(_head.position.y - _masambaRunner.transform.position.y) > 5f) {
            transform.position = new Vector3(transform.position.x, Mathf.Lerp(transform.position.y, _masambaRunner.transform.position.y, 10 * Time.deltaTime), transform.position.z);
            yield return new WaitForEndOfFrame();
        }

        _masambaRunner.killBySnakeBite();

        float entTime = Time.time + 3f;
        while (Time.time < entTime) {
            transform.Translate(_levelController.floorSpeed * Time.deltaTime, 0, 0);
            yield return new WaitForEndOfFrame();
        }
    }




    /// <summary>
    /// Names arrive here in lowercase, unlike the state names passed to Play. Both attack and
    /// damage return to Idle, and only damage also clears _inDamage.
    /// </summary>
    private void animationCompleted(string animName) {
        if (animName == "attack") {
            _animator.Play("Idle", 0, 0f);

            _sounds.play(WordEntityState.IDLE);
        } else if (animName == "damage") {
            _animator.Play("Idle", 0, 0f);

            _sounds.play(WordEntityState.IDLE);

            _inDamage = false;
        }
    }
    private void animationTrigger(string animName, int triggerID) {
        if (animName == "attack") {
        }
    }

}
