/*
 * Runs a boss that walks from one word object to another, plays animations and reacts to the
 * player. _currentWord holds the word it last reached and _nextWord holds its target. When the two
 * differ and the boss is not down, running or stopped, Update calls goNextWord. startMovingToPoint
 * then runs the start action, walks horizontally until it passes the target, records the arrival
 * and runs the end action. Animation callbacks move the fight along: when "down" completes,
 * eventEndDown picks the next target. Other objects steer the boss through forceNextWord,
 * goReorder, burnWithTorch and the setters. Start must run before reset does anything.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class Witter : Boss
    {
        public int initHealth;
        public float speed;
        public Word[] words;
        public Transform initPos;
        public Grypholw grypholw;
        public GameObject inkStain;
        public GameObject ray;
        public GameObject fire;
        

        private LevelWitterBoss _levelWitter;
        /// <summary>
        /// The boss walks only while these two differ. Writing NONE into _currentWord forces a new
        /// walk even toward the word it already reached.
        /// </summary>
        private WordsWitter _currentWord;
        private WordsWitter _nextWord;
        private Animator _animator;
        private Rigidbody2D _rigiBody;
        private AnimationEventsController _animationController;
        private Coroutine _coroutineMoveToPoint;
        private Coroutine _coroutineChangeGotNextWord;
        /// <summary>
        /// These run at the start and the end of each walk. The boss phases swap them, for example
        /// to showRunBurn for a burning walk or to checkItemPlayer for a steal.
        /// </summary>
        private Action _startMovementAction;
        private Action _endMovementAction;
        private float _distWitterWord;
        /// <summary>
        /// waitForce waits for this flag. The "specialDownFast" trigger and eventEndDown set it;
        /// waitForce and showSpecialDownFast clear it.
        /// </summary>
        private bool _canForceNextWord;
        private bool _goToReorder;
        private bool _wordsOrdered;
        private bool _isRun;
        private bool _firstPhase;
        private bool _secondPhase;
        private bool _stopMove;
        /// <summary>
        /// Lets Update begin a steal while the player holds an item. checkItemPlayer and the
        /// "downInk" trigger set it; blockSteal and burnWithTorch clear it.
        /// </summary>
        private bool _canCheckItemPlayer;
        private bool _stealingWord;
        private WordEntitySounds _sounds;


        private void Start()
        {
            _levelWitter = GetComponentInParent<LevelWitterBoss>();
            _animator = GetComponentInChildren<Animator>();
            _rigiBody = GetComponent<Rigidbody2D>();
            _animationController = _animator.GetComponent<AnimationEventsController>();
            // The animator's AnimationEventsController calls back into the two handlers below, so
            // animation events drive most changes of state.
            _animationController.initialize(animationCompletedEvent, animationTriggerEvent);
            _sounds = GetComponent<WordEntitySounds>();

            reset();
        }

        public void firstMovement()
        {
            _nextWord = WordsWitter.BOOKSHELVES;
        }

        public void reset()
        {
            Debug.Log("reset");
            // _animator is assigned only in Start, so a reset before Start does nothing. Start
            // then calls reset itself.
            if (_animator == null)
            {
                return;
            }

            // Without this, a pending showDown, moveSmash, waitForce or delayNextWord could fire
            // after the reset and change the target.
            StopAllCoroutines();
            CancelInvoke();
            transform.position = initPos.position;
            _firstPhase = true;
            _secondPhase = false;
            _isRun = false;
            _isDown = false;
            _animator.Play("Witter_idleB");
            _rigiBody.isKinematic = true;
            _wordsOrdered = true;

            _indexCurrentItem = 0;
            // Both words become NONE, so Update stays still until firstMovement or savePoint sets
            // a target.
            _currentWord = WordsWitter.NONE;
            _nextWord = _currentWord;
            _startMovementAction = showRun;
            _endMovementAction = showDown;
            _stopMove = false;
            _stealingWord = false;
            inkStain.SetActive(false);
            _animator.speed = 1;
            fire.SetActive(false);
        }

        public void savePoint()
        {
            Debug.Log("savePoint");
            // Arrival at STEAL enables the item check instead of playing the down animation.
            _nextWord = WordsWitter.STEAL;
            _endMovementAction = checkItemPlayer;
        }

        private void animationTriggerEvent(string animationName, int triggerIndex)
        {
            switch (animationName)
            {
                case "down":
                    takeItem();
                    break;
                case "downInk":
                    inkStain.SetActive(false);
                    _canCheckItemPlayer = true;
                    break;
                case "specialDown":
                    takeItem();
                    // Turning the ray off before turning it on re-runs its enable callbacks even
                    // if a previous ray is still active.
                    deactiveRay();
                    ray.SetActive(true);
                    break;
                    case "specialDownFast":
                    deactiveRay();
                    ray.SetActive(true);
                    // This releases a forceNextWord(WordsWitter) call that is waiting in
                    // waitForce.
                    _canForceNextWord = true;
                    break;
                default:
                    return;
            }
        }

        private void animationCompletedEvent(string animationName)
        {
            Debug.Log("Witter completedEvent " + animationName);
            switch (animationName)
            {
                case "appear":
                    firstMovement();
                    break;
                case "damage":
                    showIdle();
                    break;
                case "down":
                    showIdle();
                    // The idle animation plays before eventEndDown picks the next word.
                    // eventEndDown may then set a target that Update follows on the next frame.
                    eventEndDown();
                    break;
                case "start_waitGuts":
                    _animator.Play("Witter_waitGuts");
                    break;
                case "dying_guts":
                    _sounds.play(WordEntityState.TAUNT, 2);
                    _animator.Play("Witter_WaitGutsLoop");
                    break;
                case "fallend":
                    showIdle();
                    // After the landing, the boss rests for one second, then moveSmash clears
                    // _stopMove and aims it at SMASH.
                    Invoke("moveSmash", 1f);
                    break;
                case "laught":
                    showIdle();
                    break;
                case "specialDown":
                    // changeAnimationSpeed may have changed the speed for the golden animations.
                    // Setting it back to 1 here keeps later animations at normal speed.
                    _animator.speed = 1;
                    showIdle();
                    break;
                case "specialDownFast":
                    _animator.speed = 1;
                    showIdle();
                    break;
                default:
                    return;
            }
        }

        private void deactiveRay()
        {
            ray.SetActive(false);
        }

        private void Update()
        {
            // A steal is scheduled only in phase 1, while the player holds an item, checking is
            // allowed and the boss is not down. Setting _stealingWord at once keeps Update from
            // scheduling it again on each frame of the 0.5 s delay.
            if (_levelWitter.phase == 1 && _levelWitter.player.currentHandItem != null && !_stealingWord && _canCheckItemPlayer && !_isDown)
            {
                Debug.Log("Steal word");
                _stealingWord = true;
                Invoke("showDown", 0.5f);
            }

            // _isRun stays true for the whole walk, so only one movement coroutine runs at a time.
            if (_isDown || _currentWord == _nextWord || _isRun || _stopMove)
            {
                return;
            }

            goNextWord();
        }

        public void goNextWord()
        {
            Debug.Log("goNextWord: " + _nextWord);
            // The enum value minus one indexes words, so _nextWord must lie between 1 and
            // words.Length. The boss flips when the target is on the side it is not facing: at x
            // 10 facing right, a target at x 4 turns it left.
            if (transform.position.x > words[(int) _nextWord - 1].transform.position.x && !_isLeft ||
                transform.position.x < words[(int) _nextWord - 1].transform.position.x && _isLeft)
            {
                setFlip();
            }
            _coroutineMoveToPoint = StartCoroutine(startMovingToPoint(words[(int) _nextWord - 1].transform));
        }

        public override void setFlip()
        {
            // _isLeft is toggled together with the scale, so the facing flag always matches the
            // sign of the sprite.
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

        IEnumerator startMovingToPoint(Transform wordTransform)
        {
            // The loops below need _isRun, which showRun or showRunBurn sets. If the start action
            // is null and the boss is not running, the walk ends at once.
            if (_startMovementAction != null)
            {
                _startMovementAction();
            }

            if (_isLeft)
            {
                while (transform.position.x > wordTransform.position.x && _isRun)
                {
                    // While time is paused, the boss only waits a frame.
                    if (Time.timeScale == 0)
                    {
                        yield return new WaitForEndOfFrame();
                    }
                    else
                    {
                        // Translate in self space applies rotation, not scale, so the flipped
                        // scale does not reverse the step and the sign picks the direction. With
                        // speed 200 and a deltaTime of 0.02, each frame moves 4 units, so the boss
                        // can pass the target by up to one step.
                        transform.Translate(new Vector3(Time.deltaTime * -speed, 0, 0));
                        yield return new WaitForEndOfFrame();
                    }
                }
            }
            else
            {
                while (transform.position.x < wordTransform.position.x && _isRun)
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

            // The arrival is recorded before the end action runs, so Update stays still unless the
            // end action or a later event sets a new target.
            _currentWord = _nextWord;

            if (_endMovementAction != null)
            {
                _endMovementAction();
            }
        }

        public void forceNextWord(string wordWitter)
        {
            Debug.Log("forceNextWord: " + wordWitter);
            // This drops any delayed showDown. Stopping the walk skips its end action and clears
            // _isRun, so Update walks to the parsed word on the next frame.
            CancelInvoke();
            stopCoroutineMoving();
            _currentWord = WordsWitter.NONE;
            // Enum.Parse throws ArgumentException for a name that is not a WordsWitter member.
            _nextWord = (WordsWitter) Enum.Parse(typeof(WordsWitter), wordWitter);
        }
        
        public void forceNextWord(WordsWitter wordWitter)
        {
            Debug.Log("forceNextWord: " + wordWitter);
            StartCoroutine(waitForce(wordWitter));
        }

        /// <summary>
        /// This polls once per frame until _canForceNextWord is set and then consumes the flag, so
        /// each pending force uses up one permission. A reset stops it, and the force is then lost.
        /// </summary>
        IEnumerator waitForce(WordsWitter wordWitter)
        {
            while (!_canForceNextWord)
            {
                yield return new WaitForEndOfFrame();
            }

            Debug.Log("------> waitForce");
            _canForceNextWord = false;
            
            CancelInvoke();
            stopCoroutineMoving();
            _currentWord = WordsWitter.NONE;
            _nextWord = wordWitter;
        }

        public void setCheckItemForced()
        {
            _endMovementAction = checkItemPlayer;
        }

        public void setCheckDownForced()
        {
            _endMovementAction = showDown;
        }
        
        private void eventEndDown()
        {
            // _nextWord normally still equals the word just reached, so each case decides what
            // follows that word.
            if (_firstPhase)
            {
                Debug.Log("_nextWord: " + _nextWord);
                _canForceNextWord = true;
                switch (_nextWord)
                {
                    case WordsWitter.REORDER:
                        if (!_wordsOrdered)
                        {
                            // While the words are out of order, no new target is set, and the boss
                            // idles at REORDER.
                            return;
                        }

                        // With the gryphons gone, the boss returns to the bookshelves; otherwise
                        // it walks to them and only idles on arrival.
                        if (!_levelWitter.grypholw.gameObject.activeSelf)
                        {
                            _nextWord = WordsWitter.BOOKSHELVES;
                            _indexCurrentItem = 1;
                        }
                        else
                        {
                            _nextWord = WordsWitter.GRYPHONS;
                            _endMovementAction = showIdle;
                        }

                        break;
                    case WordsWitter.BOOKSHELVES:
                        if (_goToReorder)
                        {
                            _goToReorder = false;
                            _nextWord = WordsWitter.REORDER;
                        }
                        else
                        {
                            Debug.Log("repeat showDown");
                            _indexCurrentItem = 1;
                            // Without a reorder request, the boss repeats its down at the
                            // bookshelves every 6 s. goReorder stops the cycle through
                            // CancelInvoke.
                            Invoke("showDown", 6f);
                        }

                        break;
                    case WordsWitter.GRYPHONS:
                        _indexCurrentItem = 0;
                        if (!_wordsOrdered && _levelWitter.grypholw.gameObject.activeSelf)
                        {
                            _nextWord = WordsWitter.REORDER;
                        }

                        break;
                    case WordsWitter.SMASH:
                        // Eighteen seconds later the target becomes STEAL, and reaching it enables
                        // the item check instead of a down.
                        StartCoroutine(delayNextWord(18, WordsWitter.STEAL));
                        _endMovementAction = checkItemPlayer;
                        break;
                    case WordsWitter.BOOK:
                        break;
                    case WordsWitter.STEAL:
                        break;
                    case WordsWitter.BURNING:
                        // Reaching BURNING ends the burning walk: the normal run and special-down
                        // actions are restored, the fire is put out, and MANUSCRIPTS follows after
                        // 10 s.
                        _startMovementAction = showRun;
                        _endMovementAction = showSpecialDown;
                        showIdle();
                        fire.SetActive(false);
                        _levelWitter.fireOil.SetActive(false);
                        StartCoroutine(delayNextWord(10, WordsWitter.MANUSCRIPTS));
                        break;
                    case WordsWitter.MANUSCRIPTS:
                        break;
                    case WordsWitter.CAGE:
                        break;
                }
            }
        }

        public IEnumerator delayNextWord(float time, WordsWitter word)
        {
            yield return new WaitForSeconds(time);
            // This only sets the target. Update starts the walk once the boss is neither down nor
            // running.
            _nextWord = word;
        }
        private void stopCoroutineMoving()
        {
            Debug.Log("Witter stopCorroutineMoving");
            if (_coroutineMoveToPoint != null)
            {
                StopCoroutine(_coroutineMoveToPoint);
                _coroutineMoveToPoint = null;
            }

            _isRun = false;
        }

        private void showRun()
        {
            // This guard keeps the walk animation from restarting when a walk begins while the
            // boss is already running.
            if (_isRun)
            {
                return;
            }

            Debug.Log("Witter showRun");
            _isDown = false;
            _isRun = true;
            _animator.Play("Witter_walkA");
        }
        
        private void showRunBurn()
        {
            if (_isRun)
            {
                return;
            }

            Debug.Log("Witter showRun Burn");
            _isDown = false;
            _isRun = true;
            fire.SetActive(true);
            
            _animator.Play("Witter_burning");
            _sounds.play(WordEntityState.HURT, 0);
        }

        public override void showIdle()
        {
            Debug.Log("Witter showIdle");
            _isDown = false;
            _isRun = false;
            _animator.Play("Witter_idleA");
        }

        public override void showDown()
        {
            Debug.Log("Witter showDown");
            // _isDown keeps Update from walking or starting a steal until the "down" animation
            // completes and showIdle clears it.
            _isDown = true;
            stopCoroutineMoving();
            _animator.Play("Witter_wordActivation");
        }

        public void showSpecialDown()
        {
            _isDown = true;
            stopCoroutineMoving();
            _animator.Play("Witter_goldenactive");
        }
        
        public void showSpecialDownFast()
        {
            _isDown = true;
            stopCoroutineMoving();
            // A pending waitForce now has to wait for this animation's "specialDownFast" trigger.
            _canForceNextWord = false;
            _animator.Play("Witter_goldenactiveshort");
        }

        public void showDownInk()
        {
            _isDown = true;
            stopCoroutineMoving();
            _animator.Play("Witter_dyingGriphowl3");
        }

        public void showAttackGrypholw()
        {
            _isDown = false;
            _animator.Play("Witter_dyingGuts2");
            _sounds.play(WordEntityState.TAUNT, 3);
            transform.position += new Vector3(-100, 50, 0);
        }

        public void showLaught()
        {
            _animator.Play("Witter_laugh");
        }

        public void isWordsOrdered(bool change)
        {
            _wordsOrdered = change;
        }

        public void changeAnimationSpeed(float speed)
        {
            _animator.speed = speed;
        }

        public void goReorder()
        {
            Debug.Log("goReorder _nextWord: " + _nextWord);
            // The request is ignored while the boss heads to SMASH or is stopped. Otherwise it
            // marks the words as disordered and cancels pending Invokes, such as the repeated
            // bookshelf down, even in the gryphon case below.
            if (_nextWord == WordsWitter.SMASH || _stopMove)
            {
                return;
            }

            _wordsOrdered = false;
            CancelInvoke();

            if (_nextWord == WordsWitter.GRYPHONS && !_levelWitter.grypholw.gameObject.activeSelf)
            {
                return;
            }

            stopCoroutineMoving();
            _endMovementAction = showDown;
            _currentWord = WordsWitter.NONE;
            // The boss then walks to REORDER and plays the down animation on arrival, and
            // eventEndDown resumes from there.
            _nextWord = WordsWitter.REORDER;
        }

        public void setEndMovementAction(Action action)
        {
            _endMovementAction = action;
        }

        public void stopByGuts()
        {
            Debug.Log("stopByGuts");
            stopCoroutineMoving();
            // _stopMove blocks all walking in Update until moveSmash clears it.
            _stopMove = true;
            _animator.Play("Witter_StartWaitGuts");
            _sounds.play(WordEntityState.TAUNT, 0);
        }

        public void showGuts()
        {
            _sounds.play(WordEntityState.TAUNT, 1);
            _animator.Play("Witter_dyingGuts");
            grypholw.attackWitter();
        }

        public void showReleaseGrypholw()
        {
            _animator.Play("Witter_dyingGriphowl2");
            _sounds.play(WordEntityState.TAUNT, 4);
            // The boss rises 400 units at speed 400. grypholwFallDown then drops it 450 units at
            // speed 700, and smash runs on landing.
            _coroutineMoveToPoint = StartCoroutine(moveFromTo(transform.position,
                new Vector3(transform.position.x, transform.position.y + 400f, transform.position.z), 400f,
                grypholwFallDown));
        }

        private void grypholwFallDown()
        {
            getDown();

            _coroutineMoveToPoint = StartCoroutine(moveFromTo(transform.position,
                new Vector3(transform.position.x, transform.position.y - 450f, transform.position.z), 700, smash));
        }

        IEnumerator moveFromTo(Vector3 posStart, Vector3 posEnd, float speed, Action endAction = null)
        {
            Debug.Log("start Movement Grypholw");
            transform.position = posStart;
            // t advances by the share of the distance covered in one fixed step. For 400 units at
            // speed 400 with a fixedDeltaTime of 0.02, the step is 0.02, so the move takes about
            // 50 fixed steps, or one second. speed must be positive for t to grow. A zero distance
            // gives an infinite step, and Lerp clamps it to the end point.
            float step = (speed / (posStart - posEnd).magnitude) * Time.fixedDeltaTime;
            float t = 0;
            while (t <= 1.0f)
            {
                t += step;
                transform.position = Vector3.Lerp(posStart, posEnd, t);
                yield return new WaitForFixedUpdate();
            }

            transform.position = posEnd;
            if (endAction != null)
            {
                endAction();
            }

            Debug.Log("Stop Movement Grypholw");
        }

        private void getDown()
        {
            Debug.Log("getDown");
            _animator.Play("Witter_dyingGriphowl");
        }


        private void smash()
        {
            // When "fallend" completes, moveSmash runs one second later, and showDown plays on
            // arrival at SMASH.
            _animator.Play("Witter_fallend");
            _endMovementAction = showDown;
        }

        private void moveSmash()
        {
            _nextWord = WordsWitter.SMASH;
            _stopMove = false;
        }

        public void showJump()
        {
            // Layer 0 at normalized time 0 restarts the jump even if it is already playing.
            // Gravity is enabled 0.6 s later, and reachFloor makes the body kinematic again.
            _animator.Play("Witter_jump", 0, 0);
            Invoke("falseKinematic", 0.6f);
        }

        void falseKinematic()
        {
            _rigiBody.isKinematic = false;
        }

        public void reachFloor(Vector3 pos)
        {
            _rigiBody.isKinematic = true;
            _rigiBody.velocity = Vector2.zero;
            transform.position = pos;
            
            showIdle();
        }

        private void checkItemPlayer()
        {
            Debug.Log("checkItemPlayer");
            // This lets Update schedule a steal the next time the player holds an item.
            _canCheckItemPlayer = true;
            showIdle();
        }

        public void blockSteal()
        {
            Debug.Log("blockSteal");
            _animator.Play("Witter_alert");
            Invoke("showIdle", 1.2f);
            inkStain.SetActive(true);
            inkStain.GetComponent<IndependentSound>().initSound();
            _canCheckItemPlayer = false;
            // Five seconds later showDownInk plays. Its "downInk" trigger hides the stain and
            // turns item checking back on.
            Invoke("showDownInk", 5f);
        }

        public void changeStealingWord(bool steal)
        {
            Debug.Log("_stealingWord: " + steal);
            // Setting this back to false lets Update schedule another steal.
            _stealingWord = steal;
        }

        public void burnWithTorch()
        {
            Debug.Log("burnWithTorch");
            _canCheckItemPlayer = false;
            // The next walk uses the burning start action and ends in a down. eventEndDown's
            // BURNING case then restores the normal actions.
            _nextWord = WordsWitter.BURNING;
            _startMovementAction = showRunBurn;
            _endMovementAction = showDown;
            
        }

        public bool canForceNextWord
        {
            get { return _canForceNextWord; }
            set { _canForceNextWord = value; }
        }
    }
}
