/*
 * Drives a runner-level enemy that slides into place, plays animations, takes damage from fire
 * projectiles and obstacles, moves through five phases as its health falls, and dies by falling
 * until it lands on the floor. Awake wires the animator and collider callbacks once, and
 * initialize resets everything for each run and starts the entry slide. Damage flows from
 * defenseCollisionHandler into startDamage, which tints the sprite, starts a phase transition or
 * starts dying. The _state field decides which of these can happen next. Animation completion
 * callbacks hand control back to showRun.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using LorriFen.Galdano;

public class IceBearRunner : MonoBehaviour {

    [SerializeField] private string _nameLocation = "Murdock The Revenant";
    public enum Fase { ONE,TWO,THREE,FOUR,FIVE}
    private enum State {IDLE,RUN,DAMAGE,TRANSITION,DYING}
    /// <summary>
    /// Only moves forward, one step per accepted hit, until initialize sets it back to ONE.
    /// </summary>
    private Fase _currentFace;
    /// <summary>
    /// Gates input: startDamage ignores hits in TRANSITION and DYING, and showRun ignores calls in
    /// RUN and DYING.
    /// </summary>
    private State _state;

    private Animator _bearAnimator;

    [SerializeField] private MurdockRunner _murdock;
    [SerializeField] private ColliderEventsController _defenseCollider;

    [SerializeField] private int _health;

    private RunnerLevelController _level;

    private AnimationEventsController _animationEventsController;
    
    [SerializeField] private SpriteRenderer _spriteRenderer;
    [SerializeField] private Color _damageColor;

    [SerializeField] private IceBearParticlesRunner _bearParticles;
    [SerializeField] private ColliderEventsController _icebergDetector;

    private Rigidbody2D _body;
    private Collider2D _collider;

    [SerializeField] private GenericSlideBar _lifeBar;
    [SerializeField] private ChangeColorWord _nameLifeBar;

    private float _dyingSpeed;
    /// <summary>
    /// The serialized health is captured in Awake so initialize can restore it after a run has
    /// drained _health.
    /// </summary>
    private int _initialHealth;
    private int _tempSoundIndex;
    private Vector3 _initialPosition;
    //sonidos
    [SerializeField] private AudioSource _audioSourceHurt;
    [SerializeField] private AudioClip _audioAppear;
    [SerializeField] private AudioClip _audioDying;
    [SerializeField] private AudioSource _audioSourceIceBerg;
    private AudioSource _audioSource;

    /// <summary>
    /// Raised when the phase changes to TWO or FOUR.
    /// </summary>
    public Action levelTextTransformationHandler;

    /// <summary>
    /// Pools that playSoundByEvent picks from at random; each must be non-empty, because
    /// Random.Range(0, 0) returns 0 and indexing an empty list throws.
    /// </summary>
    public List<AudioClip> soundRun,soundHurtPhase1_2,soundHurtPhase3,soundHurtPhase4,soundHurtPhase5;

    private HUDAmmoRunner _hudAmmo;
    
    void Awake () {

        _bearAnimator = GetComponentInChildren<Animator>();
        _animationEventsController = _bearAnimator.GetComponent<AnimationEventsController>();
        _animationEventsController.initialize(animationCompleted,animationTrigger);

        _defenseCollider.triggerEventHandler = defenseCollisionHandler;
        _icebergDetector.triggerEventHandler = icebergCollisionHandler;

        // Replaces the prefab reference with a scene copy, so later finalize and initialize calls
        // act on that copy, which stays hidden until death.
        _bearParticles = Instantiate<IceBearParticlesRunner>(_bearParticles);
        _bearParticles.gameObject.SetActive(false);

        _body = GetComponent<Rigidbody2D>();
        _collider = GetComponent<Collider2D>();
        // The body collider stays off until the dying animation's trigger, so OnCollisionEnter2D
        // can only fire during the fall.
        _collider.enabled = false;

        _initialHealth = _health;
        _initialPosition = transform.position;

        _audioSource = GetComponent<AudioSource>();
        _audioSourceIceBerg = _icebergDetector.GetComponent<AudioSource>();

    }
    public void initialize(RunnerLevelController level){
        _level = level;

        _health = _initialHealth;
        _currentFace = Fase.ONE;
        _spriteRenderer.material.color = Color.white;

        _state = State.IDLE;

        transform.position = _initialPosition;

        // startDying makes the body dynamic and pushes it, so a reset must make it kinematic and
        // motionless again.
        _body.velocity = Vector3.zero;
        _body.angularVelocity = 0f;
        _body.isKinematic = true;

        _collider.enabled = false;


        showIceBearRunner(false);
        GetComponent<IndependentSound>().initSound();

        _audioSourceHurt.GetComponent<IndependentSound>().initSound();
  
        // enableDyingParticles deactivates this object at death, and Unity will not start a
        // coroutine on an inactive object.
        if (!(gameObject.activeInHierarchy)){
            gameObject.SetActive(true);
        }
        _nameLifeBar.FontColor = _level.GetComponent<WordsLevel>().textSetup.fontColor;
        _nameLifeBar.init(_nameLocation,_health,null);
		StartCoroutine("appearMovement");
    }
    public void showAppear(){
        _bearAnimator.Play("MurdockBear_appear");

        _audioSource.clip = _audioAppear; 
        _audioSource.Play();
    }
    public void showIceBearRunner(bool show){
        _bearAnimator.gameObject.SetActive(show);
        _nameLifeBar.gameObject.SetActive(show);
    }
    public void beginAppearMovement(){
        StartCoroutine("appearMovement");
    }
    /// <summary>
    /// Stops the particle copy and drops any pending showRun or restoreTint calls and the entry
    /// slide, so none of them fires later.
    /// </summary>
    public void finalize(){
        _bearParticles.finalize();
        CancelInvoke();
        StopAllCoroutines();
    }
    /// <summary>
    /// Starts 60 units left of the stored local position and moves by the negated floor speed each
    /// frame until x reaches it, then snaps there to remove any overshoot; for example, from x 0 it
    /// starts at -60 and ends at exactly 0.
    /// </summary>
    private IEnumerator appearMovement() {
        var finalPosition = transform.localPosition;
        transform.localPosition += -60f*Vector3.right;
        while(transform.localPosition.x < finalPosition.x){
            transform.Translate(-_level.floorSpeed*Time.deltaTime,0f,0f);
            yield return new WaitForEndOfFrame();
        }
        transform.localPosition = finalPosition;
    }
    /// <summary>
    /// "fase" ends a phase transition, so running resumes; "appear" ends the entry, after which the
    /// bear idles for 2 seconds before running.
    /// </summary>
    private void animationCompleted(string animationName){
        if(animationName == "fase"){
            showRun();
        }
        if(animationName == "appear"){
            showIdle();
            Invoke("showRun",2f);
        }
    }
    private void animationTrigger(string animationName, int triggerId){
        if(animationName == "dying"){
            // Enabling the body collider here lets the falling body report its landing to
            // OnCollisionEnter2D.
            _collider.enabled = true;
        }
    }
    /// <summary>
    /// Only entering contacts count: a projectile does 1 damage only when its parent's Arrow2D
    /// carries FIRE, and an obstacle does 10.
    /// </summary>
    private void defenseCollisionHandler(bool isTrigger, bool onEnter, GameObject hitObject,int colliderId){

        if(!onEnter){
            return;
        }

        if(hitObject.tag == "Projectile"){
            var arrow = hitObject.transform.parent.GetComponent<Arrow2D>();
            if(arrow.elementalAttackStrength.Contains(WordEntity.Element.FIRE)){
                _murdock.soundHurt(WordEntityState.HURT);
                startDamage();
            }
        }else if(hitObject.tag == "Obstacle"){
            _murdock.soundHurt(WordEntityState.HURT);
            startDamage(10);
        }
    }
    public void showIdle(){
        _bearAnimator.Play("MurdockBear_idle");
        _state = State.IDLE;
    }
    /// <summary>
    /// A call while already running would restart the clip, and a call while dying would override
    /// the death animation; otherwise the phase's run clip restarts from time 0 on layer 0.
    /// </summary>
    public void showRun(){
        
        Debug.Log("<color=magenta>IceBearRunner.showRun</color> _state: " + _state + " - _currentFace: " + _currentFace); 
        //si aun no termina la transición terminamos. 
        if(_state == State.RUN || _state == State.DYING){
            Debug.Log("<color=magenta>no ejecuta startDamage por: </color> _state: " + _state);
            return;
        }

        switch(_currentFace){
            case Fase.FIVE:
                _bearAnimator.Play("MurdockBear_fase5run",0,0.0f);
            break;
            case Fase.FOUR:
                _bearAnimator.Play("MurdockBear_fase4run",0,0.0f);
            break;
            case Fase.THREE:
                _bearAnimator.Play("MurdockBear_fase3run",0,0.0f);
            break;
            case Fase.TWO:
                _bearAnimator.Play("MurdockBear_fase2run",0,0.0f);
            break;
            case Fase.ONE:
                _bearAnimator.Play("MurdockBear_run",0,.0f);
            break;
        }
        _state = State.RUN;
    }
    /// <summary>
    /// Applies damage and picks one outcome: death at zero, a phase transition, or a half-second
    /// tint. For example, at 45 health in phase ONE, an obstacle brings it to 35, which passes the
    /// 40 threshold, so the bear enters TRANSITION without tinting.
    /// </summary>
    private void startDamage(int damage = 1){
        Debug.Log("<color=magenta>IceBearRunner.startDamage</color> _state: " + _state + " - _currentFace: " + _currentFace);
        if(_state == State.TRANSITION || _state == State.DYING){
            Debug.Log("<color=yellow>no ejecuta startDamage por: </color> _state: " + _state);
            return;
        }

        _health -= damage;

        // The life bar word advances once per health point, so an obstacle advances it ten times.
        for(int a = 0; a < damage; a++){
            _nameLifeBar.updateDamageWord();
        }

        if(_health <= 0){
            _health = 0;
            if(_state == State.DAMAGE){
                // A pending restoreTint would otherwise fire later and set RUN over DYING; calling
                // it now clears the tint before startDying sets DYING.
                CancelInvoke("restoreTint");
                restoreTint();
            }
            startDying();
        }else{
            if(updateCurrentFase()){
                if(_state == State.DAMAGE){
                    // Cancelling the pending restore keeps it from setting RUN mid-transition, and
                    // TRANSITION is assigned after restoreTint because restoreTint itself sets
                    // RUN.
                    CancelInvoke("restoreTint");
                    restoreTint();
                }

                Debug.Log("<color=magenta>updateCurrentFase = true</color>");
                _state = State.TRANSITION;
            }else{
                // Hits that neither kill nor cross a threshold tint for 0.5 seconds, and further
                // hits during DAMAGE are still accepted.
                tintSprites();
                _state = State.DAMAGE;
            }
        }
    }
    private void tintSprites(){
        _spriteRenderer.material.color = _damageColor;
        Invoke("restoreTint",0.5f);
    }
    private void restoreTint(){
        _spriteRenderer.material.color = Color.white;
        _state = State.RUN;
    }
    /// <summary>
    /// Advances at most one phase per hit, and each threshold applies only from the phase just
    /// below it. For example, a bear in ONE that drops to 15 moves only to TWO; the next accepted
    /// hit, say to 14, then moves it to THREE.
    /// </summary>
    private bool updateCurrentFase(){
        
        if(_health <= 10 && _currentFace == Fase.FOUR){
            return changeFase(Fase.FIVE);
        }else if(_health <= 20 && _currentFace == Fase.THREE){
            return changeFase(Fase.FOUR);
        }else if(_health <= 30 && _currentFace == Fase.TWO){
            return changeFase(Fase.THREE);
        }else if(_health <= 40 && _currentFace == Fase.ONE){
            return changeFase(Fase.TWO);
        }
        return false;
    }
    /// <summary>
    /// Plays the new phase's transition clip, and running resumes when animationCompleted receives
    /// "fase". Returns true for every phase that updateCurrentFase passes in.
    /// </summary>
    private bool changeFase(Fase fase){
        Debug.Log("<color=magenta>IceBearRunner.changeFase - newFase: </color>" + fase);
        _currentFace = fase;

        switch(_currentFace){
            case Fase.FIVE:
                _bearAnimator.Play("MurdockBear_fase5transition",0,0f);
                return true;
            case Fase.FOUR:
                _bearAnimator.Play("MurdockBear_fase4transition",0,0f);
                launchLevelTextTransformation();
                return true;
            case Fase.THREE:
                _bearAnimator.Play("MurdockBear_fase3transition",0,0f);
                return true;
            case Fase.TWO:
                _bearAnimator.Play("MurdockBear_fase2transition",0,0f);
                launchLevelTextTransformation();
                return true;
            default:
                Debug.Log("<color=magenta>error en swith, opcion no contemplada.</color>");
                break;
        }
        return false;
    }
    private void launchLevelTextTransformation(){
        if (levelTextTransformationHandler != null){
            levelTextTransformationHandler();
        }
    }
    private void startDying(){
        // Pausing is disabled through the global flag while the death plays out.
        GlobalValues.set(ConstValues.CAN_PAUSE,false);
        
        _state = State.DYING;

        _bearAnimator.Play("MurdockBear_dying");
        _murdock.startDying();

        // A dynamic body with a large upward force launches the bear, and it lands through the
        // collider that the dying trigger enables.
        _body.isKinematic = false;
        _body.AddForce(new Vector3(0f,100000f,0f));

        // The ammo HUD is found by type and hidden if present.
        _hudAmmo = FindObjectOfType<HUDAmmoRunner> ();
        if(_hudAmmo != null){
            _hudAmmo.gameObject.SetActive(false);
        }

        _audioSource.clip = _audioDying;
        _audioSource.Play(); 

    }
    private void OnCollisionEnter2D(Collision2D collision){
        if(collision.gameObject.tag == "Floor"){
            enableDyingParticles();
        }
    }
    private void enableDyingParticles(){
        Debug.Log("<color=red>enableDyingParticles</color>");
        // The particle copy is placed at the bear's position plus a fixed offset and given the
        // floor speed, then the bear is deactivated, which initialize undoes.
        _bearParticles.transform.position = transform.position;
        _bearParticles.transform.Translate(114f,-110f,0f);
        _bearParticles.gameObject.SetActive(true);
        _bearParticles.initialize(_level.floorSpeed);

        gameObject.SetActive(false);
    }

    /// <summary>
    /// WordEntity-tagged objects touched by the detector are broken apart and finalized through
    /// components on their parents.
    /// </summary>
    private void icebergCollisionHandler(bool isTrigger, bool onEnter, GameObject hitObject,int colliderId){
        if(!onEnter){
            return;
        }

        if(hitObject.tag == "WordEntity"){
            hitObject.GetComponentInParent<IcebergRunner>().startDestruction();
            hitObject.GetComponentInParent<AutonomousEntity>().finalize();
        }
    }

    /// <summary>
    /// CHASE plays a random run clip on the main source; HURT plays a random clip from the current
    /// phase's pool on the hurt source, with ONE and TWO sharing a pool; other states only log.
    /// </summary>
    public void playSoundByEvent(WordEntityState state){
        switch(state){
            case WordEntityState.CHASE:
                _tempSoundIndex = UnityEngine.Random.Range(0, soundRun.Count);
                _audioSource.clip = soundRun[_tempSoundIndex];
                _audioSource.Play();
            break;
            case WordEntityState.HURT:
                switch(_currentFace){
                    case Fase.FIVE:
                        _tempSoundIndex = UnityEngine.Random.Range(0, soundHurtPhase5.Count);
                        _audioSourceHurt.clip = soundHurtPhase5[_tempSoundIndex];
                        _audioSourceHurt.Play();
                    break;
                    case Fase.FOUR:  
                        _tempSoundIndex = UnityEngine.Random.Range(0, soundHurtPhase4.Count);
                        _audioSourceHurt.clip = soundHurtPhase4[_tempSoundIndex];
                        _audioSourceHurt.Play();
                    break;
                    case Fase.THREE:  
                        _tempSoundIndex = UnityEngine.Random.Range(0, soundHurtPhase3.Count);
                        _audioSourceHurt.clip = soundHurtPhase3[_tempSoundIndex];
                        _audioSourceHurt.Play();
                    break;
                    case Fase.ONE:   
                    case Fase.TWO:
                        _tempSoundIndex = UnityEngine.Random.Range(0, soundHurtPhase1_2.Count);
                        _audioSourceHurt.clip = soundHurtPhase1_2[_tempSoundIndex];
                        _audioSourceHurt.Play();
                    break;
                }
            break;
            default:
                Debug.Log("estado sin sonido en el oso");
            break;
        }
    }
	// Update is called once per frame
	void Update () {

	}
    public Animator animator{
        get{
            return _bearAnimator;
        }
    }
    public Fase currentFase{
        get{
            return _currentFace;
        }
    }

}
