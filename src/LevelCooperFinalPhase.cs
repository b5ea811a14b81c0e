/*
 * Runs the boss-chase level. Awake wires the floor detectors and the goal collider, and initialize
 * resets the runner, boss, floors and entrance before starting the intro coroutine snakeAppear.
 * Only when the intro finishes does continueInitialize hand control to the runner and reset the
 * obstacles. Floor detector triggers tell the boss which floor to follow, and a translation of
 * floor 1 makes it pick its next point. Reaching the goal completes the level once per run.
 * finalize stops the boss, resets the wall animation, cancels pending Invokes and finalizes the
 * obstacles.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using LorriFen.Galdano;

public class LevelCooperFinalPhase : RunnerLevelController {

    [SerializeField]
    private CooperSnakeForm _boss;

    [SerializeField]
    private Transform _cameraTarget;

    [SerializeField]
    private ColliderEventsController[] _firstFloorDetectors;

    [SerializeField]
    private ColliderEventsController[] _secondFloorDetectors;

    [SerializeField]
    private ColliderEventsController[] _thirdFloorDetectors;

    [SerializeField]
    private ColliderEventsController[] _fourthFloorDetectors;

    [SerializeField]
    private RunnerLevelObstacle[] _obstacles;

    [SerializeField]
    private DisableAfterTime _startBlock;

    [SerializeField]
    private ColliderEventsController _goalCollider;

    [SerializeField]
    private GameObject _entrance;

	private CameraWordsLevel _camera;

    private bool _goalReached;

    private TransformBackup[] _floorsBackup;

    public GameObject firstClouds;

    public GameObject actualClouds;

    public Transform snakeZoomPos;

    public Animator wall;

    public GameObject smoke;

    protected new void Awake() {
		base.Awake ();

		_camera = Camera.main.GetComponent<CameraWordsLevel> ();

		_floorsBackup = new TransformBackup[_floors.Length];
		// Only the first two floor transforms are snapshotted, so _floors needs at least two
		// entries; initialize restores these two.
		_floorsBackup [0] = new TransformBackup (_floors[0], true);
		_floorsBackup [1] = new TransformBackup (_floors[1], true);


        for (int i = 0; i < _firstFloorDetectors.Length; i++) {
            _firstFloorDetectors[i].triggerEventHandler = firstFloorDetected;
        }

        for (int i = 0; i < _secondFloorDetectors.Length; i++) {
            _secondFloorDetectors[i].triggerEventHandler = secondFloorDetected;
        }

        for (int i = 0; i < _thirdFloorDetectors.Length; i++) {
            _thirdFloorDetectors[i].triggerEventHandler = thirdFloorDetected;
        }

        _masamba.enableAttack();

        _goalCollider.triggerEventHandler = goalReached;
    }

    protected override void initialize(WordsLevel level) {
        // Passes the argument. It is stored in _level afterwards.
        base.initialize(level);

        // Relies on the camera's child order; continueInitialize swaps these two cloud objects.
        firstClouds = _camera.transform.GetChild(5).gameObject;
        actualClouds = _camera.transform.GetChild(6).gameObject;

        _masamba.initialize(this, false);
        // Input stays off during the intro, and continueInitialize re-enables it.
        _masamba.enableInput(false);

        _boss.initialize(this);

        _level = level;

    		_floorsBackup [0].pasteTransformData(_floors [0]);
        _floorsBackup[1].pasteTransformData(_floors[1]);

        _startBlock.initialize();

        _entrance.gameObject.SetActive(true);



        _boss.startAppearMovement();

        smoke.SetActive(false);


        StartCoroutine(snakeAppear());
    }


    IEnumerator snakeAppear() {
        // The position is captured before zooming so the camera can return to it. The sequence
        // waits 2 + 1 + 2 = 5 seconds before it hands control back.
        Vector3 initPosCam = _camera.transform.position;
        _camera.moveStaticCameraToPosition(snakeZoomPos.position, 3f, null);

        yield return new WaitForSeconds(2f);

        smoke.SetActive(true);
        smoke.GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR);

        _camera.startEartquakeEffect(22f, 22f, 1.7f, 0.1f);
        yield return new WaitForSeconds(1f);

        wall.Play("CopperWall_appear");

        yield return new WaitForSeconds(2f);

        _camera.moveStaticCameraToPosition(initPosCam, 3f, null);

        continueInitialize();
    }

    void continueInitialize() {
        firstClouds.SetActive(false);
        actualClouds.SetActive(true);
        
        Debug.Log("<color=magenta>INITIALIZE</color>");

        _masamba.enableInput(true);
        _masamba.startRunning();

        _stopedByTutorial = false;
        _timeSpeed = 1f;


        _firstTutorialActivated = false;   
        _inDodgeTutorial = false;
        _inJumpTutorial = false;

        // These timers start when the runner starts: the entrance disappears after 5 seconds, and
        // vertical camera following begins after 2.
        Invoke("disableEntrance", 5f);

        _movementStarted = true;

        // Reset here so goalReached can call levelAchieved again in this run.
        _goalReached = false;      

        for (int i = 0; i < _obstacles.Length; i++) {
            _obstacles[i].initialize();
        }

        Invoke("startCameraFollowing", 2f);
    }

    private void disableEntrance() {
        _entrance.gameObject.SetActive(false);
    }

    private void startCameraFollowing() {
        _camera.followPlayerVertically(_cameraTarget);
    }

    protected override void finalize(WordsLevel level) {
        base.finalize(level);

        _boss.finalize();

        wall.Play("CopperWall_idle");

        // Cancels any pending disableEntrance, startCameraFollowing or restartLevel.
        CancelInvoke();

        for (int i = 0; i < _obstacles.Length; i++) {
            _obstacles[i].finalize();
        }
    }

    protected override void floorTranslated(int floorIndex) {
        // Other floor indices are ignored.
        if (floorIndex == 1) {
            _boss.floorTranslated();
        }
    }


    /// <summary>
    /// Fires on both enter and exit contacts; changeFloorTo ignores a request for the floor the
    /// boss is already on.
    /// </summary>
    private void firstFloorDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        _boss.changeFloorTo(1);
    }

    private void secondFloorDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        _boss.changeFloorTo(2);
    }

    private void thirdFloorDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        _boss.changeFloorTo(3);
    }


    private void goalReached(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        Debug.Log("GOAL REACHED");
        
        // Limits levelAchieved to one call per run, though the log above prints on every contact.
        if (!_goalReached) {
            levelAchieved();
            
            _goalReached = true;
        }
    }

    public override void restartLevelByFalling() {
        _camera.changeMovementType(CameraWordsLevel.MovementType.STATIC);

        // The camera switches to static at once, and the restart follows one second later unless
        // finalize cancels it first.
        Invoke("restartLevel", 1.0f);
    }
}
