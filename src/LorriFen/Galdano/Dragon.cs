/*
 * Runs a multi-phase dragon boss fight inside a words level, in a first-encounter variant and a
 * `secondTime` variant. `Awake` caches components, the wing emission colour and sound hooks, then
 * calls `setExternalReferences`, which hooks the level manager's restart and achieved events and
 * spawns one fire line per word line. `initialize` or `levelRestart` puts the dragon at the start
 * point and runs `appearMovement`, which ends by invoking `startBattleMode`; that method starts
 * the phase coroutine matching the `_isSecond`/`_isThird`/`_isFour` flags. Phase coroutines
 * restart themselves by name, and `showDamage` lowers life, stops the running phase and starts the
 * next one when life crosses a threshold. The shared flags `_canAttack`, `_canMove`,
 * `_isAttacking` and `_canGetHit` gate what the coroutines, `Update` and the hit handlers may do,
 * and `showDead` ends the fight and raises `deathEvent`.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Boss component. Most timing is driven by coroutines and `Invoke` calls started by name, so
    /// `StopCoroutine(string)` and `CancelInvoke` can reach them.
    /// </summary>
    public class Dragon : MonoBehaviour
    {
        public FireBallManager fireBall;
        public Flamethrow flameThrow;
        public FlameThrowParts flameThrowParts;
        public Transform appearStartPoint;
        public Transform appearEndPoint;
        public AudioSource wingsAudio;
        public DragonHeart heart;
        public GameObject wings;
        public GameObject fireLine;
        /// <summary>
        /// Life restored on every restart. The phase thresholds in `showDamage` (4 and 2 for the
        /// first variant; 7, 4 and 1 for `secondTime`) are set against this value of 9.
        /// </summary>
        public int initialLife = 9;
        /// <summary>
        /// Selects the second-encounter variant: the `...Second` phase coroutines, the shield and
        /// `alergon` sequences, the skip option and the line-following behaviour in `Update`.
        /// </summary>
        public bool secondTime = false;
        public Animator door;
        public GameObject posLines;
        public Transform exitPos;
        public DragonFar dragonFar;
        public GameObject nose;
        public Animator alergon;
        public Transform zoomPos;
        public SpriteRenderer hearthBreaked;
        public Word cannon;
        public WordEntitySounds audioSourceAlgernon;

        private SoundController _soundControllerGeneral;
        private Player _player;
        private Animator _animator;
        private List<Vector3> _posLines = new List<Vector3>();
        /// <summary>
        /// Word line the dragon last finished moving to. -1 marks that it has just reappeared, so
        /// `checkPlayer` will move it.
        /// </summary>
        private int _dragonCurrentline = 0;
        private int _currentLife;

        /// <summary>
        /// Phase flags. They are set one way in `showDamage` and cleared only by `levelRestart`
        /// while the dragon is alive.
        /// </summary>
        private bool _isSecond = false;
        private bool _isThird = false;
        private bool _isFour = false;
        private WordEntitySounds _soundEntity;
        private WordsLevel _level;
        private WordsLevelsManager _levelsManager;
        /// <summary>
        /// True while an `attackFirst` run started by `Update` is in progress, so only one runs at
        /// a time.
        /// </summary>
        private bool _attackFirstLine = false;
        /// <summary>
        /// Set by `startBattleMode`. `Update` does not start `attackFirst` before the entrance has
        /// finished.
        /// </summary>
        private bool _finishAppear = false;
        /// <summary>
        /// Read only by `movement`. While it is false, each movement step waits one extra frame,
        /// which slows the dragon but does not stop it.
        /// </summary>
        private bool _canMove = true;
        /// <summary>
        /// Damage gate. `showDamage` ignores hits while this is false, and it is re-enabled later
        /// by `changeCanGetHit` or `canGetHit`.
        /// </summary>
        private bool _canGetHit = true;
        /// <summary>
        /// Main attack gate. Phase loops wait on it. `movement` sets it true when it arrives,
        /// damage clears it, and the idle and animation callbacks restore it.
        /// </summary>
        private bool _canAttack = true;
        /// <summary>
        /// Invulnerability time in seconds after each hit, before the flag-restoring callback runs.
        /// </summary>
        private float _timeCanGetHit = 5f;
        /// <summary>
        /// Marks an attack in progress so the `secondTime` loops and `attackFirst` do not overlap.
        /// </summary>
        private bool _isAttacking = false;
        private bool _isFar = false;
        /// <summary>
        /// Set from outside through the `cameFar` property. `showAlergonDead` and `fourPhaseSecond`
        /// wait while it is true.
        /// </summary>
        private bool _cameFar = false;
        private bool _dieFar = false;
        /// <summary>
        /// While true, newly started `movement` coroutines wait before moving. It is held for 2 s
        /// by `endSniperForTuto`.
        /// </summary>
        private bool _beginTuto = false;
        /// <summary>
        /// Records that `fourPhaseSecond` began while `_cameFar` was set, so the exit-and-hide part
        /// is skipped once.
        /// </summary>
        private bool _farFourPhase = false;
        private SkinnedMeshRenderer[] _wingsRender;
        private Color _initColorWings;
        private Color _currentColorWings;
        /// <summary>
        /// Colour the wing emission fades from in `colorNormalWings`, producing a red flash on each
        /// hit.
        /// </summary>
        private Color _redWings = new Color(1f, 0.4980392f, 0.4980392f);
        private SpriteRenderer[] _spritesDragon;
        private BoxCollider _boxCollier;
        private List<GameObject> _fireLines = new List<GameObject>();
        /// <summary>
        /// Handle to the running `appearMovement`, so `showSkip` can stop it.
        /// </summary>
        private Coroutine _appearMove;
        /// <summary>
        /// Static, so it persists across instances. It is set on a `secondTime` restart and enables
        /// the skip hint and the skip itself on later entrances.
        /// </summary>
        private static bool _dieOnce;
        private Control _control;
        private bool _canSkip = false;
        private bool _isSkiped = false;
        /// <summary>
        /// Fireballs shot in the current up-attack volley. It is reset to 0 when a volley starts,
        /// and `animFinishUpAttack` ends the volley at 5.
        /// </summary>
        private int _countAttackUp = 0;
        /// <summary>
        /// `Update` does nothing until `setExternalReferences` has finished.
        /// </summary>
        private bool _init = false;
        /// <summary>
        /// Keeps the body of `Awake` from running more than once.
        /// </summary>
        private bool _isAwake;

        //SOUND
        public AnimationEventsController wing;
        private WordEntitySounds _windEntitySound;

        //Event dragon call Manager when it dies
        public event dragonboss deathEvent;

        //PERMANENT EFFECTS
        private AnimationEventsController _dragonEventSound; //AnimationEventsController
        /// <summary>
        /// While true, `Update` freezes the player every frame. It is cleared by `resetPlayerTuto`
        /// when the zoom or tutorial ends.
        /// </summary>
        private bool _inZoomEfect = false;

        //* PUBLIC METHODS ---------------------------------------------------------------------------- //
        void Awake()
        {
            Debug.Log("Awake????????");
            // A second call returns here, so components are not looked up again.
            if (_isAwake)
            {
                return;
            }
            Debug.Log("<color=magenta>DRAGON AWAKE</color>");
            _isAwake = true;

            _control = new Control();

            _animator = GetComponent<Animator>();
            _boxCollier = GetComponent<BoxCollider>();
            _soundEntity = GetComponent<WordEntitySounds>();
            // Routes the wing animation's sound events to `soundflying`.
            wing.initializeSoundEvents(soundflying);
            
            _currentLife = initialLife;

            _soundControllerGeneral = SoundController.Instance;

            _wingsRender = wings.GetComponentsInChildren<SkinnedMeshRenderer>();
            _spritesDragon = GetComponentsInChildren<SpriteRenderer>();
            // Takes the first wing renderer's emission colour as the baseline used for restores
            // and fades. This needs at least one `SkinnedMeshRenderer` under `wings`.
            _initColorWings = _wingsRender[0].material.GetColor("_EmissionColor");
            _currentColorWings = _initColorWings;

            _dragonEventSound = GetComponent<AnimationEventsController>();
            _dragonEventSound.initializeSoundEvents(_soundEntity.playSoundByEvent);

            _level = GetComponentInParent<WordsLevel>();
            // Must be found before `setExternalReferences`, which subscribes to this manager's
            // events.
            _levelsManager = FindObjectOfType(typeof(WordsLevelsManager)) as WordsLevelsManager;

            _windEntitySound = wingsAudio.GetComponent<WordEntitySounds>();

            GetComponentInChildren<FlameThrowParts>().init();

            // Wires level references immediately, using the `WordsLevel` found in the parents.
            setExternalReferences(_level);
        }

        /// <summary>
        /// Hooks the dragon into the level manager and builds its fire lines. Its signature also
        /// lets it serve as an `entitiesCreatedEvent` handler.
        /// </summary>
        public void setExternalReferences(WordsLevel level)
        {
            _level = level;

            _levelsManager.levelRestartEvent += levelRestart;
            _levelsManager.levelAchievedEvent += levelAchieved;

            // Player reference used for line tracking, freezing and tutorials.
            _player = _levelsManager.player;

            // Detaches itself from `entitiesCreatedEvent` so a later raise of that event does not
            // run this setup again.
            _level.entitiesCreatedEvent -= setExternalReferences;

            // Container for the spawned fire lines, parented beside the dragon.
            GameObject GOlines = new GameObject("FireLines");
            GOlines.transform.parent = transform.parent;
            if (fireLine != null)
            {
                // One fire line per word line, in the same order, so `_fireLines[i]` belongs to
                // `_level.wordlines[i]` in `fourPhaseSecond`.
                for (int i = 0; i < _level.wordlines.Count; i++)
                {
                    _fireLines.Add(Instantiate(fireLine));
                    _fireLines[i].transform.parent = GOlines.transform;
                    _fireLines[i].transform.localScale = Vector3.one;
                    _fireLines[i].transform.position = _level.wordlines[i].transform.position;
                    // The offset is added in the container's local space after the world position
                    // has been copied, so each fire sits at its word line shifted by (1020, 220,
                    // 0) locally.
                    _fireLines[i].transform.localPosition += new Vector3(1020f, 220f, 0f);
                }
            }

            _init = true;
        }

        /// <summary>
        /// Starts an encounter. It restores life, places the dragon at the start point, runs the
        /// entrance, collects line stops and opens the door.
        /// </summary>
        public void initialize()
        {
            // A dragon whose life is already 0 or below is not restarted.
            if (_currentLife <= 0)
            {
                return;
            }
            // Invulnerable during the entrance; `startBattleMode` re-enables hits.
            _canGetHit = false;
            Debug.Log("%%%% INITIALIZE &&&&&");
            gameObject.SetActive(true);
            _player = _levelsManager.player;
            _currentLife = initialLife;

            transform.position = appearStartPoint.position;

            _appearMove = StartCoroutine(appearMovement());

            if (posLines != null)
            {
                // Iterates direct children in hierarchy order, so child k becomes `_posLines[k]`,
                // the stop for line k+1.
                foreach (Transform line in posLines.transform)
                {
                    _posLines.Add(line.position);
                }
            }

            if (door != null)
            {
                door.Play("Opening");
            }
        }

        private void OnEnable()
        {
            MenuActions.PauseEvent += changeVolume;
        }

        /// <summary>
        /// Ends one up-attack animation. It shoots one fireball and replays the animation until 5
        /// have been shot. Example: `thirdPhase` sets the count to 0, the shots take it to 1…5, and
        /// at 5 the dragon returns to idle.
        /// </summary>
        private void animFinishUpAttack()
        {
            if (_currentLife <= 0)
            {
                return;
            }
            // A hit during the volley clears `_canAttack`, which aborts the volley straight to
            // idle.
            if (!_canAttack)
            {
                _isAttacking = false;
                showIdle();
                return;
            }
            fireBall.fireBallAttack(1);
            _countAttackUp++;
            if (_countAttackUp == 5)
            {
                _isAttacking = false;
                showIdle();
            }
            else
            {
                // Restarts the clip from time 0 so the next shot follows.
                _animator.Play("Dragon_upAttack", 0, 0f);
                _soundEntity.play(WordEntityState.ATTACK, 0);
            }
        }

        private void animStopFlame()
        {
            flameThrow.stopAttack(false);
        }

        /// <summary>
        /// Returns to the idle pose and releases the attack and movement gates the phase loops wait
        /// on.
        /// </summary>
        private void showIdle()
        {
            _animator.Play("Dragon_idleFront");
            _canAttack = true;
            _canMove = true;
        }

        public void soundAttackFront()
        {
            _soundEntity.play(WordEntityState.ATTACK, 0);
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= changeVolume;
        }

        /// <summary>
        /// Pause handler. `enter` true pauses the wing loop; false resumes it and reapplies the
        /// global effects volume.
        /// </summary>
        private void changeVolume(bool enter)
        {
            if (wingsAudio == null)
            {
                return;
            }
            if (enter)
            {
                wingsAudio.Pause();
            }
            else
            {
                wingsAudio.UnPause();
                wingsAudio.volume = _soundControllerGeneral.volEffect;
            }
        }

        private void stopPlayer()
        {
            _player.setCanMove(false);
        }

        /// <summary>
        /// Unhooks itself from the player's death event and reloads the current scene 2 s later.
        /// </summary>
        void resetScene()
        {
            _player.deathStartEvent -= resetScene;
            Debug.Log("---resetScene---");

            Invoke("startResetScene", 2f);
        }

        private void startResetScene()
        {
            Application.LoadLevel(Application.loadedLevelName);
        }

        //* CALLBACKS ---------------------------------------------------------------------------- //
        private void levelRestart(WordsLevel level)
        {
            if (_level != level)
            {
                return;
            }

            _player.tutorialDetector.removeTutorials();

            // Restarting the `secondTime` fight marks `_dieOnce`, so the next entrance offers the
            // skip. It also restores visibility, the far dragon, the HUD and the collider.
            if (secondTime)
            {
                _dieOnce = true;
                _canSkip = false;

                showDragon();
                dragonFar.reset();

                HUDAmmo.externalChange = false;
                HUDAmmo.setImage(null);
                HUDAmmo.setText(string.Empty);
                HUDAmmo.enabledHud(false);

                _boxCollier.enabled = true;
                _dragonCurrentline = 0;
            }

            _inZoomEfect = false;
            _finishAppear = false;
            Debug.Log("<color=red>Dragon.levelRestart</color>");
            _player.speed = 500f;
            flameThrowParts.stopFlameThrower();
            flameThrowParts.deactiveFireBalls();

            flameThrow.stopAttack(true);
            fireBall.stopFireBallAttack();
            // Cancels pending `Invoke` calls and this component's coroutines, including phases,
            // movements and invulnerability timers, before starting over.
            CancelInvoke();
            StopAllCoroutines();
            _beginTuto = false;
            // Puts out every fire line that `fourPhaseSecond` lit.
            foreach (GameObject line in _fireLines)
            {
                line.GetComponent<FireLine>().deactiveFire();
            }

            // Still alive: full reset and replay of the entrance.
            if (_currentLife > 0)
            {
                Debug.Log("<color=red>Dragon - live</color>");
                // Reads `_isThird` before it is cleared below, so the heart stays hidden when the
                // restart comes from the third phase.
                if (!secondTime && !_isThird)
                {
                    heart.showHeart();
                }

                _currentLife = initialLife;
                heart.updateHeart();
                heart.closeShield();
                transform.position = appearStartPoint.position;
                _appearMove = StartCoroutine(appearMovement());

                _canGetHit = false;
                _canAttack = true;
                _isAttacking = false;
                _attackFirstLine = false;
                _isFar = false;
                _cameFar = false;

                _isSecond = false;
                _isThird = false;
                _isFour = false;

                // Drops any leftover red tint from an interrupted `colorNormalWings`.
                foreach (SkinnedMeshRenderer par in _wingsRender)
                {
                    par.material.SetColor("_EmissionColor", _initColorWings);
                }
            }
            else
            {
                _canGetHit = false;
                if (!secondTime)
                {
                    showDead();
                }
                else
                {
                    if (door != null)
                    {
                        door.Play("Closing");
                    }
                    gameObject.SetActive(false);
                }
            }
        }

        /// <summary>
        /// After the level is achieved, stops all pending work and unsubscribes, so later restarts
        /// of this level are not handled.
        /// </summary>
        private void levelAchieved(WordsLevel level)
        {
            if (level != _level)
            {
                return;
            }

            CancelInvoke();
            StopAllCoroutines();

            _levelsManager.levelRestartEvent -= levelRestart;
            _levelsManager.levelAchievedEvent -= levelAchieved;
        }

        /// <summary>
        /// Entrance. It waits 2 s with the animator off, then flies toward a point 300 units above
        /// `appearEndPoint`, then hands off to `movement` for the descent.
        /// </summary>
        private IEnumerator appearMovement()
        {
            _animator.enabled = false;
            WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
            yield return new WaitForSeconds(2f);
            _animator.enabled = true;
            _animator.Play("Dragon_idleFront");
            _canSkip = true;
            _soundEntity.play(WordEntityState.APPEAR,0);
            // A skip hint is shown only after a `secondTime` restart has set `_dieOnce`.
            if (_dieOnce)
            {
                _player.tutorialDetector.createTutorial("Jump", " = Skip", Camera.main.transform, new Vector3(-891, -558, 1356));
            }
            if (secondTime)
            {
                heart.openShield();
            }

            // Each frame moves 1/180 of the starting offset times `deltaTime`·50. At 60 fps that
            // is about 1/216 of the offset per frame, roughly 3.6 s in total.
            int numSteps = 180;
            var deltaDistance = (appearEndPoint.position + new Vector3(0f, 300f, 0f) - transform.position) / numSteps;
            var rest = Vector3.SqrMagnitude(appearEndPoint.position + new Vector3(0f, 300f, 0f) - transform.position);
            var prevRest = rest;

            // Keeps moving while the squared distance has not grown by more than 10 since the
            // previous frame. The loop stops once the dragon passes the target and starts moving
            // away.
            while (prevRest + 10f >= rest)
            {
                prevRest = rest;
                transform.Translate(deltaDistance * Time.deltaTime * 50f);
                yield return waitEndOfFrame;
                // While paused, the distance is not recomputed, so the loop cannot see growth;
                // `deltaTime` is 0 at that time, so no movement happens either.
                if (Time.timeScale != 0f)
                {
                    rest = Vector3.SqrMagnitude(appearEndPoint.position + new Vector3(0f, 300f, 0f) - transform.position);
                }
            }
            StartCoroutine(movement(appearEndPoint.position, 0));
            // The `secondTime` intro: skip closes, the camera zooms to `zoomPos` with
            // `resetPlayerTuto` as the callback, and the `alergon` animations play.
            if (secondTime)
            {
                yield return new WaitForSeconds(1f);
                _canSkip = false;
                _player.tutorialDetector.removeTutorials();
                Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(zoomPos.position, 2f, 0f, 2f, null, resetPlayerTuto);
                _inZoomEfect = true;
                yield return new WaitForSeconds(1.5f);
                audioSourceAlgernon.play(WordEntityState.APPEAR,0);
                alergon.Play("Algernon_dragonIn");
                yield return new WaitForSeconds(1.6f);
                alergon.Play("Algernon_dragonInIdle");
                yield return new WaitForSeconds(1.5f);
            }
            else
            {
                yield return new WaitForSeconds(1.5f);
            }
            // Roar, then the fight starts 1.4 s later. `showSkip` schedules the same call.
            _animator.Play("Dragon_paneoAttack");
            _soundEntity.play(WordEntityState.APPEAR,1);
            Invoke("startBattleMode", 1.4f);
        }

        /// <summary>
        /// Moves the dragon to `endPos`, then records `line` and re-enables attacks. With
        /// `backward`, it first goes to a point 300 units above `endPos`, then chains a second leg
        /// down.
        /// </summary>
        IEnumerator movement(Vector3 endPos, int line, bool backward = false)
        {
            // Holds the start while the cannon tutorial is running.
            while (_beginTuto)
            {
                yield return new WaitForEndOfFrame();
            }
            WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
            int numSteps = 100;

            if (backward)
            {
                endPos += new Vector3(0f, 300f, 0f);
            }
            // Same step-and-overshoot scheme as `appearMovement`, with 100 steps.
            var deltaDistance = (endPos - transform.position) / numSteps;
            var rest = Vector3.SqrMagnitude(endPos - transform.position);
            var prevRest = rest;

            while (prevRest + 10f >= rest)
            {
                prevRest = rest;
                // When movement is blocked, this waits one extra frame and then still translates.
                if (!_canMove)
                {
                    yield return waitEndOfFrame;
                }
                transform.Translate(deltaDistance * Time.deltaTime * 50f);
                yield return waitEndOfFrame;
                if (Time.timeScale != 0f)
                {
                    rest = Vector3.SqrMagnitude(endPos - transform.position);
                }
            }
            if (backward)
            {
                endPos += new Vector3(0f, -300f, 0f);
                // The second leg moves straight down to the original target.
                StartCoroutine(movement(endPos, line, false));
            }
            else
            {
                // Only the final leg publishes the line and reopens attacks, so loops waiting on
                // `_canAttack` wait for the full arrival.
                _dragonCurrentline = line;
                _canAttack = true;
            }
        }

        /// <summary>
        /// Ends the entrance. It allows hits and starts the phase coroutine for the furthest phase
        /// reached. Starting by string name lets `showDamage` stop each phase with
        /// `StopCoroutine(string)`.
        /// </summary>
        void startBattleMode()
        {
            _canGetHit = true;
            _finishAppear = true;
            heart.openShield();
            if (!secondTime || !_isThird)
            {
                heart.openShield();
            }
            // In the `secondTime` variant, the furthest flag wins: four, then three, then two,
            // then one.
            if (secondTime)
            {
                if (_isFour)
                {
                    StartCoroutine("fourPhaseSecond");
                    return;
                }
                else if (_isThird)
                {
                    StartCoroutine("thirdPhaseSecond");
                    return;
                }
                else if (_isSecond)
                {
                    StartCoroutine("secondPhaseSecond");
                    return;
                }
                else
                {
                    StartCoroutine("firstPhaseSecond");
                    return;
                }
            }

            if (_isThird)
            {
                StartCoroutine("thirdPhase");
            }
            else if (_isSecond)
            {
                StartCoroutine("secondPhase");
            }
            else
            {
                StartCoroutine("firstPhase");
            }
        }

        /// <summary>
        /// Applies one point of damage every 13 s, restarting itself by name.
        /// </summary>
        private IEnumerator damageSecuence()
        {
            yield return new WaitForSeconds(13f);
            showDamage();
            StartCoroutine("damageSecuence");
        }

        /// <summary>
        /// Only colliders tagged "Projectile" and named exactly "Ball" hurt the dragon. The ball is
        /// deactivated and the collider turned off so no further hit lands during the cooldown.
        /// </summary>
        void OnTriggerEnter(Collider col)
        {
            if (col.tag == "Projectile" && col.name == "Ball")
            {
                showDamage();
                _boxCollier.enabled = false;
                col.gameObject.SetActive(false);
                // Outside the third phase, the collider comes back after 5 s. In the `secondTime`
                // third and fourth phases, the return in those coroutines turns it back on.
                if (!_isThird)
                {
                    Invoke("enableBoxCollier", 5f);
                }
            }
        }

        private void enableBoxCollier()
        {
            _boxCollier.enabled = true;
        }

        //* CONTROL VISIBILITY ---------------------------------------------------------------------------- //
        private void hideDragon()
        {
            foreach (SkinnedMeshRenderer par in _wingsRender)
            {
                par.enabled = false;
            }
            foreach (SpriteRenderer sp in _spritesDragon)
            {
                sp.enabled = false;
            }
        }

        private void showDragon()
        {
            foreach (SkinnedMeshRenderer par in _wingsRender)
            {
                par.enabled = true;
            }
            foreach (SpriteRenderer sp in _spritesDragon)
            {
                sp.enabled = true;
            }
        }
        //* CONTROL VISIBILITY ---------------------------------------------------------------------------- //

        private IEnumerator colorNormalWings()
        {
            float progress = 0;
            float increment = 1f / 35f;

            while (progress < 1f)
            {
                _currentColorWings = Color.Lerp(_redWings, _initColorWings, progress);
                foreach (SkinnedMeshRenderer par in _wingsRender)
                {
                    par.material.SetColor("_EmissionColor", _currentColorWings);
                }
                progress += increment;
                yield return new WaitForSeconds(0.02f);
            }
        }

        /// <summary>
        /// Applies one hit. It lowers life, sets the invulnerability and attack gates, then either
        /// kills the dragon, advances the phase at a threshold, or schedules the end of
        /// invulnerability. Example, first variant: hits take 9 to 4 (second phase), then to 2
        /// (third phase), then to 0 (death).
        /// </summary>
        public void showDamage()
        {
            // Hits during invulnerability or after death are ignored.
            if (_canGetHit == false || _currentLife <= 0)
            {
                return;
            }

            _canMove = false;
            _currentLife--;
            _canGetHit = false;
            // The flamethrower is left running only when, in the `secondTime` variant, the dragon
            // is mid-attack in the third phase and not yet in the fourth.
            if (!_isAttacking || !secondTime || !_isThird || _isFour)
            {
                flameThrow.stopAttack(false);
            }
            _canAttack = false;

            if (_currentLife <= 0)
            {
                showDead();
                return;
            }

            // The damage animation plays, except in the `secondTime` third phase mid-attack, where
            // the dragon keeps acting and its gates are restored immediately.
            if (!secondTime || !_isThird || !_isAttacking)
            {
                _animator.Play("Dragon_damage");
                _isAttacking = false;
            }
            else
            {
                _isAttacking = false;
                _canAttack = true;
                _canMove = true;
            }
            if (secondTime && !_isThird)
            {
                audioSourceAlgernon.play(WordEntityState.HURT, 0);
            }
            StartCoroutine(colorNormalWings());
            _soundEntity.play(WordEntityState.HURT, 0);
            flameThrowParts.stopFlameThrower();

            if (!secondTime)
            {
                // The third-phase check comes first, so one hit can never trigger both
                // transitions.
                if (_currentLife <= 2 && !_isThird)
                {
                    _isThird = true;
                    StopCoroutine("secondPhase");
                    StartCoroutine("thirdPhase");
                    Invoke("changeCanGetHit", _timeCanGetHit);
                    return;
                }
                else if (_currentLife <= 4 && !_isSecond)
                {
                    _isSecond = true;
                    StopCoroutine("firstPhase");
                    StartCoroutine("secondPhase");
                    Invoke("changeCanGetHit", _timeCanGetHit);
                    return;
                }
            }
            else
            {
                // `secondTime` thresholds: 7 starts the second phase, 4 the third and 1 the
                // fourth.
                if (_currentLife <= 1 && !_isFour)
                {
                    _isFour = true;
                    StopCoroutine("thirdPhaseSecond");
                    StartCoroutine("fourPhaseSecond");
                    // `canGetHit` does not reopen the shield, unlike `changeCanGetHit`, so the
                    // shield closed when the third phase began stays closed.
                    Invoke("canGetHit", _timeCanGetHit);
                    return;
                }
                else if (_currentLife <= 4 && !_isThird)
                {
                    _isThird = true;
                    StopCoroutine("secondPhaseSecond");
                    StartCoroutine("thirdPhaseSecond");
                    Invoke("canGetHit", _timeCanGetHit);
                    heart.closeShield();
                    hearthBreaked.enabled = true;
                    // If the cannon's first entity is inactive, this freezes the player, leaves
                    // sniper mode and starts the cannon tutorial 1.5 s later.
                    if (!cannon.entitiesData[0].entity.gameObject.activeSelf)
                    {
                        _player.setCanMove(false);
                        _player.sniperMode.endSniperMode();
                        _player.activateSniper(false);
                        _inZoomEfect = true;
                        Invoke("endSniperForTuto", 1.5f);
                    }
                    return;
                }
                else if (_currentLife <= 7 && !_isSecond)
                {
                    _isSecond = true;
                    StopCoroutine("firstPhaseSecond");
                    StartCoroutine("secondPhaseSecond");
                    Invoke("changeCanGetHit", _timeCanGetHit);
                    return;
                }
            }
            // For a hit that crosses no threshold, the shield reopens with the timer except in the
            // `secondTime` third phase.
            if (!secondTime || !_isThird)
            {
                Invoke("changeCanGetHit", _timeCanGetHit);
            }
            else
            {
                Invoke("canGetHit", _timeCanGetHit);
            }
        }

        /// <summary>
        /// Clears the post-damage lock and returns to idle.
        /// </summary>
        void animChangeCanAttack()
        {
            _canAttack = true;
            _canMove = true;
            _animator.Play("Dragon_idleFront");
        }

        /// <summary>
        /// Starts the level's cannon-ball tutorial, with `resetPlayerTuto` as its end callback. It
        /// holds the dragon's attacks and new movements for 2 s.
        /// </summary>
        private void endSniperForTuto()
        {
            _level.GetComponent<DragonBossLevelTutorial>().startCannonBallTutorial(resetPlayerTuto);
            _canAttack = false;
            _beginTuto = true;
            Invoke("resetDragonTuto", 2f);
        }

        private void resetDragonTuto()
        {
            _canAttack = true;
            _beginTuto = false;
        }

        /// <summary>
        /// Restores player control after a zoom or tutorial. Sniper mode returns only when the item
        /// in hand is the crossbow clone.
        /// </summary>
        private void resetPlayerTuto()
        {
            _inZoomEfect = false;
            if (_player.currentHandItem != null && _player.currentHandItem.name == "Crossbow(Clone)")
            {
                _player.activateSniper(true);
            }
            _player.canFlip = true;
            _player.isAppear = false;
            _player.isThrow = false;
            _player.setCanMove(true);
            _player.GetComponent<DashMove>().canForceDash = true;
            _player.canDash = true;
            _player.isAttack = _player.isAttackHand = false;
        }

        void canGetHit()
        {
            _canGetHit = true;
        }

        /// <summary>
        /// `StopAllCoroutines` ends phase loops and pending moves before the death sequence. The
        /// `secondTime` variant raises `deathEvent` right away, without waiting for its 10+ s
        /// sequence.
        /// </summary>
        private void showDead()
        {
            _animator.Play("Dragon_idleFront");
            flameThrowParts.stopFlameThrower();
            fireBall.stopFireBallAttack();
            StopAllCoroutines();
            if (secondTime)
            {
                hearthBreaked.enabled = false;
                StartCoroutine(showAlergonDead());
                launchDeathEvent();
            }
            else
            {
                heart.hideHeart();
                wingsAudio.Stop();
                _animator.Play("Dragon_dying", 0, 0f);
                _soundEntity.play(WordEntityState.DYING, 0);
                launchDeathEvent();
            }
        }

        private IEnumerator showAlergonDead()
        {
            if (_cameFar)
            {
                transform.position = appearStartPoint.position;
            }
            while (_cameFar)
            {
                yield return new WaitForEndOfFrame();
            }
            if (_dieFar)
            {
                showDragon();
                // Uses `_posLines[2]`, so at least three line stops must exist.
                StartCoroutine(movement(_posLines[2], 3, true));
                yield return new WaitForSeconds(5f);
            }

            _player.sniperMode.endSniperMode();
            _player.activateSniper(false);
            _player.setCanMove(false);
            heart.updateHeart();
            heart.openShield();
            // The zoom target is the heart pulled 800 units toward the camera on z.
            Camera.main.GetComponent<CameraWordsLevel>().zoomToPointEffect(heart.transform.position + new Vector3(0f, 0f, -800f), 2f, 0f, 2f, null, resetPlayerTuto);
            _inZoomEfect = true;
            var colorHeart = heart.transform.FindChild("DragonHeartFases").GetComponentInChildren<SpriteRenderer>().color;
            // Dims the heart phase sprite to half alpha.
            colorHeart.a = 0.5f;
            heart.transform.FindChild("DragonHeartFases").GetComponentInChildren<SpriteRenderer>().color = colorHeart;
            yield return new WaitForSeconds(1.5f);
            audioSourceAlgernon.play(WordEntityState.DYING, 0);
            alergon.Play("Algernon_drowningDying");
            yield return new WaitForSeconds(2.2f);
            alergon.Play("Algernon_dead");
            yield return new WaitForSeconds(1.5f);
            heart.closeShield();
            yield return new WaitForSeconds(1.5f);
            _animator.Play("Dragon_dying", 0, 0f);
            _soundEntity.play(WordEntityState.DYING, 0);
            if (door != null)
            {
                door.Play("Closing");
                door.GetComponent<GenericAudioController>().playSound(0);
            }
            yield return new WaitForSeconds(4f);
            gameObject.SetActive(false);
        }

        void launchDeathEvent()
        {
            if (deathEvent != null)
            {
                deathEvent();
            }
        }

        //* GETS ---------------------------------------------------------------------------- //
        public int currentLife
        {
            get { return _currentLife; }
        }

        public WordsLevelsManager levelsManager
        {
            get
            {
                return _levelsManager;
            }
        }

        public bool isThird
        {
            get { return _isThird; }
        }

        /// <summary>
        /// Written by other code. While it is true, the death and fourth-phase coroutines wait.
        /// </summary>
        public bool cameFar
        {
            get { return _cameFar; }
            set { _cameFar = value; }
        }

        public void setDieFar()
        {
            _dieFar = true;
        }

        /// <summary>
        /// Sends the dragon back to the start point with line -1.
        /// </summary>
        public void moveDownAfterDead()
        {
            StartCoroutine(movement(appearStartPoint.position, -1));
        }

        public WordsLevel level
        {
            get { return _level; }
        }

        //* CHANGES CAN GET HIT (after movement, etc) -------------------------------------------------- //
        void changeCanGetHit()
        {
            _canGetHit = true;
            heart.openShield();
        }

        //* PHASES ------------------------------------------------------------------------------------- //
        private IEnumerator testPhase()
        {
            Debug.Log("testPhase");
            yield return new WaitForSeconds(5f);
            if (Input.GetKey(KeyCode.Alpha5))
            {
                StartCoroutine(movement(_posLines[3], 4));
            }
            if (Input.GetKey(KeyCode.Alpha4))
            {
                StartCoroutine(movement(_posLines[2], 3));
            }
            if (Input.GetKey(KeyCode.Alpha3))
            {
                StartCoroutine(movement(_posLines[1], 2));
            }
            if (Input.GetKey(KeyCode.Alpha2))
            {
                StartCoroutine(movement(_posLines[0], 1));
            }
            if (Input.GetKey(KeyCode.Alpha1))
            {
                StartCoroutine(movement(appearEndPoint.position, 0));
            }
            StartCoroutine("testPhase");
        }

        /// <summary>
        /// First-variant phase one. Every ~5.7 s, once attacks are allowed, it fires a random flame
        /// attack 150 units above the current word line.
        /// </summary>
        private IEnumerator firstPhase()
        {
            yield return new WaitForSeconds(2f);
            while (!_canAttack)
            {
                yield return new WaitForEndOfFrame();
            }
            flameThrowParts.flameRandomAttack(_level.wordlines[_dragonCurrentline].transform.position.y + 150f);
            yield return new WaitForSeconds(3.7f);
            StartCoroutine("firstPhase");
        }

        /// <summary>
        /// Phase two. Every ~4.7 s it roars, then starts the flamethrower 0.5 s later unless a hit
        /// has closed the attack gate in between.
        /// </summary>
        private IEnumerator secondPhase()
        {
            yield return new WaitForSeconds(2f);
            while (!_canAttack)
            {
                yield return new WaitForEndOfFrame();
            }
            _animator.Play("Dragon_paneoAttack");
            _soundEntity.play(WordEntityState.ATTACK, 1);
            yield return new WaitForSeconds(0.5f);
            if (_canAttack)
            {
                flameThrow.startAttack();
            }
            yield return new WaitForSeconds(2.2f);
            StartCoroutine("secondPhase");
        }

        /// <summary>
        /// Phase three. Every ~13 s it starts a five-fireball up-attack volley, which
        /// `animFinishUpAttack` completes.
        /// </summary>
        private IEnumerator thirdPhase()
        {
            yield return new WaitForSeconds(3f);
            while (!_canAttack)
            {
                yield return new WaitForEndOfFrame();
            }
            _animator.Play("Dragon_upAttack");
            _soundEntity.play(WordEntityState.ATTACK, 0);
            _countAttackUp = 0;
            yield return new WaitForSeconds(10f);
            StartCoroutine("thirdPhase");
        }

        /// <summary>
        /// `secondTime` phase one. It follows the player's line with `checkPlayer` before and after
        /// each flame sequence. `_isAttacking` keeps it from overlapping `attackFirst`.
        /// </summary>
        private IEnumerator firstPhaseSecond()
        {
            yield return new WaitForSeconds(2f);
            checkPlayer(false);
            while (!_canAttack || _isAttacking)
            {
                yield return new WaitForEndOfFrame();
            }
            _isAttacking = true;
            flameThrowParts.flameAttackSecuence(_dragonCurrentline, _level.wordlines[_dragonCurrentline].transform.position.y + 150f);
            yield return new WaitForSeconds(3.7f);
            _isAttacking = false;
            checkPlayer(false);
            StartCoroutine("firstPhaseSecond");
        }

        /// <summary>
        /// `secondTime` phase two: the phase-two flamethrower, while following the player's line.
        /// </summary>
        private IEnumerator secondPhaseSecond()
        {
            yield return new WaitForSeconds(2f);
            checkPlayer(false);
            while (!_canAttack || _isAttacking)
            {
                yield return new WaitForEndOfFrame();
            }
            _isAttacking = true;
            _animator.Play("Dragon_paneoAttack");
            _soundEntity.play(WordEntityState.ATTACK, 1);
            yield return new WaitForSeconds(0.5f);
            if (_canAttack)
            {
                flameThrow.startAttack();
            }
            yield return new WaitForSeconds(1.5f);
            _isAttacking = false;
            checkPlayer(false);
            StartCoroutine("secondPhaseSecond");
        }

        /// <summary>
        /// `secondTime` phase three. The dragon exits and is hidden while `dragonFar` is active for
        /// 25 s, then reappears at the start point and dives to the player's line. It fires nose
        /// particles, then the flamethrower, and loops.
        /// </summary>
        private IEnumerator thirdPhaseSecond()
        {
            yield return new WaitForSeconds(3f);
            _isFar = true;
            StartCoroutine(movement(exitPos.position, 0));
            yield return new WaitForSeconds(3f);
            dragonFar.gameObject.SetActive(true);
            dragonFar.init();
            hideDragon();
            yield return new WaitForSeconds(5f);
            yield return new WaitForSeconds(20f);
            showDragon();
            _boxCollier.enabled = true;
            transform.position = appearStartPoint.position;
            // -1 makes `checkPlayer` move the dragon unless the player's line is also -1. The
            // `true` argument brings it in from 300 units above.
            _dragonCurrentline = -1;
            checkPlayer(true);
            while (!_canAttack || _isAttacking)
            {
                yield return new WaitForEndOfFrame();
            }
            nosePlay();
            yield return new WaitForSeconds(2f);
            while (!_canAttack || _isAttacking)
            {
                yield return new WaitForEndOfFrame();
            }
            _isAttacking = true;
            _animator.Play("Dragon_paneoAttack");
            _soundEntity.play(WordEntityState.ATTACK, 1);
            yield return new WaitForSeconds(0.5f);
            flameThrow.startAttack();
            yield return new WaitForSeconds(1.5f);
            _isAttacking = false;
            _isFar = false;
            StartCoroutine("thirdPhaseSecond");
        }

        private IEnumerator fourPhaseSecond()
        {
            // If the far stage is already running, the exit sequence is skipped on this pass.
            if (_cameFar)
            {
                _farFourPhase = true;
            }
            while (_cameFar)
            {
                yield return new WaitForEndOfFrame();
            }
            if (!_farFourPhase)
            {
                yield return new WaitForSeconds(3f);
                _isFar = true;
                if (_currentLife <= 0)
                {
                    yield break;
                }
                StartCoroutine(movement(exitPos.position, 0));
                yield return new WaitForSeconds(3f);
                dragonFar.gameObject.SetActive(true);
                dragonFar.init();
                hideDragon();
                yield return new WaitForSeconds(5f);
                yield return new WaitForSeconds(20f);
            }
            else
            {
                _farFourPhase = false;
            }
            showDragon();
            _boxCollier.enabled = true;
            transform.position = appearStartPoint.position;
            _dragonCurrentline = -1;
            int numLines = _level.wordlines.Count - 1;
            bool firstMove = true;
            for (int i = numLines; i > 0; i--)
            {
                if (_currentLife <= 0)
                {
                    yield break;
                }
                // Cleared before each move so the wait below lasts until `movement` arrives.
                _canAttack = false;
                if (firstMove)
                {
                    // Only the first stop comes in from above, because the dragon starts at the
                    // start point.
                    StartCoroutine(movement(_posLines[i - 1], i, true));
                    firstMove = false;
                }
                else
                {
                    StartCoroutine(movement(_posLines[i - 1], i, false));
                }
                while (!_canAttack || _isAttacking)
                {
                    yield return new WaitForEndOfFrame();
                }
                _isAttacking = true;
                nosePlay();
                yield return new WaitForSeconds(4f);
                // Death during the wait ends the sweep.
                if (_currentLife <= 0)
                {
                    yield break;
                }
                _animator.Play("Dragon_paneoAttack");
                _soundEntity.play(WordEntityState.ATTACK, 1);
                yield return new WaitForSeconds(0.5f);
                if (_canAttack)
                {
                    flameThrow.startAttack();
                }
                yield return new WaitForSeconds(1f);
                _fireLines[i].GetComponent<FireLine>().startFire();
                yield return new WaitForSeconds(1.5f);
                _isAttacking = false;
                _isFar = false;
            }
            // Loops. The next pass runs the exit stage again unless the dragon is far at that
            // moment.
            StartCoroutine("fourPhaseSecond");
        }

        /// <summary>
        /// Plays the particle system on every direct child of `nose`, so each child needs one.
        /// </summary>
        private void nosePlay()
        {
            foreach (Transform fire in nose.transform)
            {
                fire.GetComponent<ParticleSystem>().Play();
            }
        }

        /// <summary>
        /// Button callback. After a `secondTime` restart, during the entrance's skip window, it
        /// stops the entrance, snaps to the end point and starts the fight after the same 1.4 s
        /// delay.
        /// </summary>
        private void showSkip(string button)
        {
            if (_dieOnce && _canSkip && secondTime)
            {
                _player.tutorialDetector.removeTutorials();
                _canSkip = false;
                _isSkiped = true;
                StopCoroutine(_appearMove);
                transform.position = appearEndPoint.position;
                Invoke("startBattleMode", 1.4f);
            }
        }

        void Update()
        {
            if (!_init)
            {
                return;
            }

            // Re-freezes the player every frame so nothing else can re-enable movement during a
            // zoom.
            if (_inZoomEfect)
            {
                _player.setCanMove(false);
            }
            // Both button ids route to `showSkip`, which checks whether a skip is allowed.
            _control.detectButton(6, showSkip);
            _control.detectButton(4, showSkip);

            if (_canAttack)
            {
                if (secondTime)
                {
                    if (_player.currentLine == 0)
                    {
                        if (_attackFirstLine == false && _finishAppear)
                        {
                            if (!_isAttacking && !_isFar && _currentLife > 0)
                            {
                                _attackFirstLine = true;
                                StartCoroutine(attackFirst());
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Waits for a free attack slot, then starts an up-attack volley. `animFinishUpAttack`
        /// clears `_isAttacking` after five shots. The line-0 latch reopens after 10 s.
        /// </summary>
        private IEnumerator attackFirst()
        {
            while (!_canAttack || _isAttacking)
            {
                yield return new WaitForEndOfFrame();
            }
            _isAttacking = true;
            if (_currentLife <= 0)
            {
                yield break;
            }
            _animator.Play("Dragon_upAttack");
            _soundEntity.play(WordEntityState.ATTACK, 0);
            _countAttackUp = 0;
            yield return new WaitForSeconds(10f);
            _attackFirstLine = false;
        }

        private void checkPlayer(bool backward = false)
        {
            if (_player.currentLine == _dragonCurrentline)
            {
                return;
            }

            _canAttack = false;
            if (_player.currentLine == 0)
            {
                StartCoroutine(movement(appearEndPoint.position, 0, backward));
            }
            else
            {
                StartCoroutine(movement(_posLines[_player.currentLine - 1], _player.currentLine, backward));
            }
        }

        public void soundDamage()
        {
            _soundEntity.play(WordEntityState.HURT, 0);
        }

        public void soundAttackFireballSpit()
        {
            _soundEntity.play(WordEntityState.ATTACK, 0);
        }

        /// <summary>
        /// Wing animation sound callback. It plays the wind entity's `LANDING` sound only while the
        /// dragon is alive.
        /// </summary>
        public void soundflying(WordEntityState state)
        {
            if (_currentLife > 0)
            {
                _windEntitySound.play(WordEntityState.LANDING, 0);
            }
        }
    }
}
