/*
 * Runs the floor-collapse phase change of the Witter boss fight. changePhase, the word callback,
 * stops the Grypholw attacking, starts the zoom and cover, drops both wordlines' words, destroys
 * autonomous entities, swaps in falling platforms and starts their fall, while Update slides the
 * floor. After timeMoveCamera seconds, continueChangePhase raises the clouds, advances the boss
 * phase, gets the player up and moves the camera, unless the player is dying or dead. reset
 * restores platforms, floor positions, colliders and camera height saved in Start.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ChangePhaseWitter : MonoBehaviour
    {
        public GameObject platformWitter;
        public GameObject platformWitterFall;
        public GameObject platformPlayer;
        public GameObject platformPlayerFall;
        /// <summary>
        /// reset branches on floor.Length being 3, while Update and changePhase branch on the boss
        /// phase, so phase 0 expects a three-piece floor and later phases use floor[0] alone.
        /// </summary>
        public Transform[] floor;
        /// <summary>
        /// Slides with the floor: left together with floor[2] in phase 0, right together with
        /// floor[0] otherwise; its first child holds the sound started when the single floor first
        /// moves.
        /// </summary>
        public DetectWitterFall detectWitterFall;
        /// <summary>
        /// World Y that the camera moves to, over 1 second, after the fall.
        /// </summary>
        public float cameraPosY;
        /// <summary>
        /// Seconds between changePhase and continueChangePhase.
        /// </summary>
        public float timeMoveCamera;
        /// <summary>
        /// Seconds between successive platform fall animations; customFallPlatform waits one second
        /// less before its second step.
        /// </summary>
        private const float TIME_FALL = 3f;
        /// <summary>
        /// Floor slide speed in units per second; at 60 frames per second a piece moves about 9.7
        /// units a frame.
        /// </summary>
        private const float SPEED_HOLE = 580f;
        private CameraWordsLevel _camera;
        /// <summary>
        /// Camera height at Start, which reset restores.
        /// </summary>
        private float _initCameraPosY;
        private WordsLevel _level;
        private Player _player;
        private LevelWitterBoss _levelWitter;
        private Witter _witter;
        public GameObject cloudLevel;
        /// <summary>
        /// True from changePhase until continueChangePhase or reset; while it is set, Update moves
        /// the floor.
        /// </summary>
        private bool _moveHole = false;
        /// <summary>
        /// Start positions of the floor pieces, indexed like floor.
        /// </summary>
        private List<Vector3> _initPosHole = new List<Vector3>();

        void Start()
        {
            _level = GetComponentInParent<WordsLevel>();
            _levelWitter = _level.GetComponent<LevelWitterBoss>();
            _camera = Camera.main.GetComponent<CameraWordsLevel>();
            _witter = _levelWitter.witter;
            // Start must run before reset or changePhase, because _level, _levelWitter,
            // _initCameraPosY and _initPosHole are only set here.
            _initCameraPosY = _camera.transform.position.y;
            foreach (Transform t in floor)
            {
                _initPosHole.Add(t.position);
            }
        }

        public void reset()
        {
            // Stops pending fall and camera coroutines, so a reset during the fall doesn't resume
            // the phase change later.
            StopAllCoroutines();
            platformWitter.SetActive(true);
            platformPlayer.SetActive(true);
            platformWitterFall.SetActive(false);
            platformPlayerFall.SetActive(false);
            _moveHole = false;
            if (_camera == null)
                _camera = Camera.main.GetComponent<CameraWordsLevel>();
            _camera.transform.position = new Vector3(_camera.transform.position.x, _initCameraPosY, _camera.transform.position.z);
            for (int i = 0; i < floor.Length; i++)
            {
                floor[i].position = _initPosHole[i];
            }
            // floor[0] is re-enabled every time; with three pieces, pieces 1 and 2 go back to
            // disabled until changePhase enables them in phase 0.
            floor[0].GetComponent<BoxCollider2D>().enabled = true;
            if (_player == null)
                _player = _level.levelsManager.player;
            _player.GetComponent<Rigidbody2D>().isKinematic = false;
            if (floor.Length == 3)
            {
                floor[1].GetComponent<BoxCollider2D>().enabled = false;
                floor[2].GetComponent<BoxCollider2D>().enabled = false;
            }
            else
            {
                // With a single floor piece, its first child and the detector's first child are
                // hidden again; Update shows them while the floor slides.
                floor[0].GetChild(0).gameObject.SetActive(false);
                detectWitterFall.transform.GetChild(0).gameObject.SetActive(false);
            }
        }

        public void changePhase()//funcion del evento en la palabar
        {
            if (_player == null)
                _player = _level.levelsManager.player;
            
            // Keeps the Grypholw from hitting the player during the transition.
            _levelWitter.grypholw.enableAttackCollider(false);
            _levelWitter.grypholw.canAttackPlayer = false;
            _player.initZoomCameraEffect();
            _player.showCover();//cover acting stage
            _levelWitter.startChangePhase();

            // Words on the wordlines holding both standing platforms are dropped before those
            // platforms are hidden.
            _levelWitter.startWordsFalling(platformPlayer.GetComponentInParent<Wordline>().words);
            _levelWitter.startWordsFalling(platformWitter.GetComponentInParent<Wordline>().words);
            _moveHole = true;

            // Autonomous entities never initialized but tied to a word are first initialized at
            // that word's appear position; then every autonomous entity is destroyed.
            for (int i = 0; i < _level.entities.Count; i++)
            {
                if (_level.entities[i].isAutonomousEntity())
                {
                    AutonomousEntity tempEnt = _level.entities[i].ToAutonomousEntity();
                    if (!tempEnt.initialized && tempEnt.word != null)
                    {
                        Vector2 appear = (Vector2)tempEnt.word.getAppearPositionFromEntity(tempEnt);
                        tempEnt.initialize(appear); 
                    }
                    tempEnt.destroyWithUsing(null);
                }
            }
            platformWitter.SetActive(false);
            platformPlayer.SetActive(false);
            platformWitterFall.SetActive(true);
            platformPlayerFall.SetActive(true);
            // Returning the falling platforms to Idle lets their fall animation replay from the
            // start on each phase change.
            foreach (Animator a in platformWitterFall.GetComponentsInChildren<Animator>())//Reset Platforms
            {
                a.Play("Idle");
            }
            foreach (Animator a in platformPlayerFall.GetComponentsInChildren<Animator>())
            {
                a.Play("Idle");
            }

            // Phase 0 uses the hand-timed fall and enables the two sliding floor pieces; later
            // phases drop each falling platform's children one after another, starting at index 0.
            if (_levelWitter.phase == 0)
            {
                StartCoroutine(customFallPlatform());
                floor[1].GetComponent<BoxCollider2D>().enabled = true;
                floor[2].GetComponent<BoxCollider2D>().enabled = true;
            }
            else
            {
                StartCoroutine(fallPlatform(platformWitterFall.transform, 0));
                StartCoroutine(fallPlatform(platformPlayerFall.transform, 0));
            }

            // The camera timer starts in every phase, independent of which fall sequence runs.
            StartCoroutine(moveCamera());
        }

        IEnumerator moveCamera()
        {
            yield return new WaitForSeconds(timeMoveCamera);
            continueChangePhase();
        }

        void continueChangePhase()
        {
            // If the player died during the fall, this returns early: clouds, boss phase and
            // camera are left unchanged, and _moveHole stays true, so the floor keeps sliding.
            if (_player.isDying || _player.playerDying.enabled || _player.isDead)
                return;

            // Clouds rise 3000 units over 2 seconds at constant speed.
            Vector3 endPos = new Vector3(cloudLevel.transform.position.x, cloudLevel.transform.position.y + 3000, cloudLevel.transform.position.z);
            Debug.Log("Entro a llamar el move de las nubes");
            iTween.MoveTo(cloudLevel, iTween.Hash("position", endPos, "time", 2f, "easetype", iTween.EaseType.linear));

            _levelWitter.changePhase();
            _player.animationManager.play("Haimrik_risingUp", getUp);
            _player.discardHandItem();
            platformWitterFall.SetActive(false);
            platformPlayerFall.SetActive(false);
            _moveHole = false;
            // With a single floor piece, the effects shown during the slide are hidden again.
            if (floor.Length == 1)
            {
                floor[0].GetChild(0).gameObject.SetActive(false);
                detectWitterFall.transform.GetChild(0).gameObject.SetActive(false);
            }
                

            // Both branches move the camera to cameraPosY over 1 second; only a parent wordline
            // with id 2 also passes afterMoveCamera as the completion callback.
            if (transform.parent.GetComponent<Wordline>().id != 2)
                _camera.moveStaticCameraToPosition(new Vector3(_camera.transform.position.x, cameraPosY, _camera.transform.position.z), 1f);
            else
                _camera.moveStaticCameraToPosition(new Vector3(_camera.transform.position.x, cameraPosY, _camera.transform.position.z), 1f, afterMoveCamera);
        }

        void afterMoveCamera()
        {
        }

        /// <summary>
        /// Completion callback of the rising-up animation: ends the zoom started in changePhase and
        /// returns the player to idle.
        /// </summary>
        void getUp(string st)
        {
            _player.finishedZoomCameraEffect();
            _player.showIdle();
        }

        /// <summary>
        /// Plays the fall of child index, waits TIME_FALL, then starts itself on the next child;
        /// with 3 children they fall at 0, 3 and 6 seconds. The final wait only delays this
        /// coroutine's end.
        /// </summary>
        IEnumerator fallPlatform(Transform platform, int index)
        {
            Debug.Log("fallPlatform");
            Animator animator = platform.GetChild(index).GetComponentInChildren<Animator>();
            animator.Play("Default Take", 0, 0);
            yield return new WaitForSeconds(TIME_FALL);
            if (platform.childCount > index + 1)
            {
                StartCoroutine(fallPlatform(platform, index + 1));
            }
            yield return new WaitForSeconds(TIME_FALL);
        }

        /// <summary>
        /// Phase-0 order by child index: player platform 0 and 1 together, witter platform 0 and 3
        /// two seconds later, then 1 and 2 three seconds after that; each platform needs those
        /// children.
        /// </summary>
        IEnumerator customFallPlatform()
        {
            Debug.Log("customFallPlatform");
            platformPlayerFall.transform.GetChild(0).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
            platformPlayerFall.transform.GetChild(1).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
            yield return new WaitForSeconds(TIME_FALL - 1f);
            platformWitterFall.transform.GetChild(0).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
            platformWitterFall.transform.GetChild(3).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
            yield return new WaitForSeconds(TIME_FALL);
            platformWitterFall.transform.GetChild(1).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
            platformWitterFall.transform.GetChild(2).GetComponentInChildren<Animator>().Play("Default Take", 0, 0);
        }

        void Update()
        {
            if (_moveHole)
            {
                // Phase 0 slides pieces 1 and 2 apart, with the detector moving left alongside
                // piece 2; any later phase slides floor[0] and the detector right together.
                if (_moveHole && _levelWitter.phase == 0)
                {
                    floor[1].Translate(Vector3.right * Time.deltaTime * SPEED_HOLE);
                    floor[2].Translate(Vector3.right * Time.deltaTime * -SPEED_HOLE);
                    detectWitterFall.transform.Translate(Vector3.right * Time.deltaTime * -SPEED_HOLE);
                }
                else
                {
                    floor[0].Translate(Vector3.right * Time.deltaTime * SPEED_HOLE);
                    detectWitterFall.transform.Translate(Vector3.right * Time.deltaTime * SPEED_HOLE);
                    // The effect children are switched on and the sound started once, on the first
                    // frame of the slide.
                    if (!floor[0].GetChild(0).gameObject.activeSelf)
                    {
                        floor[0].GetChild(0).gameObject.SetActive(true);
                        detectWitterFall.transform.GetChild(0).gameObject.SetActive(true);
                        detectWitterFall.transform.GetChild(0).GetComponent<IndependentSound>().initSound();
                    }

                }
            }
        }

        public Witter witter
        {
            get { return _witter; }
        }
    }
}
