using UnityEngine;

namespace LorriFen.Galdano
{
	public class BossLevelManager:MonoBehaviour {
        [SerializeField]
        [HideInInspector]
		GameObject _wordLine1;
        [SerializeField]
        [HideInInspector]
		GameObject _wordLine2;

        public Boss boss;
        /// <summary>
        /// These are world x bounds for the player and the boss. OnDrawGizmos draws them as
        /// vertical red lines.
        /// </summary>
        public float spaceLeft;
		public float spaceRight;
		/// <summary>
		/// These are the lowest local x each line may be scrolled to when moving left. Scrolling
		/// back to the right stops at local x 0.
		/// </summary>
		public float limitLine1;
		public float limitLine2;
        /// <summary>
        /// This value is copied into both the player-line and boss-line speeds, only on the first
        /// initialize.
        /// </summary>
        public float initialSpeedLineRun;
        public float speedReturn;

        public GameObject snowEffect;
		public GameObject blizzardDissapear;
        public Transform rodWord;

        private Player _player;
        private BossMovement _bossMovement;
        private float _speedLineRun;
        private float _speedLineBoss;
		private float _speedLineWalk;
		private bool _isEnviroment;
        private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		/// <summary>
		/// _moveLeft stays true during the forced leftward return. _resetAgain marks that the
		/// player has arrived or died, so the reset can run once the boss also arrives.
		/// </summary>
		private bool _moveLeft = false;
		private bool _resetAgain = false;

		/// <summary>
		/// These hold the line speeds that were current before moveLeft raised them, and they are
		/// restored after the return.
		/// </summary>
		private float _speedLevel;
		private float _speedLevelBoss;
        /// <summary>
        /// These entries are index-aligned with _level.wordlines and are used by finalizeBossLevel
        /// to undo the scrolling.
        /// </summary>
        private Vector3[] _wordlinesInitialPosition;
		/// <summary>
		/// This flag makes a replay reuse the same player reference and blizzard instance instead
		/// of instantiating another.
		/// </summary>
		private bool _objectsCreated;
		private bool _initialized;
		
		/// <summary>
		/// This method needs a WordsLevel on the same GameObject, with its wordlines already
		/// filled, because their positions are copied here.
		/// </summary>
		private void Awake() {
			_level = GetComponent<WordsLevel>();
			_levelManager = WordsLevelsManager.getInstance ();

			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalizeBossLevel;
			_levelManager.levelAchievedEvent += levelAchievedEventHandler;

            // Guardo las posiciones iniciales de las wordlines
            _wordlinesInitialPosition = new Vector3[_level.wordlines.Count];
            for (int i = 0; i < _level.wordlines.Count; i++)
            {
                _wordlinesInitialPosition[i] = _level.wordlines[i].transform.position;
            }
        }
		
		public void initialize(WordsLevel level) {
			// Objects are created on the first run only.
			if( !_objectsCreated ) {
				createLevelObjects();
				_bossMovement = boss.GetComponent<BossMovement>();
			}
            boss.gameObject.transform.position = _level.wordlines[0].firstWord.transform.position;
            boss.gameObject.transform.Translate(0, 30 ,60);      // Quick hack para que arranque un poquito por encima del inicio de la línea de Wordlevel 

            // Posiciono a player y boss en el primer word de la primera y segunda wordline
            _player.gameObject.transform.position = _level.wordlines[1].firstWord.transform.position;
            _player.gameObject.transform.Translate(0, 30, 60);      // Quick hack para que arranque un poquito por encima del inicio de la línea de Wordlevel

            boss.init (_level, _player.gameObject);
			snowEffect.SetActive (true);

			// Every level entity is finalized at start so that none stays active from a previous
			// attempt.
			_level.entities.ForEach((WordEntity entity) => {
				entity.finalize();
			});

			_initialized = true;

			blizzardDissapear.SetActive(false);
			// This cancels a pending moveLeft or deactiveBlizzard from an earlier attempt so it
			// cannot fire during the new one.
			CancelInvoke();
		}

		private void createLevelObjects () {
			_speedLineRun = initialSpeedLineRun;
			_speedLineBoss = _speedLineRun;

			_player = _levelManager.player;
			snowEffect.SetActive (false);
			// This swaps the prefab reference for a scene instance. Because of the _objectsCreated
			// guard, it happens once.
			blizzardDissapear = Instantiate (blizzardDissapear) as GameObject;
			blizzardDissapear.SetActive (false);
			_objectsCreated = true;
        }

		/// <summary>
		/// Clearing _initialized stops Update before the lines are snapped back to their recorded
		/// positions.
		/// </summary>
		private void finalizeBossLevel(WordsLevel level) {
			_initialized = false;

			// Reseteo la posicion de las wordlines
            for (int i = 0; i < _level.wordlines.Count; i++)
            {
                _level.wordlines[i].transform.position = _wordlinesInitialPosition[i];
            }

            boss.finalize();
        }

        void playerDeathEventHandler()
        {
			Debug.Log ("<color=blue> Se llamo al playerDeathEventHandler del boos level manager!</color>");

			// Doy por terminado al nivel del boss y lo reseteo.
            _player.restart();
			_level.levelsManager.restartLevel ();
        }

		/// <summary>
		/// The event is shared by all levels, so only this level's achievement unsubscribes every
		/// handler and stops Update for good.
		/// </summary>
		private void levelAchievedEventHandler(WordsLevel level) {
			// Si el level achieved no es éste, retorno
			if (level != _level)
				return;
			
			Debug.Log ("<color=red>levelAchievedEventHandler</color>");
			_player.deathEndEvent -= playerDeathEventHandler;
			_level.initializeEvent -= initialize;
			_level.finalizeEvent -= finalizeBossLevel;
			_levelManager.levelAchievedEvent -= levelAchievedEventHandler;
			
			_initialized = false;
		}

        public void setLines(GameObject wordLine1, GameObject wordLine2)
        {
			_wordLine1 = wordLine1;
			_wordLine2 = wordLine2;
        }

		void OnDrawGizmos()
		{
			Gizmos.color = Color.red;
			Gizmos.DrawLine(new Vector3(spaceLeft, -500), new Vector3(spaceLeft, 500));
			Gizmos.DrawLine(new Vector3(spaceRight, -500), new Vector3(spaceRight, 500));
		}
		
		/// <summary>
		/// Update does nothing until initialize has run, and again after finalize or achievement.
		/// </summary>
		void Update()
		{
			if (!_initialized)
				return;

			moveWordLines();
			blizzardReturnMovement ();
		}

        void moveWordLines()
        {
            if (_player.transform.position.x > spaceRight)      // Murdock sales to the right
            {
                if (_wordLine2.transform.localPosition.x >= limitLine2)     // Linea 2
                {
					_player.transform.position = new Vector3(spaceRight, _player.transform.position.y, _player.transform.position.z);
					float newLinePosition = _wordLine2.transform.position.x - (_speedLineRun * Time.deltaTime);
                    _wordLine2.transform.position = new Vector2(newLinePosition, _wordLine2.transform.position.y);

					if( _player.isDashing ) {
						newLinePosition = _wordLine2.transform.position.x - ((_speedLineRun/2) * Time.deltaTime);
						_wordLine2.transform.position = new Vector2(newLinePosition, _wordLine2.transform.position.y);
					}
                }
            }
            else if (_player.transform.position.x < spaceLeft) {     // Murdock turns to the left side
                // This mirrors the right-hand case, moving the line right until its local x
                // reaches 0.
                if (_wordLine2.transform.localPosition.x < 0)     // Linea 2
                {
					_player.transform.position = new Vector3(spaceLeft, _player.transform.position.y, _player.transform.position.z);
					float newLinePosition = _wordLine2.transform.position.x + (_speedLineRun * Time.deltaTime);
                    _wordLine2.transform.position = new Vector2(newLinePosition, _wordLine2.transform.position.y);

					if( _player.isDashing ) {
						newLinePosition = _wordLine2.transform.position.x + ((_speedLineRun/2) * Time.deltaTime);
						_wordLine2.transform.position = new Vector2(newLinePosition, _wordLine2.transform.position.y);
					}
                }
            }

			if( boss.isDoingAction() )
				return;

            if (boss.transform.position.x >= spaceRight)
            {
                if ( _bossMovement.isMovingRight && _bossMovement.isMovingRight && _wordLine1.transform.localPosition.x >= limitLine1)      // Move Left direction, limit right line 1
                {
					_bossMovement.canMove = false;
					_wordLine1.transform.Translate(-_speedLineBoss * Time.deltaTime, 0, 0);
                }
                else
					_bossMovement.canMove = true;
            }
            else if (boss.transform.position.x <= spaceLeft)
            {
                if ( !boss.isDoingAction() && _bossMovement.isMovingLeft && _bossMovement.isMovingLeft && _wordLine1.transform.localPosition.x < 0)
                {
					_bossMovement.canMove = false;
					_wordLine1.transform.Translate(_speedLineBoss * Time.deltaTime, 0, 0);
                }
                else
					_bossMovement.canMove = true;
            }
        }

		void blizzardReturnMovement() {
			if (boss.transform.position.x <= _level.wordlines[0].firstWord.transform.position.x) {
				_bossMovement.isMovingLeft = false;
				snowEffect.SetActive(true);
			}

			// Reinicio los valores de las lineas
			if (boss.transform.position.x <= _level.wordlines[0].firstWord.transform.position.x && _resetAgain) {
				_level.setCurrentEnvironment(null);
				Invoke("deactiveBlizzard", 3);

				// Desactivo cualquier entidad que siguiera activa de forma remanente
				_level.levelsManager.finalizeActivatedEntities();
				_player.resetCollision();

				for (int i = 0; i < _level.entities.Count; i++) {
					_level.entities[i].finalize();
				}

				boss.stateIsWalk = true;
				boss.GetComponent<BossMovement>().currentSpeed = boss.GetComponent<BossMovement>().initSpeed;
				boss.isAgain = false;
				_player.isMovingLeft = false;
				_player.setCanMove(true);
				_player.GetComponent<DashMove>().canForceDash = true;
				_player.canJump = true;
				_player.canDown = true;
				_player.setCanMove(true);
				_player.isCover = false;
				
				_resetAgain = false;
				_player.showIdle();
				_level.GetComponent<BossLevelManager>().isEnviroment = false;
				_level.GetComponent<MurdockLevelTutorial>()._again.entitiesData[0].entity.gameObject.SetActive(false);

				_speedLineRun = _speedLevel;
				_speedLineBoss = _speedLevelBoss;
			}

			if (_moveLeft) {
				if (_player.transform.position.x <= _level.wordlines[1].firstWord.transform.position.x || _player.isDying) {
					_moveLeft = false;
					_resetAgain = true;
				}
				
				if (_player.transform.position.x >= _level.GetComponent<BossLevelManager>().spaceLeft) {
					_player.transform.Translate(-(1000 * Time.deltaTime), 0, 0);
				}
				else if (_level.wordlines[1].transform.localPosition.x > 0) {
					_player.transform.Translate(-(1000 * Time.deltaTime), 0, 0);
				}
			}
		}

		void deactiveBlizzard() {
			blizzardDissapear.SetActive(false);
		}

		/// <summary>
		/// This is invoked by name 2 seconds after changeEnviroment. It saves the current line
		/// speeds before raising them to 3600, and it sends the boss walking left at 1600.
		/// </summary>
		void moveLeft() {
			_bossMovement.canMove = true;
			_bossMovement.isMovingLeft = true;
			_bossMovement.currentSpeed = 1600;
			_moveLeft = true;

			boss.showWalk();
			_player.isMovingLeft = true;
			_isEnviroment = true;
			_speedLevel = _speedLineRun;
			_speedLevelBoss = _speedLineBoss;

			_speedLineRun = 3600;
			_speedLineBoss = 3600;
		}

		/// <summary>
		/// This freezes the player in cover with jumping, dropping and dashing disabled, hides the
		/// snow, and schedules moveLeft.
		/// </summary>
		public void changeEnviroment() {
			boss.stateIsWalk = false;
			_player.showCover();
			_player.cancelDash();
			_player.setCanMove(false);
			_player.canJump = false;
			_player.canDown = false;
			boss.isAgain = true;
			
			snowEffect.SetActive(false);
			Invoke("moveLeft", 2);
		}

		#region Getters / Setters
		public float speedLineRun { get { return _speedLineRun; } set { _speedLineRun = value; } }
		public float speedLineBoss { get { return _speedLineBoss; } set { _speedLineBoss = value; } }
		public bool isEnviroment { get { return _isEnviroment; } set { _isEnviroment = value; } }
        public Boss bossInstance { get { return boss; } }
		#endregion
	}
}
