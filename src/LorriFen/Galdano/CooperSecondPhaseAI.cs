/*
 * Runs a boss and its clones in a phase driven by animation callbacks. The boss walks to a word
 * target and plays an activation animation. The trigger and completion events of that animation
 * then branch on _currentWord to start the dagger loop, spawn clones or summon masamba. Teleports
 * are chained through the _teleInEndAnim and _teleOutEndAnim delegates, which must be assigned
 * before the blur animation plays, because the "portal_in" and "portal_out" completion events
 * invoke them. Each accepted hit removes one life and reroutes the boss through a teleport. Clones
 * are full copies of this component that share the parent's teleport-point choice and report their
 * deaths back to it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// One component serves both the boss and its clones; _clone, _parent and _clone1/_clone2 tell
    /// the two roles apart.
    /// </summary>
    public class CooperSecondPhaseAI : Boss
    {
        public int initHealth;
        /// <summary>
        /// Horizontal movement in units per second, scaled by Time.deltaTime in startMovingToPoint.
        /// </summary>
        public float speed;
        public Transform initPos;
        public Dagger dagger;
        public Transform threefoldPoint;
        public Transform masambaPoint;
        public GameObject smoke;
        public Animator blood;
        public ParticleSystem sparkle;
        public Animator masamba;
        public Transform masambaRidingPoint;

        /// <summary>
        /// Indexed as words[(int)goWord - 1], so an enum value of 1 maps to words[0].
        /// </summary>
        public Word[] words;
        /// <summary>
        /// attackWithClones picks three different indices from this array, so it needs at least
        /// three entries or its retry loops cannot finish.
        /// </summary>
        public Transform[] teleportPoints;
        public Transform[] walkPoints;

        private LevelCooperBoosSecondPhase _levelCooper;
        private WordsLevel _level;
        private Animator _animator;
        private AnimationEventsController _animationController;
        private WordsCooper _currentWord;
        private Coroutine _coroutineMoveToPoint;
        private Coroutine _coroutineAttackDagger;
        /// <summary>
        /// Run at the start and end of startMovingToPoint. daggersAttack swaps the end action to
        /// showThrowDagger, and reset restores showRun and showDown.
        /// </summary>
        private System.Action _startMovementAction;
        private System.Action _endMovementAction;
        /// <summary>
        /// Called when the "portal_in" animation completes; this chooses where the teleport leads.
        /// </summary>
        private System.Action _teleInEndAnim;
        /// <summary>
        /// Called when the "portal_out" animation completes; this chooses what the boss does after
        /// reappearing.
        /// </summary>
        private System.Action _teleOutEndAnim;
        /// <summary>
        /// Set only on clones, in initClone, so they can decrement the original's clone counter.
        /// </summary>
        private CooperSecondPhaseAI _parent;
        private CooperSecondPhaseAI _clone1;
        private CooperSecondPhaseAI _clone2;
        private bool _clone;
        /// <summary>
        /// Live clone count on the original: set to 2 by createClones and decremented by cloneDead.
        /// While it is above zero, a finished shot leads to attackWithClones instead of
        /// daggersAttack.
        /// </summary>
        private int _numClones;
        private int _randomTPPoint;
        private ParticleSystem _smoke;
        private bool _cooperDead = false;

        private LifeBar _lifeBar;
        /// <summary>
        /// Each accepted hit subtracts 1, so with 4 the fourth hit brings life to 0 and starts the
        /// masamba route.
        /// </summary>
        private const float INIT_LIFE = 4;
        private float _currentLife;
        private Transform _teleOutPos;
        private Transform _initParent;
        /// <summary>
        /// Cleared during blur and teleports and for fresh clones; defenseTriggerEvent ignores
        /// every hit while it is false.
        /// </summary>
        private bool _canReceiveDamage = true;
        private WordEntitySounds _sounds;


        // Use this for initialization
        void Start()
        {
            // Hits on the child collider reach defenseTriggerEvent; the animation events are wired
            // two lines below.
            GetComponentInChildren<ColliderEventsController>().triggerEventHandler = defenseTriggerEvent;
            _levelCooper = GetComponentInParent<LevelCooperBoosSecondPhase>();
            _level = _levelCooper.GetComponent<WordsLevel>();
            _animator = GetComponentInChildren<Animator>();
            _animationController = _animator.GetComponent<AnimationEventsController>();
            _animationController.initialize(animationCompletedEvent, animationTriggerEvent);
            _smoke = smoke.GetComponentInChildren<ParticleSystem>();
            _lifeBar = GetComponentInChildren<LifeBar>();
            _lifeBar.setLife(INIT_LIFE);
            _lifeBar.init();
            _lifeBar.show(true);
            _currentLife = INIT_LIFE;
            _startMovementAction = showRun;
            _endMovementAction = showDown;
            _initParent = transform.parent;
            _sounds = GetComponent<WordEntitySounds>();
        }

        public void init()
        {
            _animator = GetComponentInChildren<Animator>();
            transform.position = initPos.position;
            _animator.Play("Idle");

            Invoke("firstMovement", 2);
        }

        /// <summary>
        /// Prepares a freshly instantiated copy. Start runs immediately so the animator, life bar
        /// and smoke references exist before the parent drives the clone. Blood is hidden because
        /// the copy is made after the original was hit, when its blood object is active.
        /// </summary>
        public void initClone(CooperSecondPhaseAI parent)
        {
            blood.gameObject.SetActive(false);
            Start();
            smoke.SetActive(true);
            _animator.Play("Idle");
            _clone = true;
            _parent = parent;
            // A clone becomes hittable only once waitAndThrowDaggerWithClones runs after its
            // teleport.
            _canReceiveDamage = false;
        }

        void firstMovement()
        {
            goNextWord(WordsCooper.DAGGERS);
        }

        /// <summary>
        /// Returns the boss to its opening state. It cancels every pending Invoke and coroutine
        /// first, so no queued attack fires afterwards, then destroys any clones and restores life,
        /// position and the two movement actions.
        /// </summary>
        public void reset()
        {
            StopAllCoroutines();
            CancelInvoke();
            _startMovementAction = showRun; ;
            _endMovementAction = showDown; ;
            if (_clone1 != null)
            {
                _clone1.destroyCloneByReset();
            }
            if (_clone2 != null)
            {
                _clone2.destroyCloneByReset();
            }
            _canReceiveDamage = true;
            _numClones = 0; ;
            _cooperDead = false;
            _lifeBar.setLife(INIT_LIFE);
            _lifeBar.init();
            _lifeBar.show(true);
            _animator.gameObject.SetActive(true);
            _currentLife = INIT_LIFE;
            transform.position = initPos.position;
            _animator.Play("Idle");
            masamba.gameObject.SetActive(false);
            Invoke("firstMovement", 2);
            // showMasamba detached masamba and the "jump_masamba" completion reparented the boss,
            // so both parents are restored here.
            masamba.transform.parent = this.transform;
            transform.parent = _initParent;
        }

        /// <summary>
        /// Mid-animation events. During the activation animation ("down") the current word decides
        /// whether clones or masamba appear; during "shot" the dagger is spawned at the frame of
        /// the event.
        /// </summary>
        void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "down":
                    switch (_currentWord)
                    {
                        case WordsCooper.THREEFOLD:
                            createClones();
                            break;
                        case WordsCooper.MASAMBA:
                            showMasamba();
                            break;
                    }
                    break;
                case "shot":
                    throwDagger();
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// End-of-animation events, which advance the state machine.
        /// </summary>
        void animationCompletedEvent(string animationName)
        {
            switch (animationName)
            {
                case "down":
                    showIdle();
                    eventEndDown();
                    break;
                case "portal_in":
                    _teleInEndAnim();
                    break;
                case "portal_out":
                    _teleOutEndAnim();
                    break;
                case "shot":
                    _animator.Play("Idle");
                    // Only the original with no live clones returns to the plain dagger loop.
                    // Clones, and the original while clones live, go to attackWithClones, which
                    // returns at once for clones.
                    if (!_clone && _numClones == 0)
                    {
                        Invoke("daggersAttack", 2);
                    }
                    else
                    {
                        Invoke("attackWithClones", 2);
                    }
                    break;
                case "damage":
                    // A hit leads here, and the blur starts the teleport whose delegates
                    // defenseTriggerEvent has just set.
                    _animator.Play("Copper_blur", 0, 0);
                    break;
                case "jump_masamba":
                    _animator.Play("Copper_idleMasamba", 0, 0);
                    // Parenting to the riding point makes the boss move with masamba.
                    transform.parent = masambaRidingPoint;
                    break;
                default:
                    break;
            }
        }

        /// <summary>
        /// Runs after the activation animation ends. For THREEFOLD the clones already exist,
        /// created by that animation's trigger event, so only the joint attack is scheduled.
        /// </summary>
        void eventEndDown()
        {
            Debug.Log("_currentWord: " + _currentWord);
            switch (_currentWord)
            {
                case WordsCooper.DAGGERS:
                    Invoke("daggersAttack", 1);
                    break;
                case WordsCooper.THREEFOLD:
                    Invoke("attackWithClones", 1);
                    break;
                case WordsCooper.MASAMBA:
                    jumpToMasamba();
                    break;
                default:
                    break;
            }
        }

        public void goNextWord(WordsCooper goWord)
        {
            Debug.Log("goNextWord: " + goWord);
            // Starts the walk to the word's transform. When the walk ends, _endMovementAction
            // (showDown by default) plays the activation animation, whose events read
            // _currentWord.
            _coroutineMoveToPoint = StartCoroutine(startMovingToPoint(words[(int)goWord - 1].transform));
            _currentWord = goWord;
        }

        /// <summary>
        /// Mirrors the sprite by negating the x scale and keeps _isLeft in step with that facing.
        /// </summary>
        public override void setFlip()
        {
            Vector3 theScale = gameObject.transform.localScale;
            theScale.x *= -1;
            gameObject.transform.localScale = theScale;
            if (!_isLeft)
            {
                _isLeft = true;
            }
            else
            {
                _isLeft = false;
            }
        }

        /// <summary>
        /// Moves the boss along x only toward the target's x position. It faces the boss the right
        /// way first, and while Time.timeScale is 0 it just waits a frame without moving. The loop
        /// stops once the target is reached or passed, so it can overshoot by one frame's step.
        /// With speed 200 and a 0.016 s frame, each step is 3.2 units: starting at 0 with a target
        /// at 10, the boss stops at 12.8.
        /// </summary>
        IEnumerator startMovingToPoint(Transform wordTransform)
        {
            if ((transform.position.x > wordTransform.position.x && !_isLeft) || (transform.position.x < wordTransform.position.x && _isLeft))
            {
                setFlip();
            }
            if (_startMovementAction != null)
            {
                _startMovementAction.Invoke();
            }
            if (_isLeft)
            {
                while (transform.position.x > wordTransform.position.x)
                {
                    if (Time.timeScale == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        transform.Translate(new Vector3(Time.deltaTime * -speed, 0, 0));
                        yield return new WaitForEndOfFrame();
                    }

                }
            }
            else
            {
                while (transform.position.x < wordTransform.position.x)
                {
                    if (Time.timeScale == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        transform.Translate(new Vector3(Time.deltaTime * speed, 0, 0));
                        yield return new WaitForEndOfFrame();
                    }

                }
            }
            if (_endMovementAction != null)
            {
                _endMovementAction.Invoke();
            }
        }

        void showRun()
        {
            _isDown = false;
            _animator.Play("Run");
        }

        public override void showIdle()
        {
            _isDown = false;
            _animator.Play("Idle");
        }

        /// <summary>
        /// Stops any walk still in progress so the boss stays put during the activation animation.
        /// </summary>
        public override void showDown()
        {
            Debug.Log("Cooper showDown");
            _isDown = true;
            stopCoroutineMoving();
            _animator.Play("Copper_activation");
        }

        /// <summary>
        /// Used after a solo teleport: the boss becomes hittable again and shoots after 0.5 s.
        /// </summary>
        void waitAndThrowDagger()
        {
            showIdle();
            _canReceiveDamage = true;
            Invoke("showThrowDagger", 0.5f);
        }

        /// <summary>
        /// Same as waitAndThrowDagger, but with a 2 s wait before the shot during the clone attack.
        /// </summary>
        void waitAndThrowDaggerWithClones()
        {
            showIdle();
            _canReceiveDamage = true;
            Invoke("showThrowDagger", 2f);
        }

        /// <summary>
        /// The sparkle plays only when _numClones is non-zero; the "shot" animation's trigger
        /// spawns the dagger.
        /// </summary>
        void showThrowDagger()
        {
            if (_numClones != 0)
            {
                sparkle.Clear();
                sparkle.Play();
            }
            _animator.Play("Copper_shotAttack", 0, 0);
            _sounds.play(WordEntityState.ATTACK, 0);
        }


        void stopCoroutineMoving()
        {
            Debug.Log("Cooper stopCorroutineMoving");
            if (_coroutineMoveToPoint != null)
            {
                StopCoroutine(_coroutineMoveToPoint);
                _coroutineMoveToPoint = null;
            }
        }

        /// <summary>
        /// Random.Range(0, 2) with ints returns 0 or 1. On 0 the boss blurs, teleports and then
        /// throws. On 1 it walks to a random walk point and throws on arrival, and
        /// _endMovementAction stays showThrowDagger until reset.
        /// </summary>
        void daggersAttack()
        {
            Debug.Log("daggersAttack");
            int randomIndex;
            randomIndex = Random.Range(0, 2);
            if (randomIndex == 0)
            {
                _canReceiveDamage = false;
                _animator.Play("Copper_blur", 0, 0);
                _teleInEndAnim = teleport;
                _teleOutEndAnim = waitAndThrowDagger;
            }
            else
            {
                int randomIndex2 = Random.Range(0, walkPoints.Length);
                _coroutineMoveToPoint = StartCoroutine(startMovingToPoint(walkPoints[randomIndex2]));
                _endMovementAction = showThrowDagger;
            }
        }

        /// <summary>
        /// Hides the boss and its life bar, picks a random teleport point and reappears there after
        /// 1 s.
        /// </summary>
        void teleport()
        {
            _animator.gameObject.SetActive(false);
            _lifeBar.show(false);
            int randomIndex = Random.Range(0, teleportPoints.Length);
            _teleOutPos = teleportPoints[randomIndex].transform;
            Invoke("teleportOut", 1);
        }

        /// <summary>
        /// Shared exit for every teleport. The exit animation's "portal_out" completion calls
        /// _teleOutEndAnim.
        /// </summary>
        void teleportOut()
        {
            transform.position = _teleOutPos.position;
            _animator.gameObject.SetActive(true);
            _lifeBar.show(true);
            _animator.Play("Cooper_exitPortal", 0, 0);
        }

        void throwDagger()
        {
            Dagger daggerInst = Instantiate(dagger);
            daggerInst.transform.position = transform.position;
            // Aims at a point 80 units above the player's position.
            daggerInst.init(_levelCooper.player.transform.position + new Vector3(0, 80, 0), _level.wordlines[1].transform, 5000, true);
        }

        /// <summary>
        /// Handles hits. Exit events and hits while invulnerable are ignored. A hit on a clone
        /// kills only that clone and tells the level. A hit on the original kills both clones,
        /// cancels every pending action, removes one life and disables the object that hit it.
        /// </summary>
        void defenseTriggerEvent(bool isTrigger, bool onEnter, GameObject collidedObject, int colliderId)
        {
            if (!_canReceiveDamage || !onEnter)
            {
                return;
            }

            if (_clone)
            {
                killClone();
                _levelCooper.registerDamageToClone();
                return;
            }
            else
            {
                if (_numClones != 0)
                {
                    if (_clone1 != null)
                    {
                        _clone1.killClone();
                    }
                    if (_clone2 != null)
                    {
                        _clone2.killClone();
                    }
                }
            }
            StopAllCoroutines();
            CancelInvoke();

            _lifeBar.cropSprite(1);

            _canReceiveDamage = false;
            collidedObject.transform.parent.gameObject.SetActive(false);
            _currentLife--;
            blood.gameObject.SetActive(true);
            blood.Play("BloodSplash", 0, 0);
            _animator.Play("Hurt", 0, 0);
            _sounds.play(WordEntityState.HURT, 0);
            // After the next teleport the boss plays the activation animation, and _currentWord
            // then decides what that animation spawns: clones while life remains, masamba at 0.
            _teleOutEndAnim = showDown;
            if (_currentLife <= 0)
            {
                _teleInEndAnim = teleportToMasamba;
                _currentWord = WordsCooper.MASAMBA;
                // On the final hit pausing is turned off before the masamba sequence begins.
                GlobalValues.set(ConstValues.CAN_PAUSE, false);
            }
            else
            {
                _teleInEndAnim = teleportToThreefold;
                _currentWord = WordsCooper.THREEFOLD;
            }
        }

        /// <summary>
        /// Moves the first level line and reappears at masambaPoint after 3 s instead of the usual
        /// 1 s.
        /// </summary>
        void teleportToMasamba()
        {
            Debug.Log("---teleportToMasamba---");
            _animator.gameObject.SetActive(false);
            _lifeBar.show(false);

            _levelCooper.lines[0].moveLineToPoint(-60, 800);
            _teleOutPos = masambaPoint;
            Invoke("teleportOut", 3);

        }

        void teleportToThreefold()
        {
            _animator.gameObject.SetActive(false);
            _lifeBar.show(false);
            _teleOutPos = threefoldPoint;
            Invoke("teleportOut", 1);
        }

        /// <summary>
        /// Copies this whole game object twice, placing the copies 10 local units to either side
        /// with the same parent and scale, and initialises each as a clone of this one.
        /// </summary>
        void createClones()
        {
            Debug.Log("---Kage Bunshin no Jutsu---");
            GameObject copperShadow1 = Instantiate(this.gameObject);
            copperShadow1.name = "Clone1";
            copperShadow1.transform.parent = transform.parent;
            copperShadow1.transform.localPosition = this.transform.localPosition + new Vector3(10, 0, 0);
            copperShadow1.transform.localScale = transform.localScale;

            _clone1 = copperShadow1.GetComponent<CooperSecondPhaseAI>();
            _clone1.initClone(this);

            GameObject copperShadow2 = Instantiate(this.gameObject);
            copperShadow2.name = "Clone2";
            copperShadow2.transform.parent = transform.parent;
            copperShadow2.transform.localPosition = this.transform.localPosition + new Vector3(-10, 0, 0);
            copperShadow2.transform.localScale = transform.localScale;
            _clone2 = copperShadow2.GetComponent<CooperSecondPhaseAI>();
            _clone2.initClone(this);
            _numClones = 2;
            // The original stays invulnerable until its teleport in the joint attack ends.
            _canReceiveDamage = false;
        }

        /// <summary>
        /// Original only. It draws three different teleport indices by retrying until an unused one
        /// comes up, keeps the first for itself and gives the next two to the clones, then starts
        /// the teleport on itself and on every clone not marked dead.
        /// </summary>
        void attackWithClones()
        {
            if (_clone)
            {
                return;
            }
            List<int> randoms = new List<int>();

            int randomIndex = Random.Range(0, teleportPoints.Length);
            while (randoms.Contains(randomIndex))
            {
                randomIndex = Random.Range(0, teleportPoints.Length);
            }
            randoms.Add(randomIndex);
            _randomTPPoint = randomIndex;

            randomIndex = Random.Range(0, teleportPoints.Length);
            while (randoms.Contains(randomIndex))
            {
                randomIndex = Random.Range(0, teleportPoints.Length);
            }
            randoms.Add(randomIndex);
            _clone1.randomTPPoint = randomIndex;

            randomIndex = Random.Range(0, teleportPoints.Length);
            while (randoms.Contains(randomIndex))
            {
                randomIndex = Random.Range(0, teleportPoints.Length);
            }
            randoms.Add(randomIndex);
            _clone2.randomTPPoint = randomIndex;

            attackWithAllClones();

            if (!_clone1.cooperDead)
            {
                _clone1.attackWithAllClones();
            }
            if (!_clone2.cooperDead)
            {
                _clone2.attackWithAllClones();
            }
        }


        /// <summary>
        /// Public so the original can start the same blur and teleport sequence on each clone; each
        /// instance teleports to its own _randomTPPoint.
        /// </summary>
        public void attackWithAllClones()
        {
            _canReceiveDamage = false;
            _animator.Play("Copper_blur", 0, 0);
            _teleInEndAnim = teleportWithClones;
            _teleOutEndAnim = waitAndThrowDaggerWithClones;
        }

        void teleportWithClones()
        {
            _animator.gameObject.SetActive(false);
            _lifeBar.show(false);
            _teleOutPos = teleportPoints[_randomTPPoint].transform;
            Invoke("teleportOut", 1);
        }

        /// <summary>
        /// Hides the clone and plays its smoke. It decrements the parent's counter and marks itself
        /// dead so the parent skips it, and the object is destroyed 2 s later.
        /// </summary>
        public void killClone()
        {
            Debug.Log("Clone dead");
            _animator.gameObject.SetActive(false);
            _lifeBar.show(false);
            _smoke.Clear();
            _smoke.Play();
            _parent.cloneDead();
            _cooperDead = true;
            Destroy(gameObject, 2);
        }

        /// <summary>
        /// Destroys at once, without smoke or notifying the parent; reset clears _numClones itself.
        /// </summary>
        public void destroyCloneByReset()
        {
            CancelInvoke();
            StopAllCoroutines();
            Destroy(gameObject);
        }


        public void cloneDead()
        {
            _numClones--;
            if (_numClones == 0)
            {
                Debug.Log("todos los clones muertos");
            }
        }

        /// <summary>
        /// Written by the original in attackWithClones and read in teleportWithClones.
        /// </summary>
        public int randomTPPoint
        {
            get
            {
                return _randomTPPoint;
            }
            set
            {
                _randomTPPoint = value;
            }
        }

        /// <summary>
        /// Masamba moves to the boss's parent so it stays in place when the boss moves; reset
        /// attaches it back.
        /// </summary>
        void showMasamba()
        {
            masamba.transform.parent = transform.parent;
            masamba.gameObject.SetActive(true);
            masamba.Play("Masamba_leaveBook", 0, 0);
            StartCoroutine(masambaEventsTimes());
        }

        /// <summary>
        /// After 1 s masamba goes idle and the level switches phase.
        /// </summary>
        IEnumerator masambaEventsTimes()
        {
            yield return new WaitForSeconds(1);
            masamba.Play("Idle", 0, 0);
            _levelCooper.changePhase();
        }

        void jumpToMasamba()
        {

        }

        /// <summary>
        /// True once killClone has run; the original reads it to skip dead clones.
        /// </summary>
        public bool cooperDead
        {
            get
            {
                return _cooperDead;
            }
        }
    }
}
