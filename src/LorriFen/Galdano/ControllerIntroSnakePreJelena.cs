/*
 * Scripts a level intro on a WordsLevel, driven by the level's initialize and finalize events and
 * by three collider handlers. Striking the first collider with a held item while attacking starts
 * openTrapDoor. That coroutine launches the lock, walks the player right, fades out, teleports the
 * player and fades back in. Entering the second collider runs eventConversation, which locks the
 * player through a dialogue, plays an ogre chase, knocks the player back and activates the next
 * level. Touching the trap door collider closes the trap door. Three flags let each stage fire
 * once, and finalice resets them and every moved object so the level can run again.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
namespace LorriFen.Galdano{
public class ControllerIntroSnakePreJelena : MonoBehaviour {
	/// <summary>
	/// Paired by index with _wordsLinesNormal. Both swap methods loop over the normal list's Count
	/// and index this list with the same i, so the two lists must stay the same length.
	/// </summary>
	private List<Wordline> _wordsLinesDarks;
	private List<Wordline> _wordsLinesNormal;
	private WordsLevel _level;
	private WordsLevelsManager _levelManager;
	private PlayerMinecart _tempPlayer;
	private PlayerAttack _playerAttack;
	/// <summary>
	/// One-shot guards for the open-door, conversation and trap-close stages. Each is set when its
	/// stage starts and cleared only in finalice.
	/// </summary>
	private bool _sendEvent;
	private bool _sendSecondEvent;
	private bool _thirdEvent;
	/// <summary>
	/// While true, Update switches jump and flip off every frame.
	/// </summary>
	private bool _isInAnim;
	private Fade _fade;
	private Transform _lightHaimrikParent;
	/// <summary>
	/// Start positions captured in Awake and written back in finalice.
	/// </summary>
	private Vector3 _initPosLock;
	private Vector3 _initPosTroll;
	private Vector3 _initPosJelenna;

	 public Word wordChange;
	 public List<ColliderEventsController> colliderEvent;
	 /// <summary>
	 /// Needs at least two entries. Entry 0 and entry 1 are read directly, and entry 1 stays active
	 /// after the door opens until the ogre knockback.
	 /// </summary>
	 public List<GameObject> desableColliders;
	 /// <summary>
	 /// Entry 2 is always set opposite to the rest: shown during the ogre attack and hidden on
	 /// reset.
	 /// </summary>
	 public List<GameObject> desableImgOgre;
	 public Rigidbody2D lockItem;
	 public Light lightGeneral;
	 public Light lightHaimrik;

	 public Transform pointToAppearHaimrik;
	 public GameObject whiteWall;

	 private Transform _jelena;
	 private Transform _ogre;
	 private CameraWordsLevel _cameraWords;

	public Animator jelenaAnim;
	public Animator ogreAnim;
	public Animator trapDoor;
	public ColliderEventsController colliderEventTrapDoor;

	public ConversationControllerWorldWord _conversation;
	public GameObject particles;
	/// <summary>
	/// Needs colliderEvent to hold at least two controllers and the level manager's player to carry
	/// a PlayerMinecart. whiteWall is parented to the main camera so the flash follows the view.
	/// </summary>
	void Awake()
	{
		_wordsLinesNormal = new List<Wordline> ();
		_wordsLinesDarks = new List<Wordline> ();
		_level = GetComponent<WordsLevel> ();
		_levelManager = WordsLevelsManager.getInstance ();
		_level.initializeEvent += initialize;
		_level.finalizeEvent += finalice;
		_tempPlayer = _levelManager.player.GetComponent<PlayerMinecart> ();
		colliderEvent [0].triggerEventHandler = eventOpenDoor;
		colliderEvent [1].triggerEventHandler = eventOgreFinal;
		colliderEventTrapDoor.colliderEventHandler=eventCloseTrapDoor;

		_fade = Camera.main.GetComponent<Fade> ();
		_cameraWords = _fade.GetComponent<CameraWordsLevel>();
		_jelena = jelenaAnim.transform;
		_ogre = ogreAnim.transform.parent.transform;
		
		
		_lightHaimrikParent = lightHaimrik.transform.parent;
		_initPosLock = lockItem.transform.position;
		_initPosJelenna = _jelena.position;
		_initPosTroll = _ogre.position;
		whiteWall.transform.parent = Camera.main.transform;
	}

	/// <summary>
	/// Unlike the other two handlers, this one reacts to non-trigger contacts only.
	/// </summary>
	private void eventCloseTrapDoor(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{	
		if(!isTrigger && onEnter)
		{
			if(!_thirdEvent && hitObject.tag == TagsAndLayers.PLAYER)
			{
				_thirdEvent=true;
				trapDoor.Play("TrapBasement_close");
			}
		}
	}

	private void eventOpenDoor(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		Debug.Log("-----> Entro a llamar el eventOpenDoor");
		if(isTrigger && onEnter && !_sendEvent)
		{
			Debug.Log("-----> Entro a llamar el eventOpenDoor + isTrigger && onEnter && !_sendEvent");
			if (hitObject.tag == TagsAndLayers.ITEM) {
				Debug.Log("-----> Entro a llamar el eventOpenDoor + hitObject.tag == TagsAndLayers.ITEM");
				// _playerAttack is assigned in initialize, so this check depends on initialize
				// having run first.
				if (_playerAttack.isAttack) {
					Debug.Log("-----> Entro a llamar el eventOpenDoor + _playerAttack.isAttack");
					_sendEvent = true;
					_tempPlayer.canFlip = false;
					_tempPlayer.activeMovement (false);
					_tempPlayer.activeFlip (false);
					_tempPlayer.activeJump (false);
					_tempPlayer.activeDash (false);
					_tempPlayer.activeDown (false);
					_tempPlayer.activeAttack (false);
					_tempPlayer.activeThrow(false);
					// Started by name so finalice can stop it with StopCoroutine("openTrapDoor").
					StartCoroutine("openTrapDoor"); 
				}
			}
		}
	}

	private void eventOgreFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		if(isTrigger && onEnter && !_sendSecondEvent)
		{
			if(hitObject.tag == TagsAndLayers.PLAYER)
			{
				
				_sendSecondEvent = true;
				_tempPlayer.canFlip = false;
				_tempPlayer.activeMovement (false);
				_tempPlayer.activeFlip (false);
				_tempPlayer.activeJump (false);
				_tempPlayer.activeDash (false);
				_tempPlayer.activeDown (false);
				_tempPlayer.activeAttack (false);
				_tempPlayer.animationManager.play(States.IDLE);
				_conversation.canShowConversationEvent=true;
				StartCoroutine("eventConversation");
			}
		}
	}

	public void initialize(WordsLevel level)
	{
		// Assumes at least four wordlines: indices 0 and 2 form the normal set and indices 1 and 3
		// the dark set.
		_wordsLinesNormal.Add (_level.wordlines [0]);
		_wordsLinesNormal.Add (_level.wordlines [2]);
		_wordsLinesDarks.Add (_level.wordlines [1]);
		_wordsLinesDarks.Add (_level.wordlines [3]);
	
		// Any player death stops every coroutine on this component, including a running door or
		// conversation sequence. finalice removes the subscription.
		_tempPlayer.deathStartEvent += StopAllCoroutines;
		changeNormalWord ();
		_playerAttack = _tempPlayer.GetComponent<PlayerAttack> ();
		wordChange.effects.showGlowingEffect (true, 0f);
		Debug.Log("<color=blue> ---->Entro a llamar el init del ControllerIntroSnakePreJelena <---- </color>");
		StartCoroutine(_conversation.init(null));
		lightHaimrik.transform.parent=_tempPlayer.transform;
		// Once parented to the player, the light sits 0.5 right, 0.5 up and one unit toward the
		// camera on z.
		lightHaimrik.transform.localPosition=new Vector3(0.5f,0.5f,-1f);
	}

	/// <summary>
	/// Undoes everything both sequences change: it stops their coroutines, restores the word set,
	/// the lights, the flags, the colliders and the start positions, and closes any open dialogue.
	/// </summary>
	public void finalice(WordsLevel level)
	{
		StopCoroutine("openTrapDoor");
		StopCoroutine("eventConversation");
		changeNormalWord ();
		particles.SetActive(false);
		_isInAnim=false;
		_tempPlayer.deathStartEvent -= StopAllCoroutines;
		lockItem.isKinematic = true;
		lockItem.velocity = Vector2.zero;
		lockItem.transform.position = _initPosLock;
		_jelena.position = _initPosJelenna;
		_ogre.position = _initPosTroll;
		// An x scale of -3.5 is the resting facing. eventConversation sets it to +3.5 and back
		// during the chase.
		jelenaAnim.transform.localScale=new Vector3(-3.5f,3.5f,3.5f);
		_conversation.canShowConversationEvent=false;
		lightGeneral.intensity = 1f;
		_thirdEvent=false;
		_sendSecondEvent=false;
		_sendEvent=false;
		lightHaimrik.transform.parent=_lightHaimrikParent;
		for (int i = 0; i < desableColliders.Count; i++) {
			desableColliders [i].SetActive (true);
		}

		for (int i = 0; i < desableImgOgre.Count; i++) {
			if (i != 2) {
				desableImgOgre [i].SetActive (true);
			} else {
				desableImgOgre [i].SetActive (false);
			}
		}
		// To end a dialogue left open by the reset, the index is pushed past the end of dialogList
		// (Count + 1) and then showNextMessage is called.
		if (_conversation.conversationUI.currentConversation != null && !_conversation.finaliceConversation) {
			_conversation.conversationUI.currentConversation.indexConversation = _conversation.conversationUI.currentConversation.dialogList.Count +1;
			_conversation.conversationUI.showNextMessage (false);
			Debug.Log("Entrara a eliminar la conversacion!!");

		}
		ogreAnim.Play("Idle");
		_conversation.canShowConversationEvent=false;
	}

	public void changeDarkWord()
	{
		// Each pass shows the dark line and hides the normal line at the same index, and the
		// player-attached light is switched on. changeNormalWord does the reverse.
		for (int i = 0; i < _wordsLinesNormal.Count; i++) {
			_wordsLinesDarks [i].gameObject.SetActive (true);
			_wordsLinesNormal [i].gameObject.SetActive (false);
		}
		lightHaimrik.gameObject.SetActive (true);
	}

	public void changeNormalWord()
	{
		for (int i = 0; i < _wordsLinesNormal.Count; i++) {
			_wordsLinesDarks [i].gameObject.SetActive (false);
			_wordsLinesNormal [i].gameObject.SetActive (true);
		}
		lightHaimrik.gameObject.SetActive (false);
	}

	IEnumerator openTrapDoor()
	{
		// Waits one end-of-frame before touching colliders, then hides them all and brings back
		// entry 1 alone.
		yield return new WaitForEndOfFrame ();
		for (int i = 0; i < desableColliders.Count; i++) {
			desableColliders [i].SetActive (false);
		}
		desableColliders [1].SetActive (true);
		yield return new WaitForSeconds (0.2f);
		lockItem.isKinematic = false;

		lockItem.GetComponent<WordEntitySounds>().play(WordEntityState.APPEAR);
		// The lock becomes dynamic and is thrown up and to the right by a (250, 200) impulse.
		lockItem.AddForce (new Vector2 (250f, 200f), ForceMode2D.Impulse);

		PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
		// Blocks until PlayerMovement reports enabled, then switches movement and attack off
		// again. If that component never becomes enabled, the coroutine stays in this loop.
		while (!_playerMovement.enabled) {
			yield return new WaitForEndOfFrame ();
		}
		_tempPlayer.activeMovement (false);
		_tempPlayer.activeAttack (false);
		_tempPlayer.animationManager.play(States.IDLE);
		yield return new WaitForSeconds (1f);

		// White flash: on, off, then on again. The word set and the general light are swapped
		// while the screen is white, and the last 0.05 s wait hides the swap.
		whiteWall.SetActive (true);
		yield return new WaitForSeconds (0.05f);
		whiteWall.SetActive (false);
		yield return new WaitForSeconds (0.05f);
		whiteWall.SetActive (true);
		changeNormalWord ();
		lightGeneral.intensity = 1f;
		yield return new WaitForSeconds (0.05f);
		whiteWall.SetActive (false);
		yield return new WaitForSeconds (1f);

		float _initPosWall = desableColliders [0].transform.position.x;
		float _distWall = 0;

		float _initPos=_tempPlayer.transform.position.x;
		float _distHaimrik=0f;

		_tempPlayer.animationManager.play(States.WALK);
		// The player is forced to face right with a positive scale before walking.
		if(_tempPlayer.isLeft)
		{
			_tempPlayer.transform.localScale = new Vector3(120f,120f,120f);
			_tempPlayer.isLeft=false;
		}

		// Moves the player right by 67.5 units per second of frame time. The 50-unit walk takes
		// about 0.74 s.
		while(_tempPlayer.transform.position.x < _initPos+50f)
		{
			_distHaimrik = _tempPlayer.transform.position.x + 67.5f * Time.deltaTime;
			_tempPlayer.transform.position = new Vector2 (_distHaimrik, _tempPlayer.transform.position.y);
			yield return new WaitForEndOfFrame ();
		}
		_tempPlayer.discardHandItem();
		
		_tempPlayer.animationManager.play(States.IDLE);
		lockItem.isKinematic = true;
		// Fades out and then calls inFade, which fades in and calls finalFade, completing the
		// chain.
		_fade.startFade (false, 5f, 0.1f, inFade);
	}

	/// <summary>
	/// Runs while the screen is faded. It turns the player left, moves the player to
	/// pointToAppearHaimrik, stops camera following and pins the camera at (0, -2500, -1500).
	/// </summary>
	private void inFade()
	{
		_tempPlayer.activeThrow(false);
		_tempPlayer.animationManager.play(States.IDLE);
		_tempPlayer.transform.localScale= new Vector3(-120f,120f,120f);
		_tempPlayer.transform.position=pointToAppearHaimrik.position;
		Camera.main.GetComponent<CameraWordsLevel>().movementEnabled=false;
		Camera.main.transform.position = new Vector3(0f, -2500f, -1500f);
		jelenaAnim.Play("JalennaDeFreezeIdle");
		_fade.startFade(true, 5f, 0.1f, finalFade);
	}

	/// <summary>
	/// Restores only movement, flip, jump and dash. Down, attack and throw stay as the earlier
	/// steps left them.
	/// </summary>
	private void finalFade()
	{
		_tempPlayer.animationManager.play(States.IDLE);
		_tempPlayer.canFlip=true;
		_tempPlayer.activeMovement(true);
		_tempPlayer.activeFlip(true);
		_tempPlayer.activeJump(true);
		_tempPlayer.activeDash(true);
	}

	void Update()
	{
		if(_isInAnim)
		{
			_tempPlayer.activeJump (false);
			_tempPlayer.activeFlip (false);
		}
		
	}

	/// <summary>
	/// A shorter variant of openTrapDoor: it does not wait for PlayerMovement, sets the lock
	/// kinematic straight after the throw, uses 0.1 s flashes and walks 200 units.
	/// </summary>
	IEnumerator openTrapDoorTest()
	{
		yield return new WaitForEndOfFrame ();
		for (int i = 0; i < desableColliders.Count; i++) {
			desableColliders [i].SetActive (false);
		}
		desableColliders [1].SetActive (true);
		lockItem.isKinematic = false;
		lockItem.AddForce (new Vector2 (250f, 200f), ForceMode2D.Impulse);
		PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
		_tempPlayer.activeMovement (false);
		_tempPlayer.activeAttack (false);
		_tempPlayer.animationManager.play(States.IDLE);
		lockItem.isKinematic = true;
		yield return new WaitForSeconds (1f);

		whiteWall.SetActive (true);
		yield return new WaitForSeconds (0.1f);
		whiteWall.SetActive (false);
		yield return new WaitForSeconds (0.1f);
		whiteWall.SetActive (true);
		changeNormalWord ();
		lightGeneral.intensity = 1f;
		yield return new WaitForSeconds (0.1f);
		whiteWall.SetActive (false);
		yield return new WaitForSeconds (0.5f);

		float _initPos=_tempPlayer.transform.position.x;
		float _distHaimrik=0f;

		_tempPlayer.animationManager.play(States.WALK);
		while(_tempPlayer.transform.position.x < _initPos+200f)
		{
			_distHaimrik = _tempPlayer.transform.position.x + 67.5f * Time.deltaTime;
			_tempPlayer.transform.position = new Vector2 (_distHaimrik, _tempPlayer.transform.position.y);
			yield return new WaitForEndOfFrame ();
		}
		_fade.startFade (false, 5f, 0.1f, inFade);
	}

	IEnumerator eventConversation()
	{
		// _isInAnim makes Update keep jump and flip off for the whole sequence. It is cleared at
		// the end and in finalice.
		_isInAnim=true;
		yield return new WaitForEndOfFrame();
		PlayerMovement _playerMovement = _tempPlayer.GetComponent<PlayerMovement>();
		Flip _playerFlip = _tempPlayer.GetComponent<Flip>();

		// Restarting is blocked while the dialogue runs and allowed again once the ogre attack
		// starts.
		GlobalValues.set(ConstValues.CAN_RESTART, false);
		_conversation.canShowConversationEvent=true;
		_conversation.showConversation(string.Empty);
		// Re-applies the player lock every frame until the conversation reports it has finished,
		// so a control turned back on mid-dialogue is switched off again.
		while(!_conversation.finaliceConversation)
		{
			_tempPlayer.activeJump (false);
			if(_playerMovement.enabled){
				_tempPlayer.canFlip=false;
				_tempPlayer.activeMovement (false);
				_tempPlayer.activeFlip (false);
				_tempPlayer.activeJump (false);
				_tempPlayer.activeDash (false);
				_tempPlayer.activeDown (false);
				_tempPlayer.activeThrow(false);
				_tempPlayer.animationManager.play(States.IDLE);
				_tempPlayer.transform.localScale = new Vector3(-120f,120f,120f);
			}
			if(_playerFlip.enabled){
				_tempPlayer.canFlip = false;
				_tempPlayer.activeFlip (false);
			}
			yield return new WaitForEndOfFrame();
		}
		_conversation.canShowConversationEvent=false;
		_cameraWords.changePos=false;
		_tempPlayer.canFlip=false;
		_tempPlayer.activeMovement (false);
		_tempPlayer.activeFlip (false);
		_tempPlayer.activeJump (false);
		_tempPlayer.activeDash (false);
		_tempPlayer.activeDown (false);
		_tempPlayer.activeThrow(false);

		ogreAnim.Play("Attack");
		// The ogre jumps to local x -73 and then to -45 half a second later. It is set to -45
		// again before the run, which starts from that spot.
		_ogre.transform.localPosition=new Vector3(-73,-18.4f);
		GlobalValues.set(ConstValues.CAN_RESTART, true);
		yield return new WaitForSeconds(0.5f);
		_ogre.transform.localPosition=new Vector3(-45,-18.4f);
		ogreAnim.GetComponent<WordEntitySounds>().play(WordEntityState.WAIT);
		_tempPlayer.animationManager.play("Haimrik_HorseReaction");
		_cameraWords.startEartquakeEffect(8,8f,1,0.1f);
		particles.SetActive(true);
		
		for (int i = 0; i < desableImgOgre.Count; i++) {
			if (i != 2) {
				desableImgOgre [i].SetActive (false);
			} else {
				desableImgOgre [i].SetActive (true);
			}
		}
		yield return new WaitForSeconds (2.5f);
		_ogre.transform.localPosition=new Vector3(-45,-18.4f);
		float _distanceToPlayer = _ogre.position.x;
		float _distOgre = 0;
		float _distJelena = 0;
		ogreAnim.Play("Run");
		jelenaAnim.Play("JalennaHurryRun");
		_tempPlayer.animationManager.play("Haimrik_HorseReaction");

		// The ogre runs 270 units per second and stops after 650 units, about 2.4 s. The other
		// character moves at 297 per second over the same frames.
		while(_ogre.position.x < _distanceToPlayer +650f)
		{
			_distOgre = _ogre.position.x + 270 * Time.deltaTime;
			_ogre.position = new Vector2(_distOgre, _ogre.position.y);
			_distJelena = _jelena.position.x + 297f * Time.deltaTime;
			_jelena.position = new Vector2(_distJelena, _jelena.position.y);
			yield return new WaitForEndOfFrame();
		}
		jelenaAnim.Play("jelena_sad");
		jelenaAnim.transform.localScale = new Vector3(3.5f,3.5f,3.5f);
		ogreAnim.Play("Attack");
		ogreAnim.GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK);
		_tempPlayer.animationManager.play("Haimrik_HorseReaction");
		_tempPlayer.soundControllerEntity.play(WordEntityState.HURT);
		yield return new WaitForSeconds (0.75f);
		_tempPlayer.animationManager.play("DashBack");
		// A (2000, 700) impulse knocks the player up and to the right. Entry 1 of
		// desableColliders, active since the door opened, is then switched off.
		_tempPlayer.rigibody.AddForce (new Vector2 (2000f, 700f), ForceMode2D.Impulse);
		desableColliders [1].SetActive (false);
		jelenaAnim.transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
		yield return new WaitForSeconds(2f);
		_tempPlayer.canFlip=true;
		_tempPlayer.activeMovement(true);
		_tempPlayer.activeFlip(true);
		_tempPlayer.activeJump(true);
		_tempPlayer.activeDash(true);
		_tempPlayer.activeDown(true);
		_tempPlayer.activeThrow(true);
		_tempPlayer.transform.localScale = new Vector3(120f,120f,120f);
		_isInAnim = false;
		// Controls are handed back in full two seconds after the knockback, and the level manager
		// then moves on to the next level.
		_levelManager.activeNextLevel ();
	}

	void startAudio()
	{
	}
}
}
