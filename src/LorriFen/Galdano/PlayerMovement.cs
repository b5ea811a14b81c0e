using UnityEngine;

namespace LorriFen.Galdano{
/*
* Description:		controls player movement and it updates the respective animation for item equipped and direction. 
*/ 
public class PlayerMovement : MonoBehaviour{
    // last horizontal displacement of the player
    private float _dir;

    // horizontal input
    protected float _inputX;

    // vertical input
    protected float _inputY;

    // previous x position
    private float _prevPosX;

    // is running state
    private bool _isRun;

    // is idle state
    private bool _isIdle;

    // is walk state
    private bool _isWalk;

    // is idle up state
    private bool _isIdleUp;

    // Indicates if the character can only run
    protected bool _onlyRun;

    // Indicates if the character can only walk
    protected bool _onlyWalk;

    // indica si el personaje esta chocando con algun objeto que lo detenga bruscamente
    protected bool _isColliding;

    // main rigidbody
    protected Rigidbody2D _rigi;

    // player component
    protected PlayerBase _player;

    // animation manager
    protected StateManager _animationManager;

    // if possible to input
    private bool _canInput;

    // initial player movement velocity
    protected float _speed = 500f;

    /*
	* gets the references and sets the initial options
	* @returns: 		nothing	
	*/	
	private void Start(){
         // The starting x is the baseline for the first displacement measured in checkDirection.
         _prevPosX = transform.position.x;
         _player = GetComponent<PlayerBase>();
        _rigi = GetComponent<Rigidbody2D>();

        // Intentionally using GetComponentInChildren instead of GetComponent (biped has multiple StateManagers in children)
        _animationManager = GetComponentInChildren<StateManager>();

        // Runs after the references above are set, so subclasses can use them in setInitOptions.
        setInitOptions();
    }

	/*
	* shows the idle animation if the player was running and resets the states
	* @returns: 		nothing	
	*/
	private void OnEnable()
	{
		// The player reference should never be null, but I have been unable to trace where the issue is originating,
		// So I'm putting this check here to prevent the error in the meantime.
		if (_player == null)
		{
			return;
		}

        // Only a run is turned back to idle here; reset below clears every state flag, so the next
        // Update replays whichever animation the input asks for.
        if (PlayerMachine.instace.currentState == PlayerMachine.PlayerMachineState.RUN)
        {
            showIdle();
        }		

        reset();
    }

    /*
	* reads the input and moves the player
	* @returns: 		nothing	
	*/	
	protected virtual void Update(){
        // Raw input is -1, 0 or 1, so forced run or walk never gets a partial value that would
        // fall into the walk threshold below.
        if (_onlyRun || _onlyWalk)
        {
            _inputX = _player.control.detectAxisRaw(RewiredActions.Horizontal);
        }
        else
        {
            _inputX = _player.control.detectAxis(RewiredActions.Horizontal);
        }        
        _inputY = _player.control.detectAxisRaw(RewiredActions.Vertical);      
        // Direction is checked before movement so _isColliding is current when movementAxisX
        // decides between idle and moving.
        checkDirection();       
        movementAxisY();
        movementAxisX();
    }
       
    /*
    * check if the player must be stopped
    *   @returns: 		nothing	    
    */
    protected void checkDirection(){
        float tempDistance = transform.position.x - _prevPosX;        
        // While a collider stops the player, _dir and _prevPosX are only updated when the
        // displacement sign flips, so a standstill keeps the last real direction.
        if (_player.detectCollision.stopMovement)
        {
            if (Mathf.Sign(tempDistance) != Mathf.Sign(_dir))
            {
                _dir = transform.position.x - _prevPosX;
                _prevPosX = transform.position.x;
            }
            else
            {
                // If the facing sign differs from the last displacement the player is moving away
                // from the obstacle, so movement is allowed; otherwise the player is pushing into
                // it.
                if (Mathf.Sign(transform.localScale.x) != Mathf.Sign(tempDistance))  
                {
                    _isColliding = false;
                }
                else
                {
                    _isColliding = true;                  
                }
            }      
        }
        else
        {
            // If the player is moving the character, we track his direction
            _dir = transform.position.x - _prevPosX;
            _prevPosX = transform.position.x;

            // Always true inside this branch, so _isColliding is cleared whenever no stop is
            // requested.
            if (!_player.detectCollision.stopMovement)
            {
                _isColliding = false;
            }
        }
    }


    /*
    * sets the player idle if input == 0, else moves the player horizontally
    *   @returns: 		nothing  
    */
    protected void movementAxisX(){
        // Looking up with an item locks horizontal movement and the walk or run animations.
        if (_isIdleUp)
        {
            return;
        }
        if (_inputX == 0 || _isColliding)
        {
            showIdle();
            _player.setMovingLeft(false);
            _player.setMovingRight(false);
        }
        else
        {
            if (_onlyRun)
            {
                showRun();
            }
            else if (_onlyWalk)
            {
                showWalk();
            }
            else if (Mathf.Abs(_inputX) < .9f)
            {
                showWalk();
            }
            else
            {
                Debug.Log("---------->Entro al movementAxisX exactamente el run");
                showRun();
            }

            // flips the graphics for left and right direction input
            if (_inputX > 0)
            {
                _player.setMovingLeft(false);
                _player.setMovingRight(true);
            }
            else
            {
                _player.setMovingLeft(true);
                _player.setMovingRight(false);
            }

            // Vector2.right.x is 1, so this is the player speed signed by input; walking divides
            // it by 4, e.g. 500 becomes 125.
            float tempVelocityX = Vector2.right.x * _player.speed * Mathf.Sign(_inputX);
            if (_isWalk)
            {
                tempVelocityX = tempVelocityX / 4.0f;
            }            
            // The second argument is unused by applyVelocity; only x moves the transform.
            applyVelocity(tempVelocityX, _rigi.velocity.x);
        }
    }

    /*
    * update idle animation when player is not moving vertically
    *   @returns: 		nothing    
    */
    protected void movementAxisY()
    {
        // Up is taken only when the horizontal input sits within the dead zone of -0.5 to 0.5 and
        // the held item has a custom up animation.
        if (!_isIdleUp && _player.currentHandItem != null && _inputX < 0.5f
            && _inputX > -0.5f && _inputY > 0.5f
            && _player.currentHandItem.playerCustomAnimations.hasCustomUpAnimation)
        {
            reset();
            _isIdle = true;
            _isIdleUp = true;
            // The flags are set before the state check, so a refused state still blocks the same
            // branch from retrying every frame.
            if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.IDLE_UP))
            {
                return;
            }
            showAnimIdleItem(_player.currentHandItem.playerCustomAnimations.sniperModeIdleUpAnim);
        }
        if (_isIdleUp && _inputY <= 0.5f)
        {
            _player.inCustomUpAttack = false;
            reset();
        }
    }

    /*
	* update animation according to the input
	* @returns: 		nothing	
	*/
	private void showWalk(){
        // The guard plays the animation only on entering the state, not every frame.
        if (!_isWalk)
        {
            reset();
            _isWalk = true;
            // When the state machine refuses WALK the flags still say walk, so no retry happens
            // until another state resets them.
            if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.WALK))
            {
                return;
            }
            if (_player.currentHandItem == null)
            {
                showAnimWalk(string.Empty);
            }
            else
            {
                showAnimWalkItem(string.Empty);
            }
        }
    }


	/*
	* update animation according to the input
	* @returns: 		nothing	
	*/
	protected void showRun(string name=""){
		if( !_isRun ){
			reset();
            _isRun = true;

            if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.RUN)){
                return;
            }

            _player.inCustomUpAttack = false;

            if (_player.currentHandItem == null)
            {
                showAnimRun(name);
            }
            else
            {
                showAnimRunItem(name);
            }            
		}
	}

    /*
    * reset the animation values to idle
    * @returns: 		nothing	
    */
    protected void showIdle(string name=""){
		if ( !_isIdle ){
            reset();

            _isIdle = true;

            if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.IDLE))
            {
                return;
            }

            // If the player doesn't hold an item, we use the regular cast animation. Else, the item animation.
            if (_player.currentHandItem == null)
            {
                showAnimIdle(name);
            }
            else
            {
                showAnimIdleItem(name);
            }            
        }        
	}

    public void showIdleWaiting()
    {
        showIdle();
    }


	/*
	* moves the player horizontally
	* @returns: 		nothing	
	*/
	public void applyVelocity( float x, float y ){
        Vector2 tempVelocity = new Vector2(x, y);
        Vector3 tempNewPosition = gameObject.transform.position;
        // Moves the transform directly by x per second, scaled by smoothDeltaTime; the rigidbody
        // velocity is not changed.
        tempNewPosition.x+= x*Time.smoothDeltaTime;        
        gameObject.transform.position = tempNewPosition; 
    }

    public bool isWalk
    {
        get { return _isWalk; }
    }

    public bool isRun
    {
        get { return _isRun; }
    }

    public bool onlyRun
    {
        get { return _onlyRun; }
        set { _onlyRun = value; }
    }

    public bool onlyWalk
    {
        get { return _onlyWalk; }
        set { _onlyWalk = value; }
    }

    public float inputX
    {
        get { return _inputX; }
    }

    public float inputY
    {
        get { return _inputY; }
    }

    public bool isColliding
    {
        get { return _isColliding; }
        set { _isColliding = value; }
    }

    public float speed
    {
        get { return _speed; }
        set { _speed = value; }
    }

	/*
	* reset the animation values
	*/
	private void reset(){
        _isIdle = false;
        _isWalk = false;
        _isRun = false;
        _isIdleUp = false;
    }

    public void showIdleInCameraMovement()
    {
        showIdle();
    }

    /*
    * sets the animation parameters
    */
    public virtual void setInitOptions(){
    }

    /*
    * updates the animator parameters
    */
    public virtual void showAnimIdle(string state){
        if ( _animationManager == null){
            // Intentionally using GetComponentInChildren instead of GetComponent (biped has multiple StateManagers in children)
            _animationManager = GetComponentInChildren<StateManager>();
        }
        // An empty name falls back to the default clip; subclasses may override these to pick
        // other clips.
        if (state == string.Empty)
        {
            state = "Idle";
        }
		_animationManager.play(state);
    }

    public virtual void showAnimIdleItem(string state)
    {
        if (state == string.Empty)
        {
            state = "Idle";
        }
        _animationManager.play(state);
    }

    public virtual void showAnimRun(string state){
		if (state == string.Empty)
		{
			state = "Run";
		}
		_animationManager.play(state);
    }

    public virtual void showAnimRunItem(string state)
    {
        if (state == string.Empty)
        {
            state = "Run_Item";
        }
        _animationManager.play(state);       
    }

    public virtual void showAnimWalk(string state){
        if (state == string.Empty)
        {
            state = "Walk";
        }
        _animationManager.play(state);
    }

    public virtual void showAnimWalkItem(string state)
    {        
        if (state == string.Empty)
        {
            // Walking with an item uses the same default clip as walking without one.
            state = "Walk";
        }
        _animationManager.play(state);
    }
}
}
