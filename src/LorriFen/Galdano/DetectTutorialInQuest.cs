/*
 * Shows one hint sprite (the `tutorial` object) according to which tagged trigger zone the player
 * is in and what quest state has been reached. Start caches the hint's renderer, scale and colour
 * and the owning Player. Update subscribes, once per scene level, to events of specific word
 * entities, and the handlers set flags that OnTriggerStay2D checks. OnTriggerStay2D picks the
 * sprite and re-shows the hint on every physics step inside a zone. OnTriggerExit2D hides the hint
 * at once or through fadeAlphaTransition, which fades it and then deactivates it.
 */
using UnityEngine;
using System.Collections;



namespace LorriFen.Galdano {



	
	public class DetectTutorialInQuest : MonoBehaviour {

		public GameObject tutorial;
		public WordsLevelsManager levelManager;
		private SpriteRenderer _rendererTutorial;
		private int _idTutorial;
		public Sprite drop;
		public Sprite getWord;
		public Sprite attack;
		public Sprite runRight;
		public Sprite runLeft;
		public Sprite use;
		public Sprite dash;
		public Sprite jump;
		public Sprite stairs;
		public Sprite talk;
		public Sprite space;
		public Sprite crossbow;
		private bool _canChange = true;
		private Player _player;
		private ProcessButtons _playerProcces;
		private Vector3 _tutorialInitialScale;
		private bool _changeFlip;
		private bool _deadMonster;
		private bool _deadFlame;
		private bool _awakeFlame;
		private bool _deadHole;
		private bool _enterLevel3;
		private bool _enterLevel4;
		private bool _enterLevel7;
		private int contTurorialHit;
		private bool _crossbowOnce = true;
		private Color _initColor;
		private Control _control;
		private ManagerController _managerController;
		private BoxCollider2D _boxHit;
		private bool _useIsAction;



		// Use this for initialization
		void Start() {
			contTurorialHit = 0;
			_managerController = ManagerController.instance;
			_tutorialInitialScale = tutorial.transform.localScale;
			_rendererTutorial = tutorial.GetComponent<SpriteRenderer>();
			// Requires this component to sit exactly two levels below the Player in the hierarchy;
			// otherwise `_player` is null and every later access fails.
			_player = this.transform.parent.parent.GetComponent<Player>();
			_playerProcces = _player.processButtons;
			// Kept so later shows can restore full opacity, because a finished fade leaves the
			// material's alpha at 0.
			_initColor = _rendererTutorial.material.color;
			// On this scene the dash hint appears and then fades after a 5 s delay without any
			// trigger.
			if (Application.loadedLevelName == "Boss_Level") {
				showTutorial ("dash");
			}
		}

		private void showTutorial(string tuto){
			if (tuto == "dash") {
				_rendererTutorial.sprite = dash;
				tutorial.SetActive (true);
				StartCoroutine (fadeAlphaTransition (true, 2f, _rendererTutorial, 5f));
			}
		}

		/// <summary>
		/// Despite its name, isFadeIn true drives alpha from 1 down to 0, and every caller passes
		/// true. Each frame alpha moves fadeSpeed*deltaTime of the remaining distance: with
		/// fadeSpeed 3 at 60 fps that is 5 % per frame, and 0.95^n drops below 0.01 after about 90
		/// frames (about 1.5 s). It ends by deactivating the hint.
		/// </summary>
		IEnumerator fadeAlphaTransition(bool isFadeIn, float fadeSpeed, Renderer renderer, float startDelay) {
			// Once the crossbow case has stored `_boxHit`, that field is never cleared, so every
			// later fade also disables that zone's collider.
			if (_boxHit != null) {
				_boxHit.enabled = false;
			}
			float initAlpha = isFadeIn ? 1.0f : 0.0f, endAlpha = isFadeIn ? 0.0f : 1.0f;
			Color tempColor = renderer.material.color;
			tempColor.a = initAlpha;
			renderer.material.color = tempColor;
			WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
			yield return new WaitForSeconds(startDelay);
			// The loop reads alpha back from the material each frame, so a colour reset made
			// elsewhere during the fade restarts the fade from full opacity.
			while (Mathf.Abs(renderer.material.color.a - endAlpha) > 0.01f) {
				var tempAlpha = Mathf.Lerp(renderer.material.color.a, endAlpha, fadeSpeed * Time.deltaTime);
				tempColor.a = tempAlpha;
				renderer.material.color = tempColor;
				yield return waitForEndOfFrame;
			}
			tempColor.a = endAlpha;
			renderer.material.color = tempColor;
			tutorial.SetActive(false);
		}

		void setMonsterFalse(WordEntity entity) {
			// Each handler unsubscribes itself from the same entity path Update used, so it runs
			// once; the level and word indices must match Update's.
			levelManager.levels[3].wordList[25].entitiesData[0].entity.ToAutonomousEntity().deadEvent -= setMonsterFalse;
			tutorial.SetActive(false);
			_deadMonster = true;
		}
		void setFlameTrue(WordEntity entity) {
			levelManager.levels [4].wordList [22].entitiesData [0].entity.initializedEvent -= setFlameTrue;
			// Together with `_deadFlame`, this gates the drop hint so that it appears only while
			// the flame is alive.
			_awakeFlame = true;
		}
		void setFlameFalse(WordEntity entity) {
			levelManager.levels [4].wordList [22].entitiesData [0].entity.ToAutonomousEntity().deadEvent -= setFlameFalse;
			tutorial.SetActive(false);
			_deadFlame = true;
		}
		void setHoleTrue(WordEntity entity) {
			// While set, the jump hint is suppressed; in the Quest_2 scene the player's death
			// clears it again.
			_deadHole = true;
			levelManager.levels [3].wordList [17].entitiesData [0].entity.ToAutonomousEntity ().deadEvent -= setHoleTrue;
		}

		// Update is called once per frame
		void Update() {
			if (Application.loadedLevelName == "WordStage_1_Dream" || Application.loadedLevelName == "Quest_1_3D_Pax") {
				// The `_enterLevel` flags ensure each handler is attached once; without them,
				// Update would add another subscription every frame the level index stays the
				// same.
				if (levelManager.indexLevel == 3 && !_enterLevel3) {
					_enterLevel3 = true;
					levelManager.levels [3].wordList [25].entitiesData [0].entity.ToAutonomousEntity ().deadEvent += setMonsterFalse;
				} else if (levelManager.indexLevel == 4 && !_enterLevel4) {
					Debug.Log ("<color=green> entro a nivel 4 </color>");
					_enterLevel4 = true;

					levelManager.levels [4].wordList [22].entitiesData [0].entity.initializedEvent += setFlameTrue;
					levelManager.levels [4].wordList [22].entitiesData [0].entity.ToAutonomousEntity().deadEvent += setFlameFalse;
				}
			} else if (Application.loadedLevelName == "Quest_2_3D_IndieCade") {
				// On a respawn, both the jump-hint blockers (`_deadHole` and `_canChange`) are
				// reset.
				if (_player.isDying) {
					_deadHole = false;
					_canChange = true;
				}
				if (levelManager.indexLevel == 3 && !_enterLevel7) {
					_enterLevel7 = true;
				}
			}
			if (!tutorial.activeInHierarchy) {
				return;
			}
		}

		void deactiveTutorial(string message) {
			if (_rendererTutorial.sprite == talk) {
				if (Application.loadedLevelName == "New_Test_Town" || Application.loadedLevelName == "Town_Pax") {
					tutorial.SetActive (false);
				}
			}
		}

		void OnTriggerStay2D(Collider2D col) {
			switch (col.tag) {
			case "TutorialDrop":
				// The drop hint appears only while the hand holds the mud bucket clone and the
				// flame has been initialized but not yet killed.
				if (_player.currentHandItem != null && _player.currentHandItem.name == "Bucket_mud(Clone)" && !_deadFlame && _awakeFlame) {
					// Scale and colour are restored before showing, because a previous fade zeroes
					// alpha and the crossbow case shrinks the scale.
					tutorial.transform.localScale = _tutorialInitialScale;
					_rendererTutorial.material.color = _initColor;
					_rendererTutorial.sprite = drop;
					tutorial.SetActive (true);
				}
				break;
			case "TutorialGetWord":
				if (_player.getFirstDown) {
					tutorial.SetActive (false);
				} else {
					tutorial.transform.localScale = _tutorialInitialScale;
					_rendererTutorial.material.color = _initColor;
					_rendererTutorial.sprite = getWord;
					tutorial.SetActive (true);
				}
				break;
			case "TutorialHit":
				// `contTurorialHit` flips to 1 after the first showing, so the attack hint appears
				// only once per component instance.
				if (_player.currentHandItem != null && _player.currentHandItem.name == "Sword(Clone)" && contTurorialHit == 0) {
					tutorial.transform.localScale = _tutorialInitialScale;
					_rendererTutorial.material.color = _initColor;
					_rendererTutorial.sprite = attack;
					tutorial.SetActive (true);
					contTurorialHit = 1;
				}
				break;
			case "TutorialRun":
				// A negative flip value means the player faces left, so the hint points the same
				// way.
				if (_player.getFlip () < 0) {
					_rendererTutorial.sprite = runLeft;
				} else {
					_rendererTutorial.sprite = runRight;
				}
				tutorial.transform.localScale = _tutorialInitialScale;
				tutorial.SetActive (true);
				break;
			case "TutorialUse":
				tutorial.transform.localScale = _tutorialInitialScale;
				if (_player.currentScenaryEntity != null) {
					// Precondition: any scenery entity met in this zone must be a Lever, or the
					// cast throws InvalidCastException. An unfinished lever shows "use"; a
					// completed one shows "jump".
					if (!((Lever)_player.currentScenaryEntity).actionCompleted ()) {
						_rendererTutorial.sprite = use;
						_useIsAction = true;
					} else {
						_rendererTutorial.sprite = jump;
						_useIsAction = false;
					}
					_rendererTutorial.material.color = _initColor;
					tutorial.SetActive(true);
				}
				// On level index 5, "use" is forced, overriding the lever choice above.
				if (levelManager.indexLevel == 5) {
					_rendererTutorial.material.color = _initColor;
					_rendererTutorial.sprite = use;
					tutorial.SetActive(true);
				}
				if (_player.overDanger != null) {
					if (_player.overDanger.entitiesData [0] != null) {
						// An empty hand or a dead first danger entity hides the hint; `break`
						// leaves the switch, so the bridge/key branch is skipped.
						if (_player.currentHandItem == null || !_player.overDanger.entitiesData [0].entity.isLive) {
							tutorial.SetActive (false);
							break;
						}
					}
					if (_player.currentHandItem != null && (_player.currentHandItem.name == "bridge(Clone)" || _player.currentHandItem.name == "key(Clone)")) {
						// StopAllCoroutines cancels any running fade, which would otherwise
						// deactivate the hint right after it is shown. Clearing `_canChange` then
						// blocks the jump hint until a respawn resets it.
						StopAllCoroutines ();
						_rendererTutorial.material.color = _initColor;
						_rendererTutorial.sprite = use;
						_canChange = false;
						tutorial.SetActive (true);
					}
				}
				break;
			case "TutorialDash":
				tutorial.transform.localScale = _tutorialInitialScale;
				_rendererTutorial.material.color = _initColor;
				_rendererTutorial.sprite = dash;
				tutorial.SetActive (true);
				break;
			case "TutorialJump":
				tutorial.transform.localScale = _tutorialInitialScale;
				// Scale is reset even when the hint is then skipped because a bridge is held, the
				// hole is dead or `_canChange` is off.
				if (_player.currentHandItem != null && _player.currentHandItem.name == "bridge(Clone)") {
					break;
				}
				if (_deadHole || !_canChange) {
					break;
				}
				StopAllCoroutines ();
				_rendererTutorial.material.color = _initColor;
				_rendererTutorial.sprite = jump;
				tutorial.SetActive (true);
				break;
			case "Stairs":
				tutorial.transform.localScale = _tutorialInitialScale;
				_rendererTutorial.sprite = stairs;
				tutorial.SetActive (true);
				break;
			case "TutorialUseF":
				tutorial.transform.localScale = _tutorialInitialScale;
				_playerProcces = _player.processButtons;
				// The talk hint shows only while the button-process object is inactive, meaning no
				// hold prompt is already on screen.
				if (!_playerProcces.gameObject.activeInHierarchy) {
					_rendererTutorial.sprite = talk;
					tutorial.SetActive (true);
				} else {
					tutorial.SetActive (false);
				}
				break;
			case "TutorialCrossbow":
				if (_player.currentHandItem != null && _player.currentHandItem.name == "Crossbow(Clone)" && _crossbowOnce) {
					// The crossbow hint uses its own smaller scale, so every other case restores
					// `_tutorialInitialScale`.
					tutorial.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
					_crossbowOnce = false;
					_rendererTutorial.material.color = _initColor;
					_rendererTutorial.sprite = crossbow;
					tutorial.SetActive (true);
					// The zone's BoxCollider2D is remembered so that fadeAlphaTransition can
					// disable it.
					_boxHit = col.gameObject.GetComponent<BoxCollider2D> ();
				}
				break;
			}
		}

		void OnTriggerExit2D(Collider2D col) {
			switch (col.tag) {
			// The "use" hint is hidden instantly, while the five cases below fade after 1 s and
			// the crossbow after 3 s.
			case "TutorialUse":
				tutorial.SetActive (false);
				_useIsAction = false;
				break;
			case "TutorialDrop":
			case "TutorialRun":
			case "TutorialDash":
			case "TutorialJump":
			case "TutorialHit":
				StartCoroutine (fadeAlphaTransition (true, 3f, _rendererTutorial, 1f));
				break;
			case "TutorialCrossbow":
				StartCoroutine (fadeAlphaTransition (true, 3f, _rendererTutorial, 3f));
				break;
			case "TutorialGetWord":
			case "Stairs":
			case "TutorialUseF":
				tutorial.SetActive(false);
				break;
			}
		}

		/// <summary>
		/// Shows or hides the hint according to `show`. The sprite is switched to talk only when
		/// the button-process object is inactive; otherwise whatever sprite was last set is kept.
		/// </summary>
		public void tutorialF(bool show) {
			tutorial.transform.localScale = _tutorialInitialScale;
			_playerProcces = _player.processButtons;
			if (!_playerProcces.gameObject.activeInHierarchy) {
				_rendererTutorial.sprite = talk;
				tutorial.SetActive (show);
			} else {
				tutorial.SetActive (show);
			}
		}
	}
}
