/*
 * Drives the player through a sliding-tower sequence in which jumps are timed against shrinking
 * on-screen prompts. Tutorial triggers open a jump window and start two coroutines: one fades in a
 * small key prompt and the other shrinks a large ring. Update forwards button presses to showJump.
 * showJump grades a press by the ring's colour and scale or, once enableFinalJump has been called,
 * launches the final physics jump. Animation-completion callbacks return the player to idle,
 * restart the level after a death, or tell the level the final jump has ended. Coroutines and the
 * pause handler slow and restore the time scale, and resetValues puts all of this state back to
 * its starting values.
 */
using UnityEngine;

using System;

using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class PlayerSlideTower : MonoBehaviour {

        /// <summary>
        /// APPEAR follows showAppear, and IDLE is the only state in which a press is accepted. JUMP
        /// lasts until a jump animation completes, and DEAD and FINAL_JUMP block jumps until
        /// resetValues sets NONE.
        /// </summary>
        enum PlayerStates {
            NONE,
            APPEAR,
            IDLE,
            JUMP,
            DEAD,
            FINAL_JUMP
        }

        PlayerStates _state;

        Control _control;

        Fade _fade;

        StateManager _animation;

        SliderTowerController _level;

        Rigidbody2D _rigidBody;

        /// <summary>
        /// Set by enableFinalJump; the next accepted press becomes the final jump, whatever the
        /// ring's colour.
        /// </summary>
        bool _finalJumpEnabled;

        /// <summary>
        /// True from the final jump until resetValues; while it is set, triggers are ignored,
        /// showDead does nothing and pausing stays disabled.
        /// </summary>
        bool _winTower;

        SpriteRenderer _tutorialSpot;
        SpriteRenderer _tutorialSpotBig;
        Vector3 _initTutorialSize;

        AtlasController _atlasController;

        TextMesh _stateJump;
    
        /// <summary>
        /// Starts at 1 and rises with every accepted press, whether it is rated perfect, good or
        /// bad, and with the final jump; resetValues puts it back to 1.
        /// </summary>
        public int contJump {
            get {
                return _contJump;
            }
        }

        //counter jump
        private int _contJump = 1;

        BoxCollider2D _collider2D;

        /// <summary>
        /// Time scale saved when the pause menu opens, so that closing the menu restores whatever
        /// slow motion was running.
        /// </summary>
        float _deltaTimeBackup;

        List<int> _buttonList;
        List<int> _buttonUsedList;
        int _tempButton;

        private WordEntitySounds _sound;

        /// <summary>
        /// True only between entering a tutorial trigger and the next accepted press or obstacle
        /// hit; showJump ignores presses while it is false.
        /// </summary>
        bool _isInCol;

        /// <summary>
        /// Children are found by index: child 0 holds the hit collider, 1 the small key prompt, 2
        /// the shrinking ring and 3 the rating text, so reordering the hierarchy breaks these
        /// lookups. The ring's starting scale is stored so that every new window shrinks from the
        /// same size.
        /// </summary>
        void Awake() {
            _sound = GetComponent<WordEntitySounds>();
        
            _animation = GetComponentInChildren<StateManager>();
            _animation.animationCompleted = animationCompletedHandler;

            _level = GetComponentInParent<SliderTowerController>();

            _rigidBody = GetComponent<Rigidbody2D>();

            _fade = Camera.main.GetComponent<Fade>();

            _collider2D = transform.GetChild(0).GetComponentInChildren<BoxCollider2D>();

            _tutorialSpot = transform.GetChild(1).GetComponent<SpriteRenderer>();
            _tutorialSpot.enabled = false;

            _tutorialSpotBig = transform.GetChild(2).GetComponent<SpriteRenderer>();
            _tutorialSpotBig.enabled = false;
            _initTutorialSize = _tutorialSpotBig.transform.localScale;

            _stateJump = transform.GetChild(3).GetComponent<TextMesh>();
            _stateJump.gameObject.SetActive(false);

            // The handler keeps the slowed time scale across pausing and resuming.
            MenuActions.PauseEvent += pauseMenuEvent;

            _buttonUsedList = new List<int>();
            _buttonList = new List<int>();

            _buttonList.Add(RewiredActions.Jump);
            _tempButton = RewiredActions.Jump;

        }

        /// <summary>
        /// _control exists only after Start, which Unity runs before the first Update, so Update
        /// can rely on it.
        /// </summary>
        void Start() {
            _atlasController = AtlasController.instance;
            _control = new Control();
        }

        /// <summary>
        /// Clears the USE_INFO_SAVED flag, resets the player, and cancels every running coroutine
        /// and pending Invoke, including the delayed rating hide and the vibration stop.
        /// </summary>
        public void finalize() {
            Debug.Log("<color=lime>ACA ES DONDE VA A CAMBIAR EL VALOR DEL USE!!!!!!!</color>");
            GlobalValues.set(ConstValues.USE_INFO_SAVED, false);
            resetValues();

            StopAllCoroutines();
            CancelInvoke();
        }

        void Update() {
            


            // Each frame, a down press of _tempButton calls showJump, and showJump decides whether
            // the press counts.
            _control.detectButtonDown(_tempButton,showJump);
        }

        /// <summary>
        /// The start animation and both normal jumps end in the idle loop, which reopens presses.
        /// The death animation restarts the level, and the final jump hands control to the level.
        /// </summary>
        private void animationCompletedHandler(string animationName) {
            switch(animationName)
            {
                case States.SLIDE_START_JUMP:
                    showIdle();
                    break;
                case States.SLIDE_JUMP_1:
                case States.SLIDE_JUMP_2:
                    showIdle();
                    break;
                case States.SLIDE_DEAD:
                    resetLevel();
                    break;
                case States.SLIDE_END_JUMP:
                    _level.endOfFinalJump();
                    break;
            }
        }

        void OnTriggerEnter2D(Collider2D collider) {
        
            // After the final jump the player can no longer die or open new windows.
            if (_winTower) {
                return;
            }
        
            // An obstacle closes any open window before the death starts.
            if (collider.tag == "Obstacle") {
                _isInCol = false;
                showDead();
            } else if (collider.tag == TagsAndLayers.TUTORIALJUMP) {

                // A tutorial trigger reached while dying does not open a window.
                if (_state == PlayerStates.DEAD)
                    return;

                if( !Control.iskeyboard ){
                    _tempButton = RewiredActions.Jump;
                } else {
                    _tempButton = RewiredActions.Jump;
                }

                // Opens the jump window and starts both prompts: the key image fades in while the
                // ring shrinks from its starting size.
                _isInCol = true;
                _tutorialSpot.enabled = true;
                _tutorialSpot.sprite=selectImage(_tempButton);

                StartCoroutine("FadeTo");
                _tutorialSpotBig.enabled = true;
                _tutorialSpotBig.color = Color.white;
                StartCoroutine("changeSizeTutorial");
            }
        }

        Sprite selectImage(int button) {
            Debug.Log("<color=red>se intenta colocar imagen </color>"+ button);
            switch (button){
                // These values are matched as raw ints against button ids; the Jump case is the
                // one this class actually produces.
                case 13:
                    return _atlasController.getKeySprite("Activate");
                
                case 2:
                    return _atlasController.getKeySprite("Throw");   
                
                case 3:
                    return _atlasController.getKeySprite("Actions"); 
                
                case RewiredActions.Jump:
                    return _atlasController.getKeySprite("Jump");
                
                default: 
                    Debug.Log("<color=red>Error al intentar colocar imagen </color>" + button);
                    break;
            }

            return null;
        }

        /// <summary>
        /// Fades the small prompt from transparent to opaque over half a second of scaled time, so
        /// slow motion lengthens it; at a time scale of 0.2 it takes about 2.5 real seconds.
        /// </summary>
        IEnumerator FadeTo()
        {
            _tutorialSpot.color = new Color(1f, 1f, 1f, 0);
            float alpha = _tutorialSpot.color.a;
            float t = 0;
            while (t < 1)
            {
                Color newColor = new Color(1f, 1f, 1f, Mathf.Lerp(alpha, 1, t));
                _tutorialSpot.color = newColor;
                yield return null;
                t += Time.deltaTime / 0.5f;
            }
        }

        /// <summary>
        /// Shrinks the ring by 0.05 per frame at 60 frames per scaled second, which is 3 scale
        /// units per scaled second, until it reaches 0.3. The ring is green while its x scale is
        /// between 0.45 and 1.2, and showJump grades against that colour. For example, crossing the
        /// green band takes 0.75 / 3 = 0.25 scaled seconds, which is 1.25 real seconds at a time
        /// scale of 0.2.
        /// </summary>
        IEnumerator changeSizeTutorial()
        {
            _tutorialSpotBig.transform.localScale = _initTutorialSize;

            while(_tutorialSpotBig.transform.localScale.x > 0.3f){
                // While time is frozen the coroutine only waits, so the ring neither shrinks nor
                // changes colour.
                if(Time.timeScale == 0) {
                    yield return new WaitForEndOfFrame();
                    continue;
                }


                if(_tutorialSpotBig.transform.localScale.x < 1.2f && _tutorialSpotBig.transform.localScale.x > 0.45f)                
                    _tutorialSpotBig.color = Color.green;
                else 
                    _tutorialSpotBig.color = Color.white;
                    
                _tutorialSpotBig.transform.localScale = new Vector3(_tutorialSpotBig.transform.localScale.x - 0.05f * Time.deltaTime *60, _tutorialSpotBig.transform.localScale.y - 0.05f* Time.deltaTime *60,_tutorialSpotBig.transform.localScale.z - 0.05f * Time.deltaTime *60 );

                yield return new WaitForEndOfFrame();
            }
            
            // Once the ring is below 0.3 it is white again, so a late press is rated bad.
            _tutorialSpotBig.color = Color.white;
        }

        public void enableFinalJump() {
            _finalJumpEnabled = true;
        }

        /// <summary>
        /// Re-enables the hit collider, hides any leftover rating, plays the start animation and
        /// slows time. The animation's completion callback then moves the player to idle.
        /// </summary>
        public void showAppear() {
            if (_state == PlayerStates.APPEAR)
                return;

            if (_collider2D != null)
                _collider2D.enabled = true;

            if (_stateJump != null)
                _stateJump.gameObject.SetActive(false);

            _animation.play(States.SLIDE_START_JUMP);
            _state = PlayerStates.APPEAR;

            StartCoroutine("appearSlowTime");
        }

        private void showIdle() {
            if (_state == PlayerStates.IDLE)
                return;

            _sound.play(WordEntityState.IDLE);

            _animation.play(States.SLIDE_LOOP);
            _state = PlayerStates.IDLE;

        }

        /// <summary>
        /// Accepts a press only inside an open window and while idle. It then closes the window and
        /// stops the ring where it is, so the ring's colour and scale can be graded.
        /// </summary>
        private void showJump(string parameter) {
        
            if(!_isInCol)
                return;

            if (_state != PlayerStates.IDLE)
                return;
                    
            _isInCol = false;
            StopCoroutine("changeSizeTutorial");
            
            // Final jump: disables pausing, makes the body dynamic, throws it up and forward with
            // a spin, slows time and starts the level's block fall. The end animation's callback
            // then calls the level's endOfFinalJump.
            if (_finalJumpEnabled) {

                _winTower = true;
                GlobalValues.set(ConstValues.CAN_PAUSE, false);

                _animation.play(States.SLIDE_END_JUMP);
                _state = PlayerStates.FINAL_JUMP;

                _rigidBody.isKinematic = false;
                _rigidBody.AddForce(new Vector2(20000, 20000));
                _rigidBody.angularVelocity = -30;
                StartCoroutine("jumpEndSlowTime");
                _level.startBlocksFall();

            } else if(_tutorialSpotBig.color == Color.green) {
                Debug.Log("<color=yellow> Entro cuando estaba en color verde </color>");

                // A green ring scaled between 0.6 and 0.8 is rated perfect and the rest of the
                // green band good; for example, 0.7 is perfect and 1.0 is good. Both outcomes hide
                // the text and re-enable the collider 1.5 seconds later.
                if(_tutorialSpotBig.transform.localScale.x < 0.8f && _tutorialSpotBig.transform.localScale.x > 0.6f){
                    _stateJump.text = (string)GameController.locationExtraNode["SlideTowerStatus"]["perfect"];
                    Invoke("hideStateJump", 1.5f);
                    _stateJump.gameObject.SetActive(true);
       
                    StartCoroutine("animStatJump");
                }
                else{
                    _stateJump.text = (string)GameController.locationExtraNode["SlideTowerStatus"]["good"];
                    Invoke("hideStateJump", 1.5f);
                    _stateJump.gameObject.SetActive(true);
       
                    StartCoroutine("animStatJump");
                }

                if (UnityEngine.Random.Range(0, 2) == 0) {
                    _animation.play(States.SLIDE_JUMP_1);
                } else {
                    _animation.play(States.SLIDE_JUMP_2);
                }
            
                // The collider stays off during the jump, so obstacles cannot kill the player
                // until hideStateJump turns it back on.
                _state = PlayerStates.JUMP;
                _collider2D.enabled = false;

            } else { 
                // A bad press only shows the rating: no jump animation plays and the state stays
                // idle, but the window is already closed.
                _stateJump.text = (string)GameController.locationExtraNode["SlideTowerStatus"]["bad"];
                Invoke("hideStateJump", 1.5f);
                _stateJump.gameObject.SetActive(true);
       
                StartCoroutine("animStatJump");
            }

            _sound.play(WordEntityState.JUMPING);
        
            _contJump++;

            _tutorialSpot.enabled = false;
            _tutorialSpotBig.enabled = false;

        }
    
        /// <summary>
        /// Grows the rating text from 0.05 to past 0.175 and shrinks it back to 0.1, changing it by
        /// 0.01 per rendered frame. Its length therefore depends on the frame count, not on the
        /// time scale.
        /// </summary>
        IEnumerator animStatJump(){
        
            _stateJump.transform.localScale = new Vector3(0.05f,0.05f,0.05f);

            while(_stateJump.transform.localScale.x < 0.175f){
                _stateJump.transform.localScale = new Vector3(_stateJump.transform.localScale.x + 0.01f,_stateJump.transform.localScale.y + 0.01f,_stateJump.transform.localScale.z + 0.01f);
                yield return new WaitForEndOfFrame();
            }

            while(_stateJump.transform.localScale.x > 0.1f ){
                _stateJump.transform.localScale = new Vector3(_stateJump.transform.localScale.x - 0.01f,_stateJump.transform.localScale.y - 0.01f,_stateJump.transform.localScale.z - 0.01f);
                yield return new WaitForEndOfFrame();
            }
    }

        /// <summary>
        /// Also re-enables the collider that a good or perfect jump turned off.
        /// </summary>
        void hideStateJump() {
            _stateJump.gameObject.SetActive(false);
            _collider2D.enabled = true;
        }
    
        /// <summary>
        /// Runs at most once per life and never after the final jump. It records the death, plays
        /// the death animation (whose completion restarts the level), hides and rewinds the ring,
        /// and fades the screen.
        /// </summary>
        private void showDead() {
            if (_state == PlayerStates.DEAD)
                return;

            if (_winTower)
                return;

            _sound.play(WordEntityState.DYING);
       
            GeneralInformation.instance.diePlayer();
            
            GameController.instance.gameStatsPlusValueDeath();

            _animation.play(States.SLIDE_DEAD);
            _state = PlayerStates.DEAD;

            _tutorialSpot.enabled = false;
            _tutorialSpotBig.enabled = false;
            _tutorialSpotBig.transform.localScale = _initTutorialSize;

            _fade.startFadeOutIn(1.4f, 10, 0, 10);
        
            Invoke("stopVibration", 1f);
        }
    
        void stopVibration(){
            _control.stopVibration();
        }

        /// <summary>
        /// Drops time to 0.3 and eases it toward 0.2 until it reaches 0.21, then eases it back
        /// toward 1 and snaps to 1 at 0.98. Each step closes 5 × deltaTime of the gap, and
        /// deltaTime is itself scaled. At 0.3 and 60 fps, the first step is 5 × 0.005 × 0.1 =
        /// 0.0025.
        /// </summary>
        IEnumerator appearSlowTime() {
            WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

            Time.timeScale = 0.3f;
            while (Time.timeScale > 0.21) {

                // Waits out the pause menu without touching the time scale, which pauseMenuEvent
                // restores when the menu closes.
                while (MenuActions.isPause) {
                    yield return waitEndOfFrame;
                }

                // Clamps back to 0.3 if anything raised the time scale during this phase, such as
                // a resume restoring a higher saved value.
                if (Time.timeScale > 0.3f) {
                    Time.timeScale = 0.3f;
                }

                Time.timeScale = Mathf.Lerp(Time.timeScale, 0.2f, 5 * Time.deltaTime);
                yield return waitEndOfFrame;
            }

            while (Time.timeScale < 0.98) {
                while (MenuActions.isPause) {
                    yield return waitEndOfFrame;
                }

                Time.timeScale = Mathf.Lerp(Time.timeScale, 1f, 5 * Time.deltaTime);
                yield return waitEndOfFrame;
            }

            Time.timeScale = 1;
        }

        /// <summary>
        /// Eases time toward 0.2 over 167 passes made while unpaused, then fixes it at 0.2 and
        /// leaves it there; paused passes do not count.
        /// </summary>
        IEnumerator jumpEndSlowTime() {
            WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();

            int count = 0;
            while (count < 167) {
                
                if(!MenuActions.isPause)
                {
                    count++;
                    Time.timeScale = Mathf.Lerp(Time.timeScale, 0.2f, 5 * Time.deltaTime);
                    yield return waitEndOfFrame;
                }

                yield return waitEndOfFrame;
            }
           
            Time.timeScale = 0.2f;
            yield return new WaitForSeconds(3);
        }

        /// <summary>
        /// Saves the time scale when the menu opens and puts it back when the menu closes, so slow
        /// motion resumes at the same speed.
        /// </summary>
        void pauseMenuEvent(bool isOpen) {
            Debug.Log("<color=purple>pauseMenuEvent: " + isOpen + " - deltaTime: " + Time.timeScale + "</color>");
            if (isOpen) {
                _deltaTimeBackup = Time.timeScale;
            } else {
                Time.timeScale = _deltaTimeBackup;
            }
        }

        /// <summary>
        /// Called when the death animation finishes; clears the player's state before the level
        /// restarts.
        /// </summary>
        public void resetLevel() {
            resetValues();
            _level.restartLevel();
        }

        /// <summary>
        /// Returns the body to a still, kinematic state with the starting tilt of 315 degrees, and
        /// re-enables pausing only if the final jump had disabled it. The prompts are hidden and
        /// the ring rewound, so the next window starts fresh.
        /// </summary>
        public void resetValues() {
            stopVibration();
            _state = PlayerStates.NONE;
            _rigidBody.isKinematic = true;
            _rigidBody.velocity = Vector2.zero;
            _rigidBody.angularVelocity = 0;
            transform.eulerAngles = new Vector3(0, 0, 315);
            _finalJumpEnabled = false;
            if (_winTower) {
                _winTower = false;
                GlobalValues.set(ConstValues.CAN_PAUSE, true);
            }
            _tutorialSpot.enabled = false;
            _tutorialSpotBig.enabled = false;
            _tutorialSpotBig.transform.localScale = _initTutorialSize;
            _isInCol = false;
            _contJump = 1;
            _buttonUsedList.Clear();
            _buttonList.Clear();

            _buttonList.Add(RewiredActions.Jump);
        }
    }
}
