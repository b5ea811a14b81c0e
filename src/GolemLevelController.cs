/*
 * Runs a side-scrolling golem level in which the player is held at a right-hand boundary while the
 * golem, registered objects, floors, parallax and tiers of repeating word lines slide left at
 * speed units per second. Awake copies the inspector line sets into fixed tier arrays,
 * setPlayerReference places the first two tiers once entities exist, and resetLevel rebuilds
 * either that opening layout or, after setSecondPhase, a layout starting on tier three. Each
 * two-segment tier leapfrogs a segment ahead of its partner while it loops. transformLevelText
 * stops the current tier looping and chains the next tier behind it.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections;
using System.Collections.Generic;
using System;

public class GolemLevelController : MonoBehaviour {

	/// <summary>
	/// World x past which the player is clamped back; only frames where the player crosses it
	/// scroll the level.
	/// </summary>
	public float spaceRight;
  /// <summary>
  /// Units per second the level moves left while the player is clamped; resetLevel sets it to 800.
  /// </summary>
  public float speed;
	/// <summary>
	/// Its y and z are given to every moving line each frame, and its x is the cutoff used when
	/// choosing which segment to chain after.
	/// </summary>
	public Transform startInidicador;
	/// <summary>
	/// A segment whose endLineIndicator passes left of this x is recycled or retired.
	/// </summary>
	public Transform endIndicator;
	public Transform playerPos;
	public Word golem;
  public LoopParallax _parallax;
  public GameObject hudRock;
	public Word[] slingshots;

	[Serializable]
	public class WordlinesRepeat{
		public Transform line;
		public Transform endLineIndicator;


		/// <summary>
		/// Checked by Update for tiers two to four only; the first and fifth tiers move regardless
		/// of it.
		/// </summary>
		public bool movementEnabled {
			get;
			set;
		}
	}


  public Transform[] floors;
  public Word[] fallingWords;
	public WordlinesRepeat[] initialFirstLines;
	public WordlinesRepeat[] initialSecondLines;
	public WordlinesRepeat[] initialThirdLines;
	public WordlinesRepeat[] initialFourthLines;
	public WordlinesRepeat[] initialFifthLines;

  /// <summary>
  /// Working copies of each tier: one segment for the first, two for the rest; Awake fills them, so
  /// each inspector array needs at least that many entries.
  /// </summary>
  WordlinesRepeat[] _firstLines = new WordlinesRepeat[1];
	WordlinesRepeat[] _secondLines = new WordlinesRepeat[2];
	WordlinesRepeat[] _thirdLines = new WordlinesRepeat[2];
	WordlinesRepeat[] _fourthLines = new WordlinesRepeat[2];
	WordlinesRepeat[] _fifthLines = new WordlinesRepeat[2];
  WordsLevel _level;
  Player _player;

	/// <summary>
	/// The Moving flags gate each tier in Update; the Loop flags choose between recycling a passed
	/// segment behind its partner and retiring it.
	/// </summary>
	bool _firstLinesMoving;
	bool _secondLinesMoving;
	bool _secondLineLoop = true;
	bool _thirdLinesMoving;
	bool _thirdLineLoop = true;
	bool _fourthLinesMoving;
	bool _fourthLineLoop = true;
	bool _fifthLinesMoving;

  GolemAI _aiGolem;
	TextMesh _hudText;
  bool _secondPhase;
  Vector3 _posGolem;
  SummonGolemSecondPhase _getGolemSecondPhase;
  /// <summary>
  /// Transforms scrolled together with the level; addObject puts them in for a limited time.
  /// </summary>
  List<Transform> _objectsMoveLevel = new List<Transform>();
  /// <summary>
  /// Parking spot for lines not in use.
  /// </summary>
  Vector3 posOut = new Vector3(0f, 500f,0f);
  /// <summary>
  /// The shooting tutorial is shown once per run; only the first-phase reset re-arms it.
  /// </summary>
  bool _showTutoSling = true;

	void Awake () {
    this._level = GetComponent<WordsLevel>();
    // resetLevel uses _player and _aiGolem, which are only assigned in setPlayerReference.
    this._level.initializeEvent += resetLevel;
    this._level.entitiesCreatedEvent += setPlayerReference;

		_firstLines[0] = initialFirstLines[0];
		_secondLines[0] = initialSecondLines[0];
		_secondLines[1] = initialSecondLines[1];
		_thirdLines[0] = initialThirdLines[0];
		_thirdLines[1] = initialThirdLines[1];
		_fourthLines[0] = initialFourthLines[0];
		_fourthLines[1] = initialFourthLines[1];
		_fifthLines[0] = initialFifthLines[0];
		_fifthLines[1] = initialFifthLines[1];
	}

  void Start (){
		_hudText = hudRock.GetComponentInChildren<TextMesh>();
    // Second-phase golem spot, 400 units right of playerPos at fixed y and z, taken once here so
    // later moves of playerPos don't change it.
    _posGolem = new Vector3(this.playerPos.position.x + 400, -446.88f, -159.6f);
    _getGolemSecondPhase = GetComponentInChildren<SummonGolemSecondPhase>();
  }

  void setPlayerReference(WordsLevel level){
    
    // Unsubscribes itself so the wiring below runs once even if entities are created again.
    this._level.entitiesCreatedEvent -= setPlayerReference;
    this._player = this._level.levelsManager.player;
    this._level.levelsManager.levelAchievedEvent += levelAchieved;
    this._player.deathStartEvent += eventPlayerDeath;

		setInitLines();
		// Attaches the rock HUD to the player so it follows, 3.4 units above its origin.
		hudRock.transform.parent = _player.transform;
		hudRock.transform.localPosition = Vector3.zero;
		hudRock.transform.localPosition += new Vector3 (0f,3.4f,0f);

    // The golem word's first entity carries the AI that Update and the reset and phase calls talk
    // to.
    _aiGolem = golem.entitiesData[0].entity.GetComponent<GolemAI>();
		foreach (Word item in slingshots) {
			// Whichever slingshot initializes first triggers the tutorial; tutoSling ignores the
			// rest.
			item.entitiesData[0].entity.initializedEvent += tutoSling;
		}
	}

	void tutoSling(WordEntity entity){
		if(_showTutoSling){
			_player.tutorialDetector.tutoShoot();
			_showTutoSling = false;
		}
	}

  void eventPlayerDeath(){
    _aiGolem.eventPlayerDeath();
  }
  /// <summary>
  /// Chains the opening layout: tier one starts 3350 left of startInidicador, second-tier segment 0
  /// starts at tier one's end, and segment 1 at segment 0's end. Each step reads an
  /// endLineIndicator moved by the step before, so the order matters.
  /// </summary>
  void setInitLines(){
		_firstLines[0].line.position = startInidicador.position;
		_firstLines[0].line.position += new Vector3(-3350, 0, 0);
    _player.transform.position = playerPos.position;

		_firstLines[0].movementEnabled = true;
		_secondLines[0].line.position = new Vector3(this._firstLines[0].endLineIndicator.position.x,startInidicador.position.y,startInidicador.position.z);
		_secondLines[1].line.position = new Vector3(this._secondLines[0].endLineIndicator.position.x,startInidicador.position.y,startInidicador.position.z);
		_secondLines[0].movementEnabled = true;
		_secondLines[1].movementEnabled = true;
		_thirdLines[0].line.gameObject.SetActive(false);
		_thirdLines[1].line.gameObject.SetActive(false);
		_fourthLines[0].line.gameObject.SetActive(false);
		_fourthLines[1].line.gameObject.SetActive(false);
		_fifthLines[0].line.gameObject.SetActive(false);
		_fifthLines[1].line.gameObject.SetActive(false);

		_firstLinesMoving = true;
		_secondLinesMoving = true;
  }

  /// <summary>
  /// Handles the level's initializeEvent; pending Invokes such as the celebration and next-level
  /// load, running coroutines and the scroll list are dropped first.
  /// </summary>
  void resetLevel(WordsLevel level){
		Debug.Log("resetGolemLevel");
		CancelInvoke();
		StopAllCoroutines();
		_objectsMoveLevel.Clear();

		// Every segment, hidden ones included, gets its children restored so a later enable starts
		// from a clean line.
		foreach (var item in _firstLines) {
			resetLine(item);
		}
		foreach (var item in _secondLines) {
			resetLine(item);
		}
		foreach (var item in _thirdLines) {
			resetLine(item);
		}
		foreach (var item in _fourthLines) {
			resetLine(item);
		}
		foreach (var item in _fifthLines) {
			resetLine(item);
		}
    BatteringAI.resetBatterings();

    Debug.Log("_player: " + _player);
		this._player.speed = 500f;
    speed = 800;

    _aiGolem.resetGolem();

    _player.tutorialDetector.removeTutorials();
		// Second phase reuses the setInitLines scheme with tier three in the lead: segment 0 at
		// 3350 left of the start, segment 1 at segment 0's end, and all other tiers hidden and
		// stopped.
		if(_secondPhase){
      _thirdLines[0].line.position = startInidicador.position;
      _thirdLines[0].line.position += new Vector3(-3350, 0, 0);

      _player.transform.position = playerPos.position;

      _thirdLines[1].line.position = new Vector3(this._thirdLines[0].endLineIndicator.position.x,startInidicador.position.y,startInidicador.position.z);

      _firstLines[0].line.gameObject.SetActive(false);
      _secondLines[0].line.gameObject.SetActive(false);
      _secondLines[1].line.gameObject.SetActive(false);
      _fourthLines[0].line.gameObject.SetActive(false);
      _fourthLines[1].line.gameObject.SetActive(false);
      _fifthLines[0].line.gameObject.SetActive(false);
      _fifthLines[1].line.gameObject.SetActive(false);

      _thirdLines[0].line.gameObject.SetActive(true);
      _thirdLines[1].line.gameObject.SetActive(true);

      _firstLines[0].movementEnabled = false;
      _secondLines[0].movementEnabled = false;
      _secondLines[1].movementEnabled = false;
      _fourthLines[0].movementEnabled = false;
      _fourthLines[1].movementEnabled = false;
      _fifthLines[0].movementEnabled = false;
      _fifthLines[1].movementEnabled = false;

      _thirdLines[0].movementEnabled = true;
      _thirdLines[1].movementEnabled = true;

      _firstLinesMoving = false;
      _secondLinesMoving = false;
      _fourthLinesMoving = false;
      _fifthLinesMoving = false;

      _thirdLinesMoving = true;

      _thirdLineLoop = true;
      _fourthLineLoop = true;

			// Unused segments are parked at posOut.
			this._firstLines[0].line.position = posOut;
			this._secondLines[0].line.position = posOut;
			this._secondLines[1].line.position = posOut;
			this._fourthLines[0].line.position = posOut;
			this._fourthLines[1].line.position = posOut;
			this._fifthLines[0].line.position = posOut;
			this._fifthLines[1].line.position = posOut;
      // Second-phase-only step; the first-phase branch below leaves this collider alone.
      _getGolemSecondPhase.enableCollider();
    }else{
      // setInitLines only hides tiers three to five, so the first two tiers are reactivated here
      // in case a previous run hid them.
      setInitLines();
		  _firstLines[0].line.gameObject.SetActive(true);
		  _secondLines[0].line.gameObject.SetActive(true);
		  _secondLines[1].line.gameObject.SetActive(true);
		  _thirdLines[0].movementEnabled = false;
		  _thirdLines[1].movementEnabled = false;
		  _fourthLines[0].movementEnabled = false;
		  _fourthLines[1].movementEnabled = false;
		  _fifthLines[0].movementEnabled = false;
		  _fifthLines[1].movementEnabled = false;

		  _thirdLinesMoving = false;
		  _fourthLinesMoving = false;
		  _fifthLinesMoving = false;

		  _secondLineLoop = true;
		  _thirdLineLoop = true;
		  _fourthLineLoop = true;

			this._thirdLines[0].line.position = posOut;
			this._thirdLines[1].line.position = posOut;
			this._fourthLines[0].line.position = posOut;
			this._fourthLines[1].line.position = posOut;
			this._fifthLines[0].line.position = posOut;
			this._fifthLines[1].line.position = posOut;

			// Re-arms the slingshots and their tutorial and hides the rock HUD for a fresh first
			// phase.
			foreach (Word item in slingshots) {
				item.GetComponent<BoxCollider2D>().enabled = true;
			}
			_showTutoSling = true;
			hudRock.SetActive(false);
		}

  }

  public void activateGolemSecondPhase() {
    // Sends the golem to the spot computed in Start.
    _aiGolem.secondPhase(_posGolem);
  }

	/// <summary>
	/// Celebration after 1.5 s and the next level after 5.5 s; Invoke looks methods up by name, so
	/// renaming them breaks this, and a resetLevel in between cancels both.
	/// </summary>
	public void golemDie() {
		Invoke("playerCelebration", 1.5f);
		Invoke("loadNextLevel", 5.5f);
	}
	void playerCelebration() {
		_player.showCelebration();
	}

  void loadNextLevel() {
    _level.levelsManager.activeNextLevel();
  }
  /// <summary>
  /// Drops the handlers added in Awake and setPlayerReference so this controller stops reacting to
  /// resets, deaths and slingshots once the level is done.
  /// </summary>
  void levelAchieved(WordsLevel level) {
    this._level.initializeEvent -= resetLevel;
    this._level.levelsManager.levelAchievedEvent -= levelAchieved;
    this._player.deathStartEvent -= eventPlayerDeath;
		foreach (Word item in slingshots) {
			item.entitiesData[0].entity.initializedEvent -= tutoSling;
		}
  }
  // Update is called once per frame
	void Update () {
		// Nothing runs until setPlayerReference has supplied the player.
		if(_player == null){
			return;
		}
		// After the tutorial has shown, starting a custom attack clears it.
		if(!_showTutoSling && _player.inCustomAttackAnimation){
			_player.tutorialDetector.removeTutorials();
		}
    // Scrolling happens only on frames where the player pushes past spaceRight. The player is
    // snapped back, and everything else moves by speed * deltaTime; with speed 800 and a 0.02 s
    // frame, each object moves 16 units left.
    if(this._player.transform.position.x > spaceRight){

      this._player.transform.position = new Vector3(spaceRight, _player.transform.position.y, _player.transform.position.z);
      // While chasing, the golem is left to its own AI movement.
      if(_aiGolem.currentState != WordEntityState.CHASE){
        float x = golem.entitiesData[0].entity.transform.position.x - speed * Time.deltaTime;
        golem.entitiesData[0].entity.transform.position = new Vector3(x, golem.entitiesData[0].entity.transform.position.y, golem.entitiesData[0].entity.transform.position.z);
      }
      foreach (var item in _objectsMoveLevel) {
        // Entries can stay listed for up to their time limit after being destroyed, and Unity's
        // null check skips them.
        if(item != null){

          float x = item.position.x - speed * Time.deltaTime;
          item.position = new Vector3(x, item.position.y, item.position.z);
        }
      }
      //parallax
      _parallax.updatePlanes(1f);

      for(int i=0;i<floors.Length;i++){
        floors[i].Translate(-speed * 1f*Time.deltaTime, 0f, 0f);
        // Floors wrap around: one that reaches x -5000 or less is shifted right by 15878.5, so a
        // floor at -5010 moves to 10868.5.
        if(floors[i].position.x<-5000){
        	floors[i].Translate(15878.5f, 0f, 0);
        }
      }
      // Tier one never loops; once its end passes endIndicator it stays hidden until the next
      // reset.
      if(_firstLinesMoving){
				float x = this._firstLines[0].line.position.x - speed * Time.deltaTime;
        this._firstLines[0].line.position = new Vector3(x, startInidicador.position.y, startInidicador.position.z);
        if(_firstLines[0].endLineIndicator.position.x < endIndicator.position.x){
          _firstLinesMoving = false;
					this._firstLines[0].line.gameObject.SetActive(false);

        }
      }
      if(_secondLinesMoving){
        for (int i = 0; i < this._secondLines.Length; i++) {
					if(this._secondLines[i].movementEnabled){
						float x = this._secondLines[i].line.position.x - speed * Time.deltaTime;
		        this._secondLines[i].line.position = new Vector3(x, startInidicador.position.y, startInidicador.position.z);
					}
					// While looping, a segment whose end passes endIndicator jumps to its
					// partner's end x, keeping its own y and z, and resetLine restores its
					// contents. For example, with endIndicator at 0, segment 0 ending at -10 and
					// segment 1 ending at 4000, segment 0 is placed at 4000.
					if(this._secondLineLoop){
	          if(this._secondLines[i].endLineIndicator.position.x < endIndicator.position.x){
	            Vector3 restartPosition = i == 0 ? this._secondLines[1].endLineIndicator.position : this._secondLines[0].endLineIndicator.position;
							restartPosition.y = this._secondLines[i].line.transform.position.y;
							restartPosition.z = this._secondLines[i].line.transform.position.z;

							this._secondLines[i].line.transform.position = restartPosition;
							resetLine(this._secondLines[i]);
	          }
					}else{
						if(this._secondLines[i].endLineIndicator.position.x < endIndicator.position.x){
							this._secondLines[i].line.gameObject.SetActive(false);
							this._secondLines[i].movementEnabled = false;
							this._secondLines[i].line.position = new Vector3(0f,0f,0f);

							if(!this._secondLines[0].movementEnabled && !this._secondLines[1].movementEnabled){
								this._secondLinesMoving = false;
							}
						}
					}
        }
      }
      // Same recycle-or-retire handling as the second tier.
      if(_thirdLinesMoving){
        for (int i = 0; i < this._thirdLines.Length; i++) {
					if(this._thirdLines[i].movementEnabled){
						float x = this._thirdLines[i].line.position.x - speed * Time.deltaTime;
		        this._thirdLines[i].line.position = new Vector3(x, startInidicador.position.y, startInidicador.position.z);
					}

					if(this._thirdLineLoop){
	          if(this._thirdLines[i].endLineIndicator.position.x < endIndicator.position.x){
	            Vector3 restartPosition = i == 0 ? this._thirdLines[1].endLineIndicator.position : this._thirdLines[0].endLineIndicator.position;
							restartPosition.y = this._thirdLines[i].line.transform.position.y;
							restartPosition.z = this._thirdLines[i].line.transform.position.z;

							this._thirdLines[i].line.transform.position = restartPosition;
	            resetLine(this._thirdLines[i]);
	          }
					}else{
						if(this._thirdLines[i].endLineIndicator.position.x < endIndicator.position.x){
							this._thirdLines[i].line.gameObject.SetActive(false);
							this._thirdLines[i].movementEnabled = false;
							this._thirdLines[i].line.position = new Vector3(0f,0f,0f);
							if(!this._thirdLines[0].movementEnabled && !this._thirdLines[1].movementEnabled){
								this._thirdLinesMoving = false;
							}
						}
					}
        }
      }
      // Same recycle-or-retire handling as the second tier.
      if(_fourthLinesMoving){
        for (int i = 0; i < this._fourthLines.Length; i++) {
					if(this._fourthLines[i].movementEnabled){
						float x = this._fourthLines[i].line.position.x - speed * Time.deltaTime;
		        this._fourthLines[i].line.position = new Vector3(x, startInidicador.position.y, startInidicador.position.z);
					}
					if(this._fourthLineLoop){
	          if(this._fourthLines[i].endLineIndicator.position.x < endIndicator.position.x){
	            Vector3 restartPosition = i == 0 ? this._fourthLines[1].endLineIndicator.position : this._fourthLines[0].endLineIndicator.position;
							restartPosition.y = this._fourthLines[i].line.transform.position.y;
							restartPosition.z = this._fourthLines[i].line.transform.position.z;

							this._fourthLines[i].line.transform.position = restartPosition;
	            resetLine(this._fourthLines[i]);
	          }
					}else{

						if(this._fourthLines[i].endLineIndicator.position.x < endIndicator.position.x){
							this._fourthLines[i].line.gameObject.SetActive(false);
							this._fourthLines[i].movementEnabled = false;
							this._fourthLines[i].line.position = new Vector3(0f,0f,0f);
							if(!this._fourthLines[0].movementEnabled && !this._fourthLines[1].movementEnabled){
								this._fourthLinesMoving = false;
							}
						}
					}
        }
      }
      // The fifth tier has no loop flag and ignores movementEnabled, so its segments keep moving
      // and recycling until resetLevel clears _fifthLinesMoving.
      if(_fifthLinesMoving){
        for (int i = 0; i < this._fifthLines.Length; i++) {
					float x = this._fifthLines[i].line.position.x - speed * Time.deltaTime;
	        this._fifthLines[i].line.position = new Vector3(x, startInidicador.position.y, startInidicador.position.z);
	        if(this._fifthLines[i].endLineIndicator.position.x < endIndicator.position.x){
            Vector3 restartPosition = i == 0 ? this._fifthLines[1].endLineIndicator.position : this._fifthLines[0].endLineIndicator.position;
						restartPosition.y = this._fifthLines[i].line.transform.position.y;
						restartPosition.z = this._fifthLines[i].line.transform.position.z;

						this._fifthLines[i].line.transform.position = restartPosition;
            resetLine(this._fifthLines[i]);
	        }
        }
      }
    }

	}

	/// <summary>
	/// Unsubscribes itself from deathStartEvent, then reloads the current scene after 2 s through a
	/// name-based Invoke.
	/// </summary>
	void resetScene(){
		this._player.deathStartEvent -= resetScene;
		Debug.Log("resetScene");
		BatteringAI.resetBatterings();
		Invoke("startResetScene", 2f);
	}
	void startResetScene(){
		Application.LoadLevel(Application.loadedLevelName);

	}

  /// <summary>
  /// foreach over a Transform visits only direct children. Each child is put back at local y and z
  /// zero, rigidbodies are made kinematic, hole traps are closed and their animator returned to
  /// "brokefloor_idle", and summoner words are re-initialized or finalized according to
  /// initializeWithLevel.
  /// </summary>
  void resetLine(WordlinesRepeat repeatLine){

    foreach (Transform item in repeatLine.line) {
      item.localPosition = new Vector3(item.localPosition.x, 0, 0);
      if(item.GetComponent<Rigidbody2D>() != null){
        item.GetComponent<Rigidbody2D>().isKinematic = true;
      }
      //reset holes
      if(item.GetComponent<HoleTrap>() != null){
        item.GetComponent<BoxCollider2D>().enabled = false;
        if(item.GetComponentInChildren<Animator>() != null){
          item.GetComponentInChildren<Animator>().Play("brokefloor_idle");
        }
      }
      Word word = item.GetComponent<Word>();
      if(word != null && word.type == Word.Type.SUMMONER){
        if(word.entitiesData[0].initializeWithLevel){
          word.entitiesData[0].entity.ToSummon().initialize();
          word.entitiesData[0].entity.ToSummon().restart();
          word.entitiesData[0].entity.GetComponent<BatteringAI>().resetBatteringLine();
        }else{
          word.entitiesData[0].entity.ToSummon().finalize();
        }
      }
    }
  }

	/// <summary>
	/// Only the earliest moving tier among two to four advances per call, and the call does nothing
	/// if none of them is moving. The second tier stays moving until both its segments retire, so a
	/// second call before then takes the second-tier branch again.
	/// </summary>
	public void transformLevelText(){
		Debug.Log("transformLevelText");
		if(_secondLinesMoving){
			_secondLineLoop = false;
      enableThirdLines();
		}else if(_thirdLinesMoving){
			_thirdLineLoop = false;
      enableFourthLines();
		}else if(_fourthLinesMoving){
			_fourthLineLoop = false;
      enableFifthLines();
    }

	}
  void enableThirdLines(){
		// Keeps the leftmost second-tier segment if its end is still at or right of
		// startInidicador and hides the other. Otherwise tier three chains after the other
		// segment. For example, with segment 0 ending at 2100, segment 1 starting at 2100 and the
		// start at 1500, segment 0 is kept, segment 1 is hidden, and tier three starts at 2100.
		int nextSelected = _secondLines[0].line.position.x < _secondLines[1].line.position.x ? 0 : 1;
		int nextRemove = nextSelected == 0 ? 1 : 0;;
		int next;
		if(_secondLines[nextSelected].endLineIndicator.position.x >= startInidicador.position.x){
			next = nextSelected;
			this._secondLines[nextRemove].line.gameObject.SetActive(false);
			this._secondLines[nextRemove].movementEnabled = false;
		}else{
			next = nextRemove;
		}
    Vector3 posLine = startInidicador.position;
    posLine.x = this._secondLines[next].endLineIndicator.position.x;
    this._thirdLines[0].line.position = posLine;
    this._thirdLines[0].movementEnabled = true;
    this._thirdLines[0].line.gameObject.SetActive(true);

    // The second third-tier segment is chained to the first one's end, read after the first has
    // been moved.
    posLine.x = this._thirdLines[0].endLineIndicator.position.x;
    this._thirdLines[1].line.position = posLine;
    this._thirdLines[1].movementEnabled = true;
    this._thirdLines[1].line.gameObject.SetActive(true);

    this._thirdLinesMoving = true;
  }

  /// <summary>
  /// Same choice as enableThirdLines, one tier further on.
  /// </summary>
  void enableFourthLines(){

		int nextSelected = _thirdLines[0].line.position.x < _thirdLines[1].line.position.x ? 0 : 1;
		int nextRemove = nextSelected == 0 ? 1 : 0;;
		Debug.ClearDeveloperConsole();
		Debug.Log("enableFourthLines");
		int next;
		if(_thirdLines[nextSelected].endLineIndicator.position.x >= startInidicador.position.x){
			next = nextSelected;
			this._thirdLines[nextRemove].line.gameObject.SetActive(false);
			this._thirdLines[nextRemove].movementEnabled = false;
			Debug.Log ("enableFourthLines: " +nextRemove);

		}else{
			next = nextRemove;
		}
    Vector3 posLine = startInidicador.position;
    posLine.x = this._thirdLines[next].endLineIndicator.position.x;
    this._fourthLines[0].line.position = posLine;
    this._fourthLines[0].movementEnabled = true;
    this._fourthLines[0].line.gameObject.SetActive(true);
    posLine.x = this._fourthLines[0].endLineIndicator.position.x;
    this._fourthLines[1].line.position = posLine;
    this._fourthLines[1].movementEnabled = true;
    this._fourthLines[1].line.gameObject.SetActive(true);

    this._fourthLinesMoving = true;
  }
  /// <summary>
  /// Same choice as enableThirdLines, with tier four feeding tier five.
  /// </summary>
  void enableFifthLines(){
		int nextSelected = _fourthLines[0].line.position.x < _fourthLines[1].line.position.x ? 0 : 1;
		int nextRemove = nextSelected == 0 ? 1 : 0;;
		int next;
		if(_fourthLines[nextSelected].endLineIndicator.position.x >= startInidicador.position.x){
			next = nextSelected;
			this._fourthLines[nextRemove].line.gameObject.SetActive(false);
			this._fourthLines[nextRemove].movementEnabled = false;
		}else{
			next = nextRemove;
		}
    Vector3 posLine = startInidicador.position;
    posLine.x = this._fourthLines[next].endLineIndicator.position.x;
    this._fifthLines[0].line.position = posLine;
    this._fifthLines[0].movementEnabled = true;
    this._fifthLines[0].line.gameObject.SetActive(true);

    posLine.x = this._fifthLines[0].endLineIndicator.position.x;
    this._fifthLines[1].line.position = posLine;
    this._fifthLines[1].movementEnabled = true;
    this._fifthLines[1].line.gameObject.SetActive(true);

    this._fifthLinesMoving = true;
  }

  void OnDrawGizmos() {
    // Shows the spaceRight boundary as a red vertical line in the editor.
    Gizmos.color = Color.red;
    Gizmos.DrawLine(new Vector3(spaceRight, -500, 0), new Vector3(spaceRight, 500));
	}
  public void removeHudRocks() {
    hudRock.SetActive(false);
  }

  /// <summary>
  /// Duplicates are ignored, and each added transform leaves the list after timeInList seconds (4
  /// by default).
  /// </summary>
  public void addObject(Transform itemObject, float timeInList = 4f){
    if(_objectsMoveLevel.Contains(itemObject)){
      return;
    }
    _objectsMoveLevel.Add(itemObject);
    StartCoroutine(removeObject(itemObject, timeInList));
  }

  /// <summary>
  /// The Contains check makes the timed removal harmless if the entry is already gone.
  /// </summary>
  IEnumerator removeObject(Transform itemObject, float time){
    yield return new WaitForSeconds(time);
    if(_objectsMoveLevel.Contains(itemObject)){
      _objectsMoveLevel.Remove(itemObject);
    }
  }
	/// <summary>
	/// Any timer started by addObject keeps running, so if the object is added again within that
	/// time, the old timer removes it early.
	/// </summary>
	public void removeObject(Transform itemObject){

    if(_objectsMoveLevel.Contains(itemObject)){
      _objectsMoveLevel.Remove(itemObject);
    }
	}
  public void setSecondPhase() {
    // Takes effect only at the next resetLevel, which then builds the tier-three layout.
    this._secondPhase = true;
  }
}
