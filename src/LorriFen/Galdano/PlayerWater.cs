using UnityEngine;

namespace LorriFen.Galdano{
	/// <summary>
	/// Water player; it adds and wires all of its behaviour components itself instead of relying on
	/// ones placed in the scene.
	/// </summary>
	public class PlayerWater : Player {
		/// <summary>
		/// Efectos del personaje si los tiene
		/// </summary>
		public GameObject[] effects;

		private Flip _flip;
		private Animator _animator;
		private PlayerDown _playerDown;
		private PlayerAttack _playerAttack;
		private PlayerMovement _playerMovement;
		private PlayerJump _playerJump;
		private SoundController _soundController;
		private PlayerDamage _playerDamage;
		private PlayerRebirth _playerRebirth;
		private PlayerAppear _playerAppear;
		private PlayerThrow _playerThrow;
		private PlayerDying _playerDying;
		private PlayerDash _playerDash;
		private AnimationTakeItem _animationItem;

		private string _currentAppear = "Appear";


		void Awake(){
			// Guards against adding components twice, because init and startInLevel may call Awake
			// by hand.
			if(_isLoadedAwake) return; //Se usa si levelsManager lo instancia asi y no desde la propiedad player

			Debug.Log("PlayerWater.Awake");

			_control = new Control ();
			_rigi = GetComponent<Rigidbody2D> ();
			// AddComponent runs each component's Awake immediately, so these come after _rigi and
			// _animator are assigned.
			_animator = GetComponentInChildren<Animator> ();
			_flip = gameObject.AddComponent<Flip> ();

			_playerDash = gameObject.AddComponent<PlayerDash> ();
			_playerAppear = gameObject.AddComponent<PlayerAppear> ();
			_playerThrow = gameObject.AddComponent<PlayerThrow> ();
			_playerRebirth = gameObject.AddComponent<PlayerRebirth> ();
			_playerDamage = gameObject.AddComponent<PlayerDamage> ();
			_playerDown = gameObject.AddComponent<PlayerDown>();
			_playerAttack = gameObject.AddComponent<PlayerAttack> ();

			_processButtons = GetComponentInChildren<ProcessButtons> ();
			_playerMovement = gameObject.AddComponent<PlayerMovement> ();
			_playerJump = gameObject.AddComponent<PlayerJump>();

			_playerDying = gameObject.AddComponent<PlayerDying> ();
			_sniperMode = gameObject.AddComponent<PlayerSniperMode> ();

			_detectCollision = GetComponentInChildren<DetectCollision> ();
			_animationManager = _animator.gameObject.AddComponent<StateManager>();
			_handCollision = GetComponentInChildren<HandCollision> ();
			_physicCollider = GetComponent<CircleCollider2D> ();

			_soundControllerEntity = GetComponent<WordEntitySounds>();
			_animationItem = GetComponentInChildren<AnimationTakeItem>();
			
			_isLoadedAwake = true;

			// Starts in run-only mode; ResetToNormalVel later switches between run-only and
			// walk-only.
			_playerMovement.onlyRun = true;
		}

		void Start () {
			_processButtons.initialize ();
			// Subscribes to a static event; Player.OnDestroy unsubscribes it.
			MenuActions.PauseEvent += pauseActivated;
		}

		/// <summary>
		/// Para cuando el player aparece ya adentro del nivel
		/// </summary>
		public override void initInWorldsLevel(WordsLevelsManager levelsManager){
			Debug.Log ("<color=lime>PlayerWater</color>");
			//Init values
			_levelsManager = levelsManager;
			_inWordsLevel = true;
			
			init ();
		}
		
		void Update () {
		}

		public override void OnCollisionEnter2D(Collision2D col){
			Debug.Log("<color=green> Entro a sobrescribir el OnCollisionEnter2D</color>");
			if (col.gameObject.tag == "Floor" || col.gameObject.tag == "Platform"){
				// Landing is only handled after a jump or a dash. Plain contact with a floor does
				// nothing here.
				if(_playerJump.isJump || _isDashing){
					if (col.gameObject.tag == "Platform") {
						_isPlatform = true;
						_isGrounded = false;
					}
					_playerJump.deactiveJump ();
					//Sonido de aterrizaje
					if (_isJump) {
						_soundControllerEntity.play (WordEntityState.LANDING, (int)currentTypeOfStep);
					}

					// While dashing, movement stays off so the dash can finish.
					if (_isDashing)
						return;
					// Movement is not re-enabled while zoom, appear, dying or damage own the
					// controls.
					if (!_inZoomMode && !_playerAppear.enabled && !_playerDying.enabled && !_playerDamage.enabled) {
						activeMovement(true);
					}
				}
			}
		}
		
		public override void pauseActivated(bool value){
			Debug.Log("<color=yellow>Pausando el Player: " + _levelsManager + "</color>");
			_isPaused = value;
			
			//Cancela el modo sniper por si estuvo activado
			if (_sniperMode.enabled && _sniperMode.isAiming) {
				_sniperMode.endSniperMode();
			}
			
			Debug.Log ("<color=lime>PlayerWater.activePause: " + _isPaused+"</color>");
			// Controls are restored only on pause and outside town mode.
			if(value && !_modeTown){
				_isDown = false;
				if(!_isCutScene && !_inZoomMode){
					activeJump(true);
				}
				
				if(!_inZoomMode){
					activeDash(true);
					activeFlip(true);
				}
				
				_processButtons.cancelAnimations();
			}
		}

		/// <summary>
		/// Devuelve el flip para saber si mira hacia la derecha o izquierda
		/// </summary>
		/// <returns>Dirección en x por la que mira el personaje</returns>
		public override int getFlip(){
			// Facing is taken from the sign of the local scale x: 1 means right and -1 means left.
			return (int)Mathf.Sign(gameObject.transform.localScale.x);
		}

		/// <summary>
		/// Activa la posibilidad de realizar acciones con una entidad de escenario
		/// </summary>
		/// <param name="action">Accion a realizar</param>
		/// <param name="actionDelegate">Delegado de acción</param>
		public override void setActionZone(ActionZones action, System.Func<bool> actionDelegate, ScenaryEntity entityReference){
			_currentActionZone = action;
			_inActionZone = true;
			_actionDelegate = actionDelegate;
			_currentScenaryEntity = entityReference;
		}
		/// <summary>
		/// Desactiva la posibilidad de realizar acciones con una entidad de escenario
		/// </summary>
		public override void disableActionZone(){
			_inActionZone = false;
			_currentActionZone = ActionZones.NONE;
			_actionDelegate = null;
			_currentScenaryEntity = null;
		}
		/// <summary>
		/// Inits the player controls.
		/// </summary>
		public void init(){
			// Lets init run before Unity has called Awake.
			if (_isLoadedAwake == false) {
				Awake ();
			}

			//Comprueba si el player esta caminando y la referencia lo encuentra en la bsp anterior, lo cancela
			if( _handCollision != null)
				_handCollision.gameObject.SetActive (false);

			//Comprueba si no está en modo pueblo
			if (!_modeTown) {
				Debug.Log("PlayerIngameWater.Init");
				// Se detiene el personaje. Debe ponerse nuevamente en True cuando el evento lo indique
				setCanMove(false);
			}

			DataController.player = this;
			//Se asignan controles
			_control = new Control ();

			tutorialDetector.initialize (this);

			_soundController = SoundController.Instance;
		}

		/// <summary>
		/// Restarts the player controls.
		/// </summary>
		public override void restart(){
			_isGrounded = true;
			_rigi.isKinematic = false;
			// Gravity scale 200 is reset here together with the kinematic flag.
			_rigi.gravityScale = 200;
			showRebirth ();
			_currentLine = 0;
			// Health goes back to 12 before the name bar is reset, which redraws the full word.
			_health = 12;
			nameLifeBar.reset();
			_inZoomMode = false;
		}

		#region Animacion de aparicion en el Village
		public override void showRebirth(){
			_inZoomMode = false; //Se desactiva por si acaso se quedo activado
			// The rebirth component is enabled before showRebirth is called on it, and the
			// controls are locked until completedRebirth runs.
			_playerRebirth.enabled = true;

			activeMovement (false);
			activeDown (false);
			activeAttack (false);

			//Canceló el sniper mode
			if(_sniperMode.isAiming)
				_sniperMode.endSniperMode ();
			activeSniperMode (false);
			_playerRebirth.showRebirth();
		}

		/// <summary>
		/// Completeds the rebirth.
		/// </summary>
		/// <param name="name">Name.</param>
		public override void completedRebirth(string name){
			isThrow = isRebirth = false;
			
			activeMovement (true);
			activeDown (true);
			activeFlip (true);
			activeAttack (true);
			activeJump (true);
			
			// Repeats the jump enable above; the second call has no extra effect.
			activeJump (true);
			activeThrow (true);
			activeDash (true);
		}
		#endregion

		#region Efecto de zoom (cuando asusta gente)
		public override void initZoomCameraEffect(){
			_inZoomMode = true;

			Debug.Log ("PlayerWater.initZoomCameraEffect");
			// The dash is cancelled before movement is disabled, so no dash velocity is left over
			// during the zoom.
			_playerDash.cancelDash ();
			activeMovement (false);
			activeAttack (false);
			activeDash (false);
			activeJump (false);
			activeFlip (false);
			activeThrow (false);
			// The empty state string is ignored by PMWater, which picks the clip name itself.
			_playerMovement.showAnimIdle ("");
		}

		/// <summary>
		/// Cancela el proceso de agacharse, por si le dieron con el sniper
		/// </summary>
		public override void cancelProccessDown(){
			_playerDown.forceCancelDown ();
		}

		public override void finishedZoomCameraEffect(){
			Debug.Log ("PlayerWater.finishedZoomCameraEffect");
			_inZoomMode = false;
			
			//Comprueba si tiene un item en la mano
			if (_currentHandItem != null) {
				_playerMovement.showAnimRunItem(string.Empty);
			}else{
				_playerMovement.showAnimRun(string.Empty);
			}
			
			activeDash(true);
			activeMovement (true);
			activeDash(true);
			activeAttack (true);
			activeJump(true);
			activeFlip (true);
			activeThrow (true);
		}
		#endregion
		
		/// <summary>
		/// Se está aplicando para todos los niveles desde eventmannager.cs, usar LevelsManager.loadLevel
		/// </summary>
		public override void startInLevel(int startLine = 0){
			if (_isLoadedAwake == false) {
				Awake ();
			}

			Debug.Log("PlayerWater.StartInLevel: " + _rigi);

			_canStartTargetMode = false;
			_currentHandItem = null;
			_overWord = null;

			_rigi.velocity = Vector2.zero;

			// A player facing left is turned to face right before appearing.
			if(_isLeft)
				_flip.flipWithoutRestrict();

			showAppear(false);

			// Shows the full name and hides it, ready for the first damage.
			nameLifeBar.reset ();//La primera vez se muestra Haimrik

			_currentLine = startLine;
		}

		/// <summary>
		/// Called when player just changes the line not a whole level. NOT USED YET
		/// </summary>
		/// <param name="newLineIndex">New line index.</param>
		/// <param name="isLeftTeleporter">Is left teleporter.</param>
		public override void changeLine(int newLineIndex, bool isLeftTeleporter, bool flip){

			Debug.Log ("<color=white>PlayerWater.changeLine direction: " + isLeftTeleporter + "</color>");
			// Flips only when the facing differs from the teleporter side.
			if ((!isLeftTeleporter && _isLeft) || (isLeftTeleporter && !_isLeft)) {
				_flip.flipWithoutRestrict();
			}

			hideItemsHands ();

			_currentLine = newLineIndex;
			
			_animationItem.cancelAnimations();
			nameLifeBar.hide ();

			showAppear (true);
		}

		/// <summary>
		/// Manda a activar la acción pendiente cuando se le envia un mensaje desde las animaciones en las que aplique
		/// </summary>
		public override void activateActionZone(){
			_playerAttack.activateActionZone();
		}

		#region Animaciones referentes a la aparicion y los diferentes estados por los que *puede* pasar el Player
		/// <summary>
		/// Se usa cuando galdano aparece
		/// </summary>
		/// <param name="isTeleporter">Is teleporter.</param>
		public void showAppear(bool isTeleporter){
			// PlayerAppear.enabled is also the flag that ResetToNormalVel waits on before changing
			// speeds.
			_playerAppear.enabled = true;
			activeMovement (false);
			activeFlip (false);

			_playerAppear.showAppear (isTeleporter);
		}

		/// <summary>
		/// Se llama para arrojar objetos
		/// </summary>
		public void showThrow(string message){
			_soundControllerEntity.play(WordEntityState.THROW, 0);

			_isThrow = true;
			_animationManager.play("Throw", null);
			activeMovement (false);
		}
		
		/// <summary>
		/// Realiza la acción de lanzar con una animacion de lanzar, rompe el objeto
		/// </summary>
		public override void throwItem(){
			_playerThrow.throwItem ();
			_currentHandItem = null;
		}
		#endregion

		/// <summary>
		/// Sets the initial word.
		/// Se usa cuando se crea un nuevo level. Escribe la palabra inicial.
		/// </summary>
		/// <param name="entity"> para cambiar el texto del jugador, nombre a mostrar</param>
		public override void setInitialEntity (WordEntity entity){
			if(entity.isHandEquipment()){
				putItemInHand(entity.ToHandEquipment());
			}
		}

		/// <summary>
		/// Activates the word.
		/// </summary>
		public override void activateWord(){
			Debug.Log("<color=yellow>Entro al ActivateWord del PlayerWater </color>");
			_playerDown.activateWord();
		}

		/// <summary>
		/// Displays the damage.
		/// </summary>
		public override void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true){
			// The player state machine can refuse the damage; in that case nothing changes.
			if (!PlayerMachine.instace.checkState(PlayerMachine.PlayerMachineState.DAMAGE)) {
				return;
			}

			_playerDamage.enabled = true;
			activeMovement (false);
			activeFlip (false);
			activeAttack (false);
			playerDown.isDown (false);
			
			// Always passes true for showAnim, whatever the caller passes.
			_playerDamage.showDamage ( damageType, hitpoint, true );
		}

		public override void killHimself(bool showAnim = true){
			_playerDamage.killHimself(showAnim);
		}

		public void customDying(){
			
			_playerDying.enabled = true;
			_playerDying.customDying();
		}

		public override void showDying(bool showAnim = true){
			_playerDying.enabled = true;
			_playerDying.showDying(showAnim);
		}

		public override void resetAttack(){
			_playerAttack.resetAttack();
		}

		/// <summary>
		/// Afters the show dying.
		/// </summary>
		void afterShowDying(){
			_detectCollision.stopMovement = false;
			_levelsManager.restartLevel();
		}

		/// <summary>
		/// Eventos que suceden luego de aplicar el estado de muerte
		/// </summary>
		void completedDying(string name){
			_detectCollision.stopMovement = false;
			activeMovement (false);
			activeFlip (false);
			activeDown (false);
			activeAttack (false);
			_levelsManager.restartLevel();
			_control.stopVibration();

			//Destruye todos los puzzles y caja de cristal del nivel
			finalizeCurrentEntities();
		}

		/// <summary>
		/// Comprueba las condiciones necesarias para entrar al sniper mode, utilizar solo si esta activo el trigger de manera complementaria, para que no entre de manera inesperada
		/// </summary>
		/// <returns><c>true</c>, if start sniper mode was caned, <c>false</c> otherwise.</returns>
		public override bool canStartSniperMode(){
			// No sniper mode in the air or while damage is playing.
			if (!_isGrounded || _playerDamage.enabled ) {
				return false;
			}

			return PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.SNIPER);
		}

		/// <summary>
		/// Inicia la secuencia de caida de Haimrik cuando es atacado en alguna plataforma
		/// </summary>
		public override void startTrapFall(){
			Debug.Log( "<color=red>PlayerWater.startTrapFall</color>" );
			_isTrapFall = true;
			
			_isGrounded = false;
			
			//Cancela el modo sniper por si estuvo activado
			if (_sniperMode.isAiming) {
				_sniperMode.endSniperMode();
			}
			
			_sniperMode.enabled = false;
			activeMovement (false);
			activeJump (false);
			
			_rigi.velocity = Vector3.zero;
			// The early return is the last statement, so the result of the check has no effect.
			if(!PlayerMachine.instace.checkState (PlayerMachine.PlayerMachineState.FALLING)){
				return;
			}
		}

		/// <summary>
		/// Plays the item obtained outside the game. It is used in order to make the animation of the item and the texts of how it was obtained
		/// </summary>
		/// <param name="miniImage">Mini image.</param>
		public override void playItemObtained(Sprite miniImage, Color imgColor, bool isHorizontal){
			_animationItem.itemObtained(miniImage, imgColor, isHorizontal);
		}

		/// <summary>
		/// Plays the item fusion outside the game. It is used in order to make the item fusion animation and the texts of how it was fused.
		/// </summary>
		/// <param name="newImage">New image.</param>
		/// <param name="oldImage">Old image.</param>
		/// <param name="resultImage">Result image.</param>
		public override void playItemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage, Color colorNewImg, Color colorOldImg, Color colorResultImg, bool newIsHori, bool oldIsHori, bool resulIsHori){
			_animationItem.itemFusion(newImage, oldImage, resultImage, colorNewImg, colorOldImg, colorResultImg, newIsHori, oldIsHori, resulIsHori);
		}

		public override void playItemReplace (Sprite newImage, Sprite oldImage, Color imgNewColor, Color imgOldColor, bool newIsHori, bool oldIsHori){
			_animationItem.itemReplace(newImage, oldImage, imgNewColor, imgOldColor, newIsHori, oldIsHori);
		}

		private void completedDeath(string name){
			Debug.Log("Murio El Player");
			_isDead = false;

			finalizeCurrentEntities();
			_levelsManager.restartLevel();
		}
		
		private void finishedAppear(string name){
			Debug.Log ("<color=yellow>Finished</color>: " + name);

			activeMovement (true);
			activeFlip (true);
		}

		#region  Celebraciones especiales con items de fin de juego
		public override void showCelebration(){
			_playerMovement.enabled = false;
			_playerAttack.enabled = false;
			_playerDash.enabled = false;
			_playerDown.enabled = false;
			_playerJump.enabled = false;
			_playerThrow.enabled = false;
			_flip.enabled = false;

			_animationManager.play ("Celebration", finishShowCelebration);
		}
		
		private void finishShowCelebration(string name){
			_playerMovement.enabled = true;
			_playerAttack.enabled = true;
			_playerDash.enabled = true;
			_playerDown.enabled = true;
			_playerJump.enabled = true;
			_playerThrow.enabled = true;
			_flip.enabled = true;
		}
		#endregion

		#region Activadores/Desactivadores de componentes que se usan por parte de NPCs y para cutscenes
		public void activeDash(bool active){
			_playerDash.enabled = active;
		}
		
		public void activeMovement(bool active){
			Debug.Log("Entro a cambiar el activeMovement " + active);
			_playerMovement.enabled = active;
		}
		
		/// <summary>
		/// Si se cancela el movimiento saldra quieto el player sin animacion de run
		/// </summary>
		/// <param name="active">If set to <c>true</c> active.</param>
		public void activeMovementAndIdle(bool active){
			Debug.Log("Entro a cambiar el activeMovement para quedar en idle: " + active);
			_playerMovement.showAnimIdle(string.Empty);
			
			_playerMovement.enabled = active;
		}

		public void activeFlip(bool active){
			_flip.enabled = active;
		}
		
		public void activeDown(bool active){
			Debug.Log("Entro a cambiar el down " + active);
			_playerDown.enabled = active;
		}
		
		public void activeAttack(bool active){
			_playerAttack.enabled = active;
		}
		
		public void activeJump(bool active){
			_playerJump.enabled = active;
		}
		
		public void activeThrow(bool active){
			_playerThrow.enabled = active;
		}
		public void activeSniperMode(bool active){
			_sniperMode.enabled = active;
		}
		#endregion

		/// <summary>
		/// Detecciones para las diferentes interacciones del modo tutorial
		/// </summary>
		/// <param name="overDangerHandler">Muestra el icono de peligro</param>
		/// <param name="overWordHandler">Pone elementos que mejoran el letrero</param>
		/// <param name="wordTakenHandler">Recoge Elementos</param>
		public override void setTutorialWordsHandlers(System.Action<Word> overDangerHandler, System.Action<Word> overWordHandler, System.Action<Word> wordTakenHandler){
			_overDangerHandler = overDangerHandler;
			_overWordHandler = overWordHandler;
			_wordTakenHandler = wordTakenHandler;
		}

		/// <summary>
		/// Realiza el ataque propio del item en la mano
		/// </summary>
		public override void customAttackTrigger(){
			if (_currentHandItem != null) {
				_currentHandItem.activateCustomAttack ();
			}
		}
		
		/// <summary>
		/// Pone el item con el que Haimrik trabajara
		/// </summary>
		/// <param name="handEquipment">Hand equipment.</param>
		public override void putItemInHand(HandEquipment handEquipment){
			Debug.Log("<color=lime>PlayerWater.putItemInHand</color>");

			// Finalizes any held item before taking a new one, so only one item is ever parented
			// to the hand.
			discardHandItem();
			
			_currentHandItem = handEquipment;
			_currentHandItem.gameObject.transform.parent = hand.gameObject.transform;
			Vector3 scale = _currentHandItem.gameObject.transform.localScale;
			
			scale.x = 1;
			
			// Takes the hand's scale; the local scale.x change above is never written back.
			_currentHandItem.gameObject.transform.localScale = hand.transform.localScale;
			_currentHandItem.gameObject.transform.localPosition = Vector3.zero;

			//Sirve cuando refrigeradora le da la palabra a galdano
			if(_wordTakenHandler != null)
				_wordTakenHandler(_overWord);
		}

		public override void discardHandItem(){
			if (_currentHandItem != null) {
				_currentHandItem.finalize ();
				_currentHandItem = null;
				
				_canStartTargetMode = false;
			}
		}
	
		public Animator animator{
			get{
				return _animator;
			}
		}

		public Word lastWordOver{
			set{
				_lastWordOver = value;
			}
			get{
				return _lastWordOver;
			}
		}
		
		public HandEquipment currentHandItem{
			set{
				_currentHandItem = value;
			}
			get{
				return _currentHandItem;
			}
		}
		
		public System.Action<Word> overDangerHandler {
			get {
				return _overDangerHandler;
			}
		}

		public System.Action<Word> overWordHandler {
			get {
				return _overWordHandler;
			}
		}
		
		public System.Action<Word> wordTakenHandler {
			get {
				return _wordTakenHandler;
			}
		}

		public PlayerAppear playerAppear {
			get {
				return _playerAppear;
			}
		}

		public PlayerDying playerDying {
			get {
				return _playerDying;
			}
		}

		public PlayerDamage playerDamage {
			get {
				return _playerDamage;
			}
		}
		
		public AnimationTakeItem animationItem {
			get {
				return _animationItem;
			}
		}
		
		public PlayerDown playerDown {
			get {
				return _playerDown;
			}
		}
		
		public Flip flip {
			get {
				return _flip;
			}
		}
	}
}
