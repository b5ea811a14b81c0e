/*
 * Runs a two-character scrolling level that ends only after Madeleine and the other player have
 * both entered their end triggers. Awake wires the end triggers and the floor actors, and
 * initialize readies the portcullises, chain, lever trap and Madeleine, placing her either at her
 * start pose or at a recorded checkpoint. When the floor's NPC actor walks toward the side
 * getMovementSide reports, moveFloor slides the word line the other way and zeroes Madeleine's
 * movement multiplier, so the scenery moves instead of her. Other scene objects drive progress
 * through the public calls for portcullises, the lever trap, environments, anthropomorphization
 * and checkpoints.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;


public class LevelWitterMadeleineTheWall : ScrollableLevelController {
	[SerializeField] private PlayerMadeleine _playerMadeleine;
	[SerializeField] private Portcullis[] _portcullis;
	[SerializeField] private MadeleinePlantsAndTrees _madeleinePlantsAndTrees;
	[SerializeField] private Word _witterSoilWord;
	[SerializeField] private BreakableChain _chain;
	[SerializeField] private MadeleineLeverTrap _leverTrap;
	[SerializeField] private ColliderEventsController _madeleineFinal;
	[SerializeField] private ColliderEventsController _witterFinal;
	/// <summary>
	/// Single-slot callback raised only by activateFirstLinePortcullis when the first portcullis is
	/// closed; assigning it replaces any earlier listener.
	/// </summary>
	public System.Action portcullisWasClosed;

	private TransformBackup _madeleineBackup;
	/// <summary>
	/// Both reach flags must be true before the level ends, and _levelEndActivated stops the end
	/// from firing twice.
	/// </summary>
	bool _madeleineReachFinal, _witterReachFinal, _levelEndActivated;
	bool _checkPointSaved;
	TransformBackup _madeleineCheckPoint;
	List<TransformBackup> _checkpointBackup;
	Vector3 _playerBackupPosition;

	void Awake () {
		base.Awake();
		_playerMadeleine = FindObjectOfType<PlayerMadeleine> ();
		secondPlayer = _playerMadeleine;
		firstPlayer = FindObjectOfType<PlayerBase> ();

		// Index 0 scrolls with Madeleine and index 1 with the other player; loadCheckPoint relies
		// on this order.
		_floorElements [0].actor = secondPlayer.transform;
		_floorElements [1].actor = firstPlayer.transform;
		// Captured once in Awake, this pose is what a non-checkpoint initialize restores.
		_madeleineBackup = new TransformBackup (_playerMadeleine.transform, false);
		_madeleineFinal.triggerEventHandler = madeleineReachFinal;
		_witterFinal.triggerEventHandler = witterReachFinal;
		// Only Awake clears this flag, so once a checkpoint is recorded every later initialize
		// restarts from it.
		_checkPointSaved = false;
		_checkpointBackup = new List<TransformBackup>();
	}
	
	protected override void initialize (WordsLevel level) {
		base.initialize(level);
		_madeleinePlantsAndTrees.initialize();
		_playerReference = _level.levelsManager.player;
		for(int i=0; i<_portcullis.Length; i++){
			_portcullis[i].initialize();
			_portcullis[i].activate();
		}
		// The checkpoint branch starts the chain's disconnection instead of initializing the
		// chain; in both branches Madeleine is placed before her own initialize runs.
		if(_checkPointSaved){
			loadCheckPoint();
		}
		else{
			_madeleineBackup.pasteTransformData(_playerMadeleine.transform);
			_chain.initialize();
		}
		_playerMadeleine.initialize(_level);
		_leverTrap.initialize();
		// Clearing the reach flags means both end triggers must be entered again after a restart.
		_madeleineReachFinal = false;
		_witterReachFinal = false;
		_levelEndActivated = false;
		GetComponent<SwitchCooperativePlayers>().initialize(firstPlayer, secondPlayer);
		_initialized = true;
	}
	protected override void finalize (WordsLevel level) {
		base.finalize(level);
		_playerMadeleine.finalize();
		_chain.finalize();
	}

	protected void Update(){
		base.Update();
		if(!_initialized){
			return;
		}
	}

	protected override void moveFloor(ScrollableLevelController.ScrollingFloorInfo info){
		base.moveFloor (info);
		if(info.actor.tag == "Npc"){
			int actorSide = (int)Mathf.Sign(info.actor.transform.localScale.x);
			// Example: at speed 200 and a 0.02 s frame the word line moves 4 units right while
			// Madeleine's multiplier is 0, so she holds still and the line moves past her.
			if(!_playerMadeleine.isDead() && _playerMadeleine.isMovingLeft && !floorIsLocked(info, actorSide)){
				if(getMovementSide(info.actor.position.x) == -1){
					info.wordline.transform.position += Vector3.right * info.speed * Time.deltaTime;
					_playerMadeleine.setMovementMultiplierTo_0();
					moveOtherLineElements(Vector3.right, info);
					return;
				}
			}
			if(!_playerMadeleine.isDead() && _playerMadeleine.isMovingRight && !floorIsLocked(info, actorSide)){
				if(getMovementSide(info.actor.position.x) == 1){
					info.wordline.transform.position += Vector3.left * info.speed * Time.deltaTime;
					_playerMadeleine.setMovementMultiplierTo_0();
					moveOtherLineElements(Vector3.left, info);
					return;
				}
			}
			// Reached only when no branch returned, so any frame without a shift restores
			// Madeleine's normal speed.
			_playerMadeleine.setMovementMultiplierTo_1();
		}
	}

	protected override void setNPCSpeedToNormal(){
		_playerMadeleine.setMovementMultiplierTo_1();
	}

	public void activateFirstLinePortcullis(){
		for(int i=0; i<_portcullis.Length; i++){
			_portcullis[i].activate();
		}
		// Only the first portcullis is checked, so the array needs at least one element.
		if(!_portcullis[0].isOpen && portcullisWasClosed != null){
			portcullisWasClosed();
		}
	}
	
	public void registerEnvironmentInLevel(Environment environment){
		_level.setCurrentEnvironment(environment);
	}

	public void activateAnthropomorphization(){
		Debug.Log("<color=red>--- ANTHROPOMORPHIZE ---</color>");
		_madeleinePlantsAndTrees.transformToNatureGuardian();
		if(_witterSoilWord.entitiesData[0].entity.GetComponent<SoilMadeleineWitterAI>().readyForMorphing){
			_witterSoilWord.entitiesData[0].entity.finalize();
			_witterSoilWord.summonEntity(0);
		}
	}

	public void activateLeverTrap(){
		_leverTrap.activate();
	}

	public void registerCheckPoint(){
		// Only the first call records; later gate contacts leave the saved state untouched.
		if(_checkPointSaved){
			return;
		}
		// A fixed world position for the levels manager's player, not read from any transform.
		_playerBackupPosition = new Vector3(0f, -177.404f, -406.1358f);
		_madeleineCheckPoint = new TransformBackup(_playerMadeleine.transform, false);
		_checkPointSaved = true;
	}

	public void loadCheckPoint(){
		// Madeleine stays inactive while the floors shift and her pose is pasted, so her Update
		// and trigger callbacks can't run partway through the move.
		_playerMadeleine.gameObject.SetActive(false);
		moveFloorFixedDistance(_floorElements[0], -3100f);
		moveFloorFixedDistance(_floorElements[1], -2400f);
		_level.levelsManager.player.transform.position = _playerBackupPosition;
		_madeleineCheckPoint.pasteTransformData(_playerMadeleine.transform);
		_chain.startChainDesconection();
		_playerMadeleine.gameObject.SetActive(true);
	}

	private void madeleineReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		// Only entering counts; leaving the trigger never clears the flag.
		if(!onEnter){
			return;
		}
		Debug.Log ("<color=red>madeleineReachFinal</color>");
		if(hitObject.tag == "Player"){
			_madeleineReachFinal = true;
			validateLevelAchievedConditions();
		}
	}

	private void witterReachFinal(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId){
		if(!onEnter){
			return;
		}
		Debug.Log ("<color=red>witterReachFinal</color>");
		if(hitObject.tag == "Player"){
			_witterReachFinal = true;
			validateLevelAchievedConditions();
		}
	}

	/// <summary>
	/// Example: Madeleine arrives first and only her flag is set; when the other player arrives
	/// both are true, activateNextLevel runs once, and the guard blocks any re-entry.
	/// </summary>
	private void validateLevelAchievedConditions(){
		if(_levelEndActivated){
			return;
		}
		if(_madeleineReachFinal && _witterReachFinal){
			activateNextLevel();
			_levelEndActivated = true;
		}
	}

	public bool portcullisOpen{
		// Reflects only the first portcullis.
		get{ return _portcullis[0].isOpen; }
	}
}
