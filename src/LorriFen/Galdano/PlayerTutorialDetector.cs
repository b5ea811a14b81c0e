/*
 * Shows and hides on-screen control hints as the player overlaps tagged trigger zones. It works
 * through a TutorialCreator found under the same parent and a single tutorial sprite whose scale
 * and colour are restored before most hints. Nothing reacts to triggers until initialize supplies
 * the player and the atlas reference. After that, OnTriggerStay2D picks a hint from the zone's tag
 * and the item in hand, and a per-hint flag keeps it from being rebuilt on every physics step.
 * OnTriggerExit2D clears the hints and those flags so re-entering shows them again, and the public
 * methods let other code show, hide or reset hints directly.
 */
using UnityEngine.UI;

namespace LorriFen.Galdano
{
	using System.Collections.Generic;
	using UnityEngine;
	using System.Collections;

	public class PlayerTutorialDetector : MonoBehaviour
	{
		/// <summary>
		/// Sprite object used as the hint; Awake reads its scale, renderer and starting material
		/// colour from it, so it must be assigned before the component wakes.
		/// </summary>
		public GameObject tutorial;

		/// <summary>
		/// Set to false when a bridge or key Use hint is shown inside a TutorialUse zone; while
		/// false, a TutorialJump zone shows nothing.
		/// </summary>
		private bool _canChange = true;
		private WordsLevelsManager _levelManager;
		private SpriteRenderer _rendererTutorial;
		private int _idTutorial;
		private string _currentTutorial;
		/// <summary>
		/// One flag per hint, set when the hint is created so repeated OnTriggerStay2D calls return
		/// early, and cleared by resetTutoFlags or on trigger exit.
		/// </summary>
		private bool _tutoDrop;
		private bool _tutoGetWord;
		private bool _tutoHit;
		private bool _tutoRun;
		private bool _tutoUse;
		private bool _tutoDash;
		private bool _tutoJump;
		private bool _tutoStairs;
		private bool _tutoUseF;
		private bool _tutoCrossbow;
		/// <summary>
		/// Allows the crossbow hint; isAiming clears it once the player aims, and the player's
		/// death event sets it again, so the hint can reappear only after a death.
		/// </summary>
		private bool _crossbowOnce = true;
		private AtlasController _atlasController;
		private TutorialCreator _tutorialCreator;
		private Player _player;
		private ProcessButtons _playerProcces;
		/// <summary>
		/// Scale read in Awake and written back before most hints, because the crossbow and cannon
		/// hints shrink the sprite to 0.35.
		/// </summary>
		private Vector3 _tutorialInitialScale;
		private bool _changeFlip;
		private bool _deadMonster, _deadFlame, _awakeFlame, _deadHole;
		private bool _enterLevel3, _enterLevel4, _enterLevel7;
		/// <summary>
		/// Material colour read in Awake and restored before a hint, since fadeAlphaTransition
		/// leaves the alpha at its end value.
		/// </summary>
		private Color _initColor;
		private bool _firstUse;
		private bool _playerIsAiming;
		private ManagerController _managerController;
		/// <summary>
		/// Box collider of the crossbow or cannon zone that last showed its hint;
		/// fadeAlphaTransition disables it when a fade starts.
		/// </summary>
		private BoxCollider2D _boxHit;
		private bool _useIsAction;
		private bool _initialized;

		private void Awake()
		{
			// Searches through the parent, so this object needs a parent whose hierarchy holds a
			// TutorialCreator.
			_tutorialCreator = transform.parent.GetComponentInChildren<TutorialCreator>();
			_managerController = ManagerController.instance;
			_tutorialInitialScale = tutorial.transform.localScale;
			_rendererTutorial = tutorial.GetComponent<SpriteRenderer>();
			_initColor = _rendererTutorial.material.color;

			// Muestra tutorial boss
			if (Application.loadedLevelName == "Boss_Level")
			{
				// Only the boss scene gets a hint on wake: the dash hint, which starts fading
				// after a 5 second delay.
				showTutorial("dash");
			}
		}

		/// <summary>
		/// Must run before trigger handling does anything, since OnTriggerStay2D returns while the
		/// atlas reference is null; it also subscribes to the death event that OnDestroy removes.
		/// </summary>
		public void initialize(Player player)
		{
			_atlasController = AtlasController.instance;
			_player = player;
			_levelManager = _player.levelsManager;
			_playerProcces = _player.processButtons;

			_player.deathStartEvent += playerDeathEvent;
			_playerIsAiming = false;
			_initialized = true;
		}

		/// <summary>
		/// Rearms the crossbow hint and drops any aiming state when the player starts dying.
		/// </summary>
		private void playerDeathEvent()
		{
			_crossbowOnce = true;
			_playerIsAiming = false;
		}

		private void OnDestroy()
		{
			// Covers objects destroyed before initialize ran, when no player was ever subscribed.
			if (_player != null)
			{
				_player.deathStartEvent -= playerDeathEvent;
			}
		}

		private void showTutorial(string tuto)
		{
			if (tuto == "dash")
			{
				_tutorialCreator.createTutorial(AtlasController.instance.getKeySprite("Dash"), " = Dash", null, -50, 0, 0);
				StartCoroutine(fadeAlphaTransition(true, 2, _rendererTutorial, 5));
			}
		}

		/// <summary>
		/// Disables the stored zone collider and sets the alpha to the start value. It then waits
		/// startDelay seconds and moves the alpha toward the end value each frame with Lerp at
		/// fraction fadeSpeed * deltaTime, so the steps shrink near the target. Example with
		/// isFadeIn true and fadeSpeed 2 at 60 fps: alpha starts at 1 and each frame loses about
		/// 3.3% of what remains. It drops below 0.01 after roughly 140 frames, then snaps to 0 and
		/// the tutorial object is deactivated.
		/// </summary>
		private IEnumerator fadeAlphaTransition(bool isFadeIn, float fadeSpeed, Renderer renderer, float startDelay)
		{
			if (_boxHit != null)
			{
				_boxHit.enabled = false;
			}

			float initAlpha = isFadeIn ? 1 : 0;
			float endAlpha = isFadeIn ? 0 : 1;
			Color tempColor = renderer.material.color;
			tempColor.a = initAlpha;
			renderer.material.color = tempColor;
			// Created once and reused for every frame of the loop.
			WaitForEndOfFrame waitForEndOfFrame = new WaitForEndOfFrame();
			yield return new WaitForSeconds(startDelay);
			// The alpha is read back from the material on each pass, so any other write to the
			// colour during the fade changes where it continues from.
			while (Mathf.Abs(renderer.material.color.a - endAlpha) > 0.01f)
			{
				float tempAlpha = Mathf.Lerp(renderer.material.color.a, endAlpha, fadeSpeed * Time.deltaTime);
				tempColor.a = tempAlpha;
				renderer.material.color = tempColor;
				yield return waitForEndOfFrame;
			}
			tempColor.a = endAlpha;
			renderer.material.color = tempColor;

			tutorial.SetActive(false);
		}

		/// <summary>
		/// Death-event handler that first unsubscribes itself from the same entity, so it runs
		/// once, then hides the hint and records the death.
		/// </summary>
		private void setMonsterFalse(WordEntity entity)
		{
			_levelManager.levels[3].wordList[25].entitiesData[0].entity.ToAutonomousEntity().deadEvent -= setMonsterFalse;
			tutorial.SetActive(false);
			_deadMonster = true;
		}

		/// <summary>
		/// Like setMonsterFalse, it removes itself from the entity's initialization event before
		/// recording that the flame woke.
		/// </summary>
		private void setFlameTrue(WordEntity entity)
		{
			_levelManager.levels[4].wordList[22].entitiesData[0].entity.initializedEvent -= setFlameTrue;
			_awakeFlame = true;
		}

		private void setFlameFalse(WordEntity entity)
		{
			_levelManager.levels[4].wordList[22].entitiesData[0].entity.ToAutonomousEntity().deadEvent -= setFlameFalse;
			tutorial.SetActive(false);
			_deadFlame = true;
		}

		private void setHoleTrue(WordEntity entity)
		{
			_deadHole = true;
			_levelManager.levels[3].wordList[17].entitiesData[0].entity.ToAutonomousEntity().deadEvent -= setHoleTrue;
		}

		/// <summary>
		/// Hides the hint only while its sprite is named Talk and the loaded scene is one of the
		/// two town scenes; the message argument is not read.
		/// </summary>
		private void deactiveTutorial(string message)
		{
			if (_rendererTutorial.sprite.name == "Talk")
			{
				if (Application.loadedLevelName == "New_Test_Town" || Application.loadedLevelName == "Town_Pax")
				{
					tutorial.SetActive(false);
				}
			}
		}
		
		private void OnTriggerStay2D(Collider2D col)
		{
			// initialize has not run yet, so no player or atlas is available.
			if (_atlasController == null)
			{
				return;
			}

			switch(col.tag)
			{
                case "TutorialDrop":
                    if (_tutoDrop) { return; }
                    // Names are compared with Unity's (Clone) suffix, which instantiated copies of
                    // a prefab carry.
                    if (_player.currentHandItem != null && _player.currentHandItem.name == "Bucket_mud(Clone)")
                    {
                        tutorial.transform.localScale = _tutorialInitialScale;
                        _rendererTutorial.material.color = _initColor;
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Throw"), " = Throw", null, -50, -45, 0);
                        _tutoDrop = true;
                    }
                break;

                case "TutorialGetWord":
                    if (_tutoGetWord) { return; }
                    // When getFirstDown is already true the hint is hidden and the flag stays
                    // false, so the check repeats on every stay step.
                    if (_player.getFirstDown)
                    {
                        tutorial.SetActive(false);
                    }
                    else
                    {
                        tutorial.transform.localScale = _tutorialInitialScale;
                        _rendererTutorial.material.color = _initColor;
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Activate"), " = Activate", null, -150, -45, 0);
                        _tutoGetWord = true;
                    }
                    break;
                    
                case "TutorialHit":
                    if (_tutoHit) { return; }
                    if (_player.currentHandItem != null && _player.currentHandItem.name == "Sword(Clone)")
                    {
                        tutorial.transform.localScale = _tutorialInitialScale;
                        _rendererTutorial.material.color = _initColor;
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Actions"), " = Attack", null, -50, 0, 0);
                        _tutoHit = true;
                    }
                break;

                case "TutorialRun":
                    if (_tutoRun) { return; }
                    _tutorialCreator.createTutorial(_atlasController.getKeySprite("RunMove"), " = Move", null, -50, 0, 0);
					tutorial.transform.localScale = _tutorialInitialScale;
                    _tutoRun = true;
                break;

                // No early flag check here. The zone is re-evaluated each step so the hint can
                // switch from Use to Jump once the scenery entity's action completes, and so the
                // danger checks below can hide it.
                case "TutorialUse":
                    tutorial.transform.localScale = _tutorialInitialScale;
                    if (_player.currentScenaryEntity != null)
                    {
                        if (!_player.currentScenaryEntity.actionCompleted())
                        {
                            if (_tutoUse) { return; }
                            _tutorialCreator.createTutorial(_atlasController.getKeySprite("Actions"), " = Use", null, -50, 0, 0);
						    _tutoUse = true;
							_useIsAction = true;
                        }
                        else if (!_tutoJump)
                        {
                            // Removes the Use hint before adding Jump so only one of them is on
                            // screen.
                            _tutorialCreator.removeTutorials();
                            _tutorialCreator.createTutorial(_atlasController.getKeySprite("Jump"), " = Jump", null, -50, 0, 0);
                            _tutoJump = true;
							_useIsAction = false;
							_firstUse = true;
                        }
                    }

                    // muestra el tuto en el nivel 5
                    if (_levelManager.indexLevel == 5)
                    {
                        // In level index 5 the Use hint is shown even without a scenery entity.
                        if (_tutoUse) { return; }
                        _rendererTutorial.material.color = _initColor;
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Actions"), " = Use", null, -50, 0, 0);
                        _tutoUse = true;
                    }

                    // muestra el tuto para salir del peligro cuando estas dentro del rango, lo oculta cuando sales
                    if (_player.overDanger == null) { break; }
                    // Hides the hint and stops when the danger's first entity data exists and the
                    // player holds nothing or that entity is no longer alive; otherwise it falls
                    // through to the held-item check.
                    if (_player.overDanger.entitiesData[0] != null)
                    {
                        if (_player.currentHandItem == null || !_player.overDanger.entitiesData[0].entity.isLive)
                        {
                            tutorial.SetActive(false);
                            break;
                        }
                    }
                    if (_player.currentHandItem != null)
                    {
                        if (_player.currentHandItem.name == "bridge(Clone)" || _player.currentHandItem.name == "key(Clone)")
                        {
                            if (_tutoUse) { return; }
	                        // Stops any running fade so it cannot hide this hint, and setting
	                        // _canChange to false then keeps TutorialJump zones from replacing it.
	                        StopAllCoroutines();
                            _rendererTutorial.material.color = _initColor;
                            _tutorialCreator.createTutorial(_atlasController.getKeySprite("Actions"), " = Use", null, -100, 0, 0);
	                        _canChange = false;
                            _tutoUse = true;
                        }
                    }
                break;

                case "TutorialDash":
                    if (_tutoDash) { return; }
					tutorial.transform.localScale = _tutorialInitialScale;
					_rendererTutorial.material.color = _initColor;
                    _tutorialCreator.createTutorial(_atlasController.getKeySprite("Dash"), " = Dash", null, -50, 0, 0);
                    _tutoDash = true;
                break;

                case "TutorialJump":
                    if (_tutoJump) { return; }
					tutorial.transform.localScale = _tutorialInitialScale;
                    // Holding a bridge suppresses the Jump hint, as do a recorded hole death and
                    // an earlier bridge or key Use hint.
                    if (_player.currentHandItem != null)
                    {
                        if (_player.currentHandItem.name == "bridge(Clone)")
                        {
                            break;
                        }
                    }
                    if (_deadHole || !_canChange) { break; }
					// Stops a pending fade before restoring full colour, otherwise the fade would
					// hide the new hint.
					StopAllCoroutines();
					_rendererTutorial.material.color = _initColor;
                    _tutorialCreator.createTutorial(_atlasController.getKeySprite("Jump"), " = Jump", null, -50, 0, 0);
                    _tutoJump = true;
                break;

                case "Stairs":
                    if (_tutoStairs) { return; }
					tutorial.transform.localScale = _tutorialInitialScale;
                    _tutorialCreator.createTutorial(_atlasController.getKeySprite("DownStairs"), " = Down", null, 0, 0, 0);
                    _tutoStairs = true;
                break;

                case "TutorialUseF":
					tutorial.transform.localScale = _tutorialInitialScale;
                    // Re-read on each step: the sprite is shown directly, bypassing
                    // TutorialCreator, only while the button object is inactive in the hierarchy,
                    // and hidden otherwise.
                    _playerProcces = _player.processButtons;
                    if (!_playerProcces.gameObject.activeInHierarchy)
                    {
                        _rendererTutorial.sprite = _atlasController.getKeySprite("Actions");
                        tutorial.SetActive(true);
                        _tutoUseF = true;
                    }
                    else
                    {
                        tutorial.SetActive(false);
                    }
                break;
                    
                case "TutorialCrossbow":
                    if (_tutoCrossbow) { return; }
                    // Once the player has aimed, _crossbowOnce is false and keeps this hint from
                    // returning until the player dies.
                    if (_player.currentHandItem != null && _player.currentHandItem.name == "Crossbow(Clone)" && _crossbowOnce)
                    {
                        // Uses a fixed 0.35 scale, while the other hints restore the scale read in
                        // Awake.
                        tutorial.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                        _rendererTutorial.material.color = _initColor;
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Aim"), " = Aim", null, -50, 0, 0);
                        // Two entries, Aim and Shoot, are added one after the other.
                        _tutorialCreator.createTutorial(_atlasController.getKeySprite("Attack"), " = Shoot", null, -50, 0, 0);
                        _tutoCrossbow = true;
                        // Stored so fadeAlphaTransition can disable this zone's collider.
                        _boxHit = col.gameObject.GetComponent<BoxCollider2D>();
                    }
                break;

                case "TutorialCannon":
                    // Shares the crossbow flag, so the crossbow and cannon hints are not both up
                    // at once, and nothing shows while the player aims.
                    if (_tutoCrossbow || _playerIsAiming) { return; }
                    if (_player.currentHandItem != null)
                    {
                        if (_player.currentHandItem.name == "Torch(Clone)" || _player.currentHandItem.name == "Torch_No_Damage(Clone)")
                        {
                            tutorial.transform.localScale = new Vector3(0.35f, 0.35f, 1f);
                            _rendererTutorial.material.color = _initColor;
                            _tutorialCreator.createTutorial(_atlasController.getKeySprite("Aim"), " = Aim", null, -150, 0, 0);
                            _tutorialCreator.createTutorial(_atlasController.getKeySprite("Attack"), " = Shoot", null, -150, 0, 0);
                            _tutoCrossbow = true;
                            _boxHit = col.gameObject.GetComponent<BoxCollider2D>();
                        }
                    }
                break;
			}
		}

		private void OnTriggerExit2D(Collider2D col)
		{
			// A TutorialUse exit clears only the Use and Jump flags, so other hints stay marked as
			// shown; every other listed tag resets all hint flags.
			switch(col.tag)
			{
                case "TutorialUse":
                    tutorial.SetActive(false);
                    _tutorialCreator.removeTutorials();
					_useIsAction = false;
                    _tutoUse = false;
                    _tutoJump = false;
                break;

                case "TutorialDrop":
                case "TutorialRun":
                case "TutorialDash":
                case "TutorialJump":
                case "TutorialHit":
                case "TutorialCrossbow":
                case "TutorialCannon":
                case "TutorialGetWord":
                case "Stairs":
                case "TutorialUseF":
                    tutorial.SetActive(false);
                    _tutorialCreator.removeTutorials();
                    resetTutoFlags();
                break;
			}
		}

		#region Métodos externos

		/// <summary>
		/// Applies the same rule as the TutorialUseF zone for callers outside the trigger path;
		/// hiding also clears the sprite, so the next show sets it again.
		/// </summary>
		public void tutorialF(bool show)
		{
			tutorial.transform.localScale = _tutorialInitialScale;
			_playerProcces = _player.processButtons;
			if (show)
			{
				if (!_playerProcces.gameObject.activeInHierarchy)
				{
					_rendererTutorial.sprite = _atlasController.getKeySprite("Actions");
					tutorial.SetActive(show);
				}
			}
			else
			{
				tutorial.SetActive(show);
				_rendererTutorial.sprite = null;
			}
		}

		/// <summary>
		/// Passes the vector in z, x, y order, so pos (10, 20, -50) arrives as -50, 10, 20,
		/// matching the -50 first numeric argument the trigger hints use.
		/// </summary>
		public void createTutorial(string spriteName, string text, Transform transformParent, Vector3 pos)
		{
			_tutorialCreator.createTutorial(_atlasController.getKeySprite(spriteName), text, transformParent, pos.z, pos.x, pos.y);
		}

		public void tutoShoot()
		{
			_tutorialCreator.createTutorial(_atlasController.getKeySprite("Attack"), " = Shoot", null, -50, 0, 0);
		}

		/// <summary>
		/// Returns early if no TutorialCreator was found; otherwise it rearms every hint and clears
		/// the sprite.
		/// </summary>
		public void removeTutorials()
		{
			if (_tutorialCreator == null) { return; }
			resetTutoFlags();
			_tutorialCreator.removeTutorials();
			_rendererTutorial.sprite = null;
		}

		/// <summary>
		/// Leaves _canChange, _crossbowOnce and the entity-state flags untouched.
		/// </summary>
		public void resetTutoFlags()
		{
            _tutoDrop = false;
            _tutoGetWord = false;
            _tutoHit = false;
            _tutoRun = false;
            _tutoUse = false;
            _tutoDash = false;
            _tutoJump = false;
            _tutoStairs = false;
            _tutoUseF = false;
            _tutoCrossbow = false;
		}

		/// <summary>
		/// Toggles both the created hints and the sprite renderer without touching flags, so hints
		/// hidden this way are not rebuilt by stay events.
		/// </summary>
		public void showTutorial(bool show)
		{
			_tutorialCreator.showTuto(show);
			_rendererTutorial.enabled = show;
		}
		
		/// <summary>
		/// Aiming while the crossbow or cannon hint is up removes it and clears _crossbowOnce, so
		/// the crossbow zone stays quiet until the player's death sets it again; the stored aiming
		/// state also blocks the cannon hint.
		/// </summary>
		public void isAiming(bool isAiming)
		{
			_playerIsAiming = isAiming;
			if (isAiming && _tutoCrossbow)
			{
				tutorial.SetActive(false);
				_tutorialCreator.removeTutorials();
				_tutoCrossbow = false;
				_crossbowOnce = false;
			}
		}

		#endregion
	}
}
