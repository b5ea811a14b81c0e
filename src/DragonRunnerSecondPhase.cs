/*
 * Runs the second boss phase of a runner level, in which a dragon answers words that reach its
 * detector with one of several attacks. It can be hurt only when a projectile enters its heart
 * while the heart's shield is open. initialize resets health and position and starts an entrance
 * coroutine that ends by enabling the player's sniper mode. finalize cancels pending invokes and
 * coroutines and hides everything. Attacks are coroutines started by name, and
 * resetInterruptedAttacks restores what they leave half done. The flags _showingWeakPoint,
 * _canBeDamaged and _inSwoopAttack are shared by the word handler, the invoked callbacks and the
 * heart handler to decide when damage counts.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class DragonRunnerSecondPhase : MonoBehaviour {

    /// <summary>
    /// Starting hit count, copied into _initialHealth in Awake and restored from it by initialize;
    /// each accepted heart hit subtracts one, and reaching zero takes the death path.
    /// </summary>
    [SerializeField] int _health = 0;
    /// <summary>
    /// Its BoxCollider is enabled only by openHeartShield and disabled by initialize and
    /// hideWeakPoint, so projectiles reach the heart only while the weak point is open.
    /// </summary>
    [SerializeField] ColliderEventsController _heart = null;
    [SerializeField] ColliderEventsController _wordDetector = null;

    [SerializeField] Transform _dragonSwoopAttack = null;
    [SerializeField] ColliderEventsController _swoopAttackEffector = null;

    [SerializeField] DragonRunnerFireball3D _fireball = null;

    [SerializeField] Transform _firebeam = null;
    [SerializeField] ColliderEventsController _firebeamEffector = null;

    [SerializeField] Transform _dragonPresentation = null;
    [SerializeField] FireFloorActivator[]  _fireFloors = null;
    [SerializeField] GameObject _arrowShield = null;

    [Header("words references")]
    [SerializeField] List<Word> _fireWords = null;
    [SerializeField] List<Word> _fireballsWords = null;
    [SerializeField] List<Word> _firePillarsWords = null;
    [SerializeField] List<Word> _swoopWords = null;
    [SerializeField] List<Word> _weakPointWords = null;

    [Header("position references")]
    [SerializeField] Transform _startPassPoint = null;
    [SerializeField] Transform _endPassPoint = null;
    [SerializeField] Transform _fireballSpot = null;
    [SerializeField] Transform _fireballTarget = null;
    [SerializeField] Transform _firePillarTarget1 = null;
    [SerializeField] Transform _firePillarTarget2 = null;

    /// <summary>
    /// Serves both as the circle's radius and as the scale a of the figure-eight curve.
    /// </summary>
    const float WEAK_PHASE_CIRCLE_RADIUS = 10;
    /// <summary>
    /// The heart opens 1 s after showWeakPoint and hideWeakPoint runs at WEAK_PHASE_TIME + 0.5, so
    /// it stays open from 1 s to 6.5 s.
    /// </summary>
    const float WEAK_PHASE_TIME = 6;

    /// <summary>
    /// Square root of 2, used as a factor in lemniscateParametricEquation.
    /// </summary>
    const float SQUARE_ROOT_2 = 1.4142135f;

    List<DragonRunnerFireball3D> _fireballInstances = null;

    DragonRunnerSecondPhaseAnimations _animations = null;
    RunnerLevelController _runnerLevel = null;

    Vector3 _initialPosition;
    Vector3 _swoopDragonInitialPosition;
    Vector3 _firebeamInitialPosition;
    Vector3 _firebeamEffectorInitialPosition;

    DragonHeartAnimations _heartAnimations = null;

    /// <summary>
    /// Set by openHeartShield and by endActionAnimation while the weak point shows; cleared by
    /// hideWeakPoint and after every accepted heart hit.
    /// </summary>
    bool _canBeDamaged = false;
    /// <summary>
    /// While true, showWeakPoint does nothing.
    /// </summary>
    bool _inSwoopAttack = false;
    bool _showingWeakPoint = false;

    int _initialHealth;

    /// <summary>
    /// After a center pillar attack the next fireball attack flies at 1200 instead of 2000;
    /// showWeakPoint and the fireball attack clear it.
    /// </summary>
    bool _lastFirePillarWasCenter;

    float _weakMovementSpeed;

    /// <summary>
    /// Both values are written by the attack methods just before throwFireballs starts and are read
    /// only after its 0.4 s wait, so a second attack within that wait changes the first throw's
    /// target and speed.
    /// </summary>
    Transform _fireballCurrentTarget;
    float _fireballCurrentSpeed;

    bool _initialized = false;

    /// <summary>
    /// Besides death, this is also set during the swoop pass, which mutes the wing and hurt sounds
    /// played from animation events.
    /// </summary>
    bool _isDead;
    WordEntitySounds _soundController;
    public AnimationEventsController wingEvent;
    public AnimationEventsController hurtEvent;

    public AudioSource wingsAudio;
    WordEntitySounds _wingSoundController;

    /// <summary>
    /// Wires all collider and animation callbacks and caches start positions once; initialize later
    /// returns the dragon to the local position captured here.
    /// </summary>
    void Awake() {
        _heart.triggerEventHandler = heartCollided;
        _heartAnimations = _heart.GetComponent<DragonHeartAnimations>();
        _wordDetector.triggerEventHandler = wordDetected;
        _animations = GetComponent<DragonRunnerSecondPhaseAnimations>();

        _firebeamEffector.triggerEventHandler = firebeamCollision;

        _dragonPresentation.gameObject.SetActive(true);

        _initialPosition = transform.localPosition;
        _initialHealth = _health;

        _fireball.gameObject.SetActive(false);
        _firebeam.gameObject.SetActive(false);
        _firebeamInitialPosition = _firebeam.transform.localPosition;
        _dragonSwoopAttack.gameObject.SetActive(false);
        _swoopAttackEffector.triggerEventHandler = swoopContact;
        _swoopDragonInitialPosition = _dragonSwoopAttack.localPosition;
        _firebeamEffectorInitialPosition = _firebeamEffector.transform.localPosition;
        _firebeamEffector.gameObject.SetActive(false);

        _fireballInstances = new List<DragonRunnerFireball3D>();

        _wingSoundController = wingsAudio.GetComponent<WordEntitySounds>();
        wingEvent.initializeSoundEvents(soundflying);
        hurtEvent.initializeSoundEvents(soundHurt);

        _soundController = GetComponent<WordEntitySounds>();
    }

    /// <summary>
    /// Ignored until finalize clears _initialized. It disables the heart collider and shows the
    /// arrow shield, so nothing can damage the heart before a weak point is shown.
    /// </summary>
    public void initialize(RunnerLevelController runnerLevel) {
        if (_initialized) {
            return;
        }
        _runnerLevel = runnerLevel;

        _health = _initialHealth;

        _heart.GetComponent<BoxCollider>().enabled = false;
        _arrowShield.SetActive(true);

        transform.localPosition = _initialPosition;
        transform.rotation = Quaternion.identity;
        _inSwoopAttack = false;
        _showingWeakPoint = false;
        _isDead = false;

        for (int i = 0; i < _fireFloors.Length; i++) {
            _fireFloors[i].initialize(_runnerLevel);
        }

        // Set before the entrance starts, so wordDetected, which checks this flag, already reacts
        // during the presentation.
        _initialized = true;

        startDragonPresentation();
    }

    /// <summary>
    /// CancelInvoke drops pending endActionAnimation, openHeartShield, hideWeakPoint and
    /// finalizeLevel calls, and StopAllCoroutines ends any running attack before fire floors,
    /// fireballs and the swoop model are reset and the object is hidden.
    /// </summary>
    public void finalize() {
        if (!_initialized) {
            return;
        }

        CancelInvoke();

        StopAllCoroutines();

        for (int i = 0; i < _fireFloors.Length; i++) {
            _fireFloors[i].finalize();
        }
        finalizeFireballInstances();
        _animations.finalize();

        _dragonSwoopAttack.gameObject.SetActive(false);
        _dragonSwoopAttack.localPosition = _swoopDragonInitialPosition;

        gameObject.SetActive(false);

        _initialized = false;
    }

    /// <summary>
    /// The loop ends only when the list is empty, so it relies on each finalize call leading to
    /// finalizeFireballHandler removing that instance.
    /// </summary>
    private void finalizeFireballInstances() {
        while (_fireballInstances.Count > 0) {
            _fireballInstances[0].finalize();
        }
    }

    private void startDragonPresentation() {
        StartCoroutine("presentationMovement");
    }

    /// <summary>
    /// The presentation model crosses from start to end pass point at the full displacement per
    /// second, so the pass lasts about one second. After a 1 s pause the real dragon drops from 120
    /// units above home toward a point 5 units below it, then snaps home and enables sniper mode.
    /// </summary>
    System.Collections.IEnumerator presentationMovement() {
        _animations.animator.gameObject.SetActive(false);
        _dragonPresentation.gameObject.SetActive(true);
        _soundController.play(WordEntityState.APPEAR);
        _dragonPresentation.transform.up = _endPassPoint.position - _startPassPoint.position;
        _dragonPresentation.transform.position = _startPassPoint.position;
        // Only x is compared, so the end pass point must lie to the right of the start; otherwise
        // the loop body never runs.
        while (_dragonPresentation.transform.position.x < _endPassPoint.position.x) {
            _dragonPresentation.transform.position += (_endPassPoint.position - _startPassPoint.position) * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }
        _dragonPresentation.gameObject.SetActive(false);

        yield return new WaitForSeconds(1);

        transform.localPosition = _initialPosition + Vector3.up * 120;
        // Aiming 5 units below home makes the Lerp cross home's height in finite time instead of
        // approaching it without end; at deltaTime 0.016 each frame closes 1.6% of the remaining
        // gap.
        Vector3 targetPosition = _initialPosition - Vector3.up * 5;

        _animations.animator.gameObject.SetActive(true);

        while (transform.localPosition.y > _initialPosition.y) {
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        
        transform.localPosition = _initialPosition;

        _runnerLevel.enablePlayerSniperMode(true);

    }

    private void presentationFinalized() {
        presentationFinalized();
    }

    /// <summary>
    /// Only enter events from objects tagged Word count, and only while alive and initialized. The
    /// lists are checked in order, so a word in several lists triggers the first matching attack.
    /// Fire words stop and restart the sweep rather than stacking it.
    /// </summary>
    private void wordDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        if (!onEnter || _health <= 0 || !_initialized) {
            return;
        }
        if (hitObject.tag != "Word") {
            return;
        }

        Debug.Log("<color=purple>word detected: "  + hitObject.name + "</color>");
        Word word = hitObject.GetComponent<Word>();
        if (_fireballsWords.Contains(word)) {
            attackWithFireBalls();
        } else if (_firePillarsWords.Contains(word)) {
            attackWithFirePillars();
        } else if (_fireWords.Contains(word)) {
            StopCoroutine("startPaneoAttack");
            StartCoroutine("startPaneoAttack");
        } else if (_swoopWords.Contains(word)) {
            StartCoroutine("startSwoopAttack");
        } else if (_weakPointWords.Contains(word)) {
            showWeakPoint();
        } 
    }

    /// <summary>
    /// Only projectile entries count, and only while _canBeDamaged; the projectile's parent object
    /// is hidden. The pre-decrement means that with _health 3 the first two hits play damage and
    /// the third, leaving 0, plays dying.
    /// </summary>
    private void heartCollided (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        if (!onEnter || _health <= 0) {
            return;
        }

        if (hitObject.tag != "Projectile" || !_canBeDamaged) {
            return;
        }
        hitObject.transform.parent.gameObject.SetActive(false);

        if (--_health > 0) {
            _animations.playDamage();
            _soundController.play(WordEntityState.HURT, 1);
            _heartAnimations.closeShield();

            _showingWeakPoint = false;

            // StopAllCoroutines ends any attack mid-way, so resetInterruptedAttacks must follow.
            // Invoke calls are not coroutines, so a pending hideWeakPoint still runs.
            // gotoAttackPosition then brings the dragon home and idle returns 2 s later.
            StopAllCoroutines();
            resetInterruptedAttacks();
            // Clears the sound mute left by an interrupted swoop.
            _isDead = false;

            StartCoroutine("gotoAttackPosition");
            Invoke("endActionAnimation", 2);
        } else {
            _animations.playDead();
            _isDead = true;
            _soundController.play(WordEntityState.DYING);
            _arrowShield.SetActive(false);

            StopAllCoroutines();
            resetInterruptedAttacks();

            // The level completes 3 s after the death animation starts, and pausing is disabled
            // from this point on.
            Invoke("finalizeLevel", 3);
            GameController.instance.achievementsManager.unlockAchievement(9);

            GlobalValues.set(ConstValues.CAN_PAUSE, false);
        }
        // Every accepted hit closes vulnerability until a later showWeakPoint opens it again.
        _canBeDamaged = false;
    }

    /// <summary>
    /// Restores the animator speed, beam, effector, swoop model and rotation that the sweep and
    /// swoop coroutines leave changed when they are stopped early.
    /// </summary>
    private void resetInterruptedAttacks() {
        _animations.animator.speed = 1;
        _firebeam.gameObject.SetActive(false);
        _firebeamEffector.transform.localPosition = _firebeamEffectorInitialPosition;
        _firebeamEffector.gameObject.SetActive(false);
        _dragonSwoopAttack.gameObject.SetActive(false);
        _dragonSwoopAttack.localPosition = _swoopDragonInitialPosition;
        _inSwoopAttack = false;
        transform.rotation = Quaternion.identity;
    }

    /// <summary>
    /// Sweep attack: the animation plays at quarter speed; after 1 s the beam appears pinned to the
    /// fireball spot at 290°. After 1.2 s more, floors ignite and the damaging effector turns on.
    /// For 2.2 s the beam turns 55° per second, about 121° in all, ending near 51°, while the
    /// effector slides right 1000 units per second.
    /// </summary>
    System.Collections.IEnumerator startPaneoAttack() {
        _animations.playPaneoAttack();
        _animations.animator.speed = 0.25f;
        _soundController.play(WordEntityState.APPEAR, 1);

        yield return new WaitForSeconds(1);

        _firebeam.gameObject.SetActive(true);
        _firebeam.GetComponentInChildren<ParticleSystem>().Play();

        _firebeam.transform.eulerAngles = new Vector3(0, 0, 290);

        float endTime = Time.time + 1.2f;
        while (Time.time < endTime) {
            _firebeam.transform.position = _fireballSpot.position;
            yield return new WaitForEndOfFrame();
        }

        // Floor 0 calls playOtherEffects only after all its particle systems have started 0.04 s
        // apart, so floors 2 and 3 ignite after it.
        _fireFloors[0].playEffect(0.04f, playOtherEffects);
        _fireFloors[1].playEffect(0.04f);

        _firebeamEffector.gameObject.SetActive(true);
        _firebeamEffector.transform.localPosition = _firebeamEffectorInitialPosition;

        endTime = Time.time + 2.2f;
        while (Time.time < endTime) {
            _firebeam.transform.position = _fireballSpot.position;
            _firebeam.transform.eulerAngles += new Vector3(0, 0, 55) * Time.deltaTime;
            _firebeamEffector.transform.localPosition += 1000 * Vector3.right * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        yield return new WaitForSeconds(0.3f);

        _firebeam.GetComponentInChildren<ParticleSystem>().Stop();

        _animations.animator.speed = 1;

        _firebeamEffector.transform.localPosition = _firebeamEffectorInitialPosition;
        _firebeamEffector.gameObject.SetActive(false);
        
        GetComponent<AudioSource>().Stop();

        yield return new WaitForSeconds(0.5f);
        _firebeam.gameObject.SetActive(false);
    }

    /// <summary>
    /// Starts all four floors scrolling; floors 0 and 2 wrap below -192 by 511, floors 1 and 3
    /// below -120 by 405.
    /// </summary>
    private void playOtherEffects() {
        _fireFloors[2].playEffect(0.04f);
        _fireFloors[3].playEffect(0.04f);

        _fireFloors[0].startMovement(-192, 511);
        _fireFloors[2].startMovement(-192, 511);
        _fireFloors[1].startMovement(-120, 405);
        _fireFloors[3].startMovement(-120, 405);
    }

    /// <summary>
    /// Enter events from objects tagged Masamba start fire damage on the MasambaRunner found in
    /// their parents.
    /// </summary>
    private void firebeamCollision(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        if (!onEnter) {
            return;
        }

        if (hitObject.tag == "Masamba") {
            hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.FIRE);
        }
    }

    /// <summary>
    /// Speed grows by 2 each frame up to 200 and the tilt is -0.1° per unit of speed, so at most
    /// -20°. After moving 250 units right the dragon jumps 200 more. A separate swoop model then
    /// passes left at 150 per second, the dragon drops back in from 120 above home, and the weak
    /// point opens.
    /// </summary>
    System.Collections.IEnumerator startSwoopAttack() {
        _inSwoopAttack = true;

        Vector3 targetPosition = transform.localPosition + Vector3.right * 250;
        float speed = 0;
        while (transform.localPosition.x < targetPosition.x) {
            speed += 2;
            if (speed > 200) {
                speed = 200;
            }
            transform.localPosition += Vector3.right * speed * Time.deltaTime;
            transform.eulerAngles = new Vector3(0, 0, -0.1f * speed);
            yield return new WaitForEndOfFrame();
        }

        transform.localPosition += Vector3.right * 200;

        yield return new WaitForSeconds(0.5f);

        _dragonSwoopAttack.gameObject.SetActive(true);
        _soundController.play(WordEntityState.ATTACK, 1);

        _animations.showAttackSwoop();
        // Mutes wing and hurt sounds while the swoop model crosses.
        _isDead = true;
        Vector3 position = _swoopDragonInitialPosition + Vector3.right * 100;
        _dragonSwoopAttack.localPosition = position;

        Vector3 endPosition = _initialPosition - Vector3.right * 300;
        while (_dragonSwoopAttack.localPosition.x > endPosition.x) {
            _dragonSwoopAttack.localPosition += Vector3.left * 150 * Time.deltaTime;
            yield return new WaitForEndOfFrame();
        }

        _dragonSwoopAttack.localPosition = endPosition;
        _dragonSwoopAttack.gameObject.SetActive(false);

        GetComponent<AudioSource>().Stop();
        _isDead = false;
        yield return new WaitForSeconds(0.5f);

        transform.localPosition = _initialPosition + Vector3.up * 120;
        transform.rotation = Quaternion.identity;

        targetPosition = _initialPosition - Vector3.up * 5;
        while (transform.localPosition.y > _initialPosition.y) {
            transform.localPosition = Vector3.Lerp(transform.localPosition, targetPosition, 2 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        // Must be cleared first, because showWeakPoint returns early while a swoop is flagged.
        _inSwoopAttack = false;
        showWeakPoint();
    }

    private void swoopContact(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {
        if (!onEnter) {
            return;
        }

        if (hitObject.tag == "Masamba") {
            hitObject.GetComponentInParent<MasambaRunner>().startDamage(WordEntity.Element.NEUTRAL);
        }
    }

    /// <summary>
    /// The fast 2000 speed applies unless the previous pillar attack hit the center target.
    /// </summary>
    private void attackWithFireBalls() {
        _animations.playAttackLeft();
        _soundController.play(WordEntityState.ATTACK, 0);

        _fireballCurrentTarget = _fireballTarget;
        if (_lastFirePillarWasCenter) {
            _fireballCurrentSpeed = 1200;
        } else {
            _fireballCurrentSpeed = 2000;
        }
        StartCoroutine("throwFireballs");

        _lastFirePillarWasCenter = false;
    }

    private void attackWithFirePillars() {
        // The integer Random.Range excludes its upper bound, so the target is 0 or 1 with equal
        // chance.
        int target = UnityEngine.Random.Range(0, 2);

        _fireballCurrentSpeed = 1500;

        if (target == 0) {
            _animations.playAttackCenter();
            _fireballCurrentTarget = _firePillarTarget1;
            _lastFirePillarWasCenter = true;
        } else {
            _animations.playAttackRight();
            _fireballCurrentTarget = _firePillarTarget2;
            _lastFirePillarWasCenter = false;
        }

        _soundController.play(WordEntityState.ATTACK, 0);

        StartCoroutine("throwFireballs");
    }

    /// <summary>
    /// The 0.4 s wait lines the throw up with the attack animation. The clone's up axis is aimed at
    /// the target and registered for cleanup, and idle is scheduled 0.6 s later.
    /// </summary>
    System.Collections.IEnumerator throwFireballs() {
        yield return new WaitForSeconds(0.4f);

        Vector3 direction = _fireballCurrentTarget.position - _fireballSpot.position;

        DragonRunnerFireball3D fireball = Instantiate<DragonRunnerFireball3D>(_fireball);
        fireball.transform.position = _fireballSpot.position;
        fireball.transform.up = direction;
        fireball.initialize(finalizeFireballHandler, _runnerLevel, _fireballCurrentSpeed);
        _fireballInstances.Add(fireball);

        Invoke("endActionAnimation", 0.6f);
    }

    /// <summary>
    /// Passed to every fireball so it can leave _fireballInstances and be destroyed.
    /// </summary>
    private void finalizeFireballHandler(DragonRunnerFireball3D fireball) {
        _fireballInstances.Remove(fireball);
        Destroy(fireball.gameObject);
    }

    /// <summary>
    /// Also reopens the shield if the weak point is still showing after a hit or an attack
    /// animation. It sets _canBeDamaged but leaves the heart collider as openHeartShield or
    /// hideWeakPoint last set it.
    /// </summary>
    public void endActionAnimation() {
        _animations.playIdle();
        if (_showingWeakPoint) {
            _heartAnimations.openShield();
            _canBeDamaged = true;
        }
    }

    /// <summary>
    /// Repeated calls while showing, or any call during a swoop, are ignored; otherwise the shield
    /// opens after 1 s and closes at WEAK_PHASE_TIME + 0.5.
    /// </summary>
    private void showWeakPoint() {
        if (_showingWeakPoint || _inSwoopAttack) {
            return;
        }

        _lastFirePillarWasCenter = false;
        Invoke("openHeartShield", 1);
        _showingWeakPoint = true;
        Invoke("hideWeakPoint", WEAK_PHASE_TIME + 0.5f);
    }

    void openHeartShield() {
        _heartAnimations.openShield();
        _canBeDamaged = true;
        _heart.GetComponent<BoxCollider>().enabled = true;
    }

    /// <summary>
    /// The angle starts at 3π/2, the bottom of a circle centered one radius above home, so the path
    /// begins exactly at home. It then circles for WEAK_PHASE_TIME and goes back to the attack
    /// position.
    /// </summary>
    System.Collections.IEnumerator circularMovement() {
        yield return new WaitForSeconds(0.5f);

        float endTime = Time.time + WEAK_PHASE_TIME;
        float angle = Mathf.PI * 3 / 2;
        Vector3 center = _initialPosition + Vector3.up * WEAK_PHASE_CIRCLE_RADIUS;

        while (Time.time < endTime) {
            angle += _weakMovementSpeed * Time.deltaTime;
            transform.localPosition = center + circleParametricEquation(angle);
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine("gotoAttackPosition");
    }

    /// <summary>
    /// At the starting angle 3π/2, cos is 0, so the offset is zero and the path begins at home. The
    /// angle advances twice as fast as in the circle.
    /// </summary>
    System.Collections.IEnumerator lemniscateMovement() {
        yield return new WaitForSeconds(0.5f);

        float endTime = Time.time + WEAK_PHASE_TIME;
        float angle = Mathf.PI * 3 / 2;

        while (Time.time < endTime) {
            angle += 2 * _weakMovementSpeed * Time.deltaTime;
            transform.localPosition = _initialPosition + lemniscateParametricEquation(angle);
            yield return new WaitForEndOfFrame();
        }

        StartCoroutine("gotoAttackPosition");
    }

    Vector3 circleParametricEquation(float t) {
        return new Vector3(
               WEAK_PHASE_CIRCLE_RADIUS * Mathf.Cos(t),
               WEAK_PHASE_CIRCLE_RADIUS * Mathf.Sin(t)
            );
    }

    /// <summary>
    /// Figure-eight of Bernoulli with scale a√2: at t=0 the offset is about (14.14, 0), and at
    /// t=π/2 or 3π/2 it passes through the origin where the loops cross.
    /// </summary>
    Vector3 lemniscateParametricEquation(float t) {
        float a = WEAK_PHASE_CIRCLE_RADIUS;
        float cos = Mathf.Cos(t);
        float sin = Mathf.Sin(t);
        return new Vector3(
            a * SQUARE_ROOT_2 * cos / (sin * sin + 1),
            a * SQUARE_ROOT_2 * cos * sin / (sin * sin + 1)
            );
    }

    /// <summary>
    /// Closing the shield only when it was showing keeps the close animation from playing twice,
    /// since a heart hit already closes it and clears the flag.
    /// </summary>
    void hideWeakPoint() {
        _heart.GetComponent<BoxCollider>().enabled = false;
        if (_showingWeakPoint) {
            _heartAnimations.closeShield();
        }
        _showingWeakPoint = false;
        _canBeDamaged = false;
    }

    /// <summary>
    /// Each frame moves 5·deltaTime of the remaining gap toward home and stops once within 1 unit
    /// (squared distance 1), then snaps.
    /// </summary>
    System.Collections.IEnumerator gotoAttackPosition() {
        Debug.Log("<color=magenta> --- gotoAttackPosition --- </color>");
        while (Vector3.SqrMagnitude(transform.localPosition - _initialPosition) > 1) {
            Debug.Log("<color=magenta> --- transform.localPosition: " + transform.localPosition + " --- </color>");
            transform.localPosition = Vector3.Lerp(transform.localPosition, _initialPosition, 5 * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }
        transform.localPosition = _initialPosition;
    }

    /// <summary>
    /// Hides the ammo HUD if one exists, then reports the level as achieved.
    /// </summary>
    void finalizeLevel() {
        HUDAmmoRunner tmp = FindObjectOfType<HUDAmmoRunner>();
        if (tmp != null) {
            tmp.enabledHud(false);
        }

        _runnerLevel.levelAchieved();
    }

    /// <summary>
    /// Animation-event callback; the state argument is ignored and the wing source plays LANDING
    /// unless sounds are muted.
    /// </summary>
    public void soundflying(WordEntityState state) {
        if (!_isDead)
            _wingSoundController.play(WordEntityState.LANDING);

    }

    /// <summary>
    /// Animation-event callback; plays the hurt sound unless muted by a swoop or by death.
    /// </summary>
    public void soundHurt(WordEntityState state) {
        if (!_isDead)
            _soundController.play(WordEntityState.HURT);
    }

}
