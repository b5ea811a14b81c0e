/*
 * Implements the pause menu's actions. activePause pauses iTween, shows the cursor, blurs the
 * camera, raises PauseEvent(true), saves the time scale and sets it to 0, then opens the Menu.
 * closeMenu undoes this: it calls the close callback given to init, raises PauseEvent(false),
 * restores the saved time scale and removes the blur. Opening the settings window takes a snapshot
 * of the volumes and axis inversion, and closing it saves settings only if one of them changed.
 * Volume changes step a 0 to 7 level and a 0 to 1 volume together. changeAudioByTown pushes the
 * values to the music source, sliders, toggle and Menu. init must run first because it sets the
 * control, menu, sound controller and pause sound fields.
 */
using UnityEngine;
using UnityStandardAssets.ImageEffects;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Rewired;


namespace LorriFen.Galdano
{
	public class MenuActions : MonoBehaviour
	{
		public delegate void PauseMenuEvent(bool openPause);
		/// <summary>
		/// Static, so subscribers from any object hear every pause (true) and unpause (false);
		/// restarList prunes entries whose targets are gone.
		/// </summary>
		public static event PauseMenuEvent PauseEvent;


		Control _control;
		Inventory _inventory;

		AudioSource _audioMusic;
		SoundController _soundController;
		GameObject _canvas;

		/// <summary>
		/// Static time scale captured just before pausing; closeMenu restores it instead of
		/// assuming 1.
		/// </summary>
		public static float tempTimeScale;
		public  GameObject _canvasExit;
		public  GameObject _canvasMenu;
		public  Animator animPause;
		public GameObject settingsWindow;

        public Slider sliderMusic;
        public Slider sliderEffect;
        public Toggle toggle;

		public static bool isPause = false;
		private BlurOptimized _blur;
		private Menu _menu;
		/// <summary>
		/// Caller-supplied action run first in closeMenu.
		/// </summary>
		private System.Action _cbClose;
		private bool _isSettingOpened;


		public void init(System.Action cbClose)
		{
			Debug.Log("<color=yellow>MenuActions.init</color>");

			_cbClose = cbClose;
			_control = new Control ();
			_menu = GetComponent<Menu> ();

			_inventory = Inventory.instance;
			_soundController = SoundController.Instance;
			_audioMusic =  Camera.main.GetComponent<AudioSource> ();
			// Expects a WordEntitySounds three parents above this object; without one the next
			// line throws.
			_soundMenuPause = transform.parent.parent.parent.GetComponent<WordEntitySounds>();
			_soundMenuPause.stopSoundPause = false;
			_isSettingOpened = false;
			changeAudioByTown ();
		}

		public void openInventory()
		{
			_inventory.open ();
		}

		public void closeInventory()
		{
			_inventory.close ();
		}

		public void modSoundMusicAdd()
		{
			soundMusic (1);
		}

		public void modSoundMusicRemove()
		{
			soundMusic (-1);
		}

		public void modSoundEffectAdd()
		{
			soundEffect (1);
		}

		public void modSoundEffectRemove()
		{
			soundEffect (-1);
		}

		/// <summary>
		/// Despite the name, this sets both channels to the top level 7 (volume 1) and sets mute to "OFF".
		/// </summary>
		public void muteOn (Element el)
		{	
				_soundController.effectLevel = 7;
				_soundController.volEffect = 1;
				_soundController.musicLevel = 7;
				_soundController.volMusic = 1;
				_soundController.mute = "OFF";

			changeAudioByTown();
			_menu.changeMutedState(7);
		}

		/// <summary>
		/// Snapshots the values that closeSettingsWindow compares to decide whether to save. The
		/// window itself is not shown here; hideCanvasMenu activates it on its next call.
		/// </summary>
		public void openSettingsWindow()
		{
			Debug.Log("Open Settings Window");

			preVolEffect = _soundController.volEffect;
			preVolMusic = _soundController.volMusic;
			preInverter = GameController.instance.axisInverted;

			_soundMenuPause.play (WordEntityState.WAIT, 0);
			inactiveInput (true);
			animPause.Play ("Open_Settings", 0, 0);
			_isAnimating = true;
			_canvasMenu.SetActive(false);
		}

		/// <summary>
		/// Alternates on each call: the first call shows the settings window, the next restores the
		/// main canvas. Clearing _isAnimating lets closeMainPause act again.
		/// </summary>
		public void hideCanvasMenu()
		{
			if (_isSettingOpened)
			{
				_canvasMenu.SetActive(true);
				_isSettingOpened = false;
			}
			else
			{
				settingsWindow.SetActive(true);
				_isSettingOpened = true;
			}
			_isAnimating = false;
		}

        private float preVolMusic;
        private float preVolEffect;
        private bool preInverter;
        private WordEntitySounds _soundMenuPause;
        private bool _isAnimating;

        /// <summary>
        /// Plays the same "Open_Settings" animation from its start as opening does, and saves only
        /// when the music volume, effect volume or axis inversion differs exactly from the
        /// snapshot.
        /// </summary>
        public void closeSettingsWindow()
		{
			Debug.Log("Close Settings Window");
			_soundMenuPause.play (WordEntityState.WAIT, 0);
			inactiveInput (false);
			animPause.Play ("Open_Settings", 0, 0);
			_isAnimating = true;
			settingsWindow.SetActive (false);

			if (preVolEffect != _soundController.volEffect || preVolMusic != _soundController.volMusic || preInverter != GameController.instance.axisInverted)
			{
				Debug.Log("Va a realizar un guardado");
				DataController.instance.newSaveSettings();
			}
			else
			{
				Debug.Log("NO va a realizar un guardado");
			}
		}

		/// <summary>
		/// Drops both channels to level 0 and volume 0, stores mute as "ON", and sets the menu's
		/// music and effect elements to 0.
		/// </summary>
		public void muteOff (Element el)
		{
				_soundController.effectLevel = 0;
				_soundController.volEffect = 0;
				_soundController.musicLevel = 0;
				_soundController.volMusic = 0;
				_soundController.mute = "ON";

			changeAudioByTown();
			_menu.changeMutedState(0);
        }

		public void updateTextMute(Text text)
		{
			if(_soundController.effectLevel == 0 && _soundController.musicLevel == 0)
			{
				text.text = _soundController.mute;
			}
			else
			{
				text.text = _soundController.mute;
			}
		}

		public void updateTextEffect(Text text)
		{	
			text.text =_soundController.effectLevel.ToString();
		}

		public void updateTextMusic(Text text)
		{	
			text.text =_soundController.musicLevel.ToString();
		}

		/// <summary>
		/// Level and volume move together in steps of 0.145 volume per level. For example, from
		/// level 7 and volume 1, sign -1 gives level 6 and volume 0.855. Seven steps up from 0
		/// reach 1.015, clamped to 1. The cast to int drops any fraction of sign.
		/// </summary>
		public void soundEffect(float sign)
		{	
			_soundController.volEffect += 0.145f * (int)sign;
			_soundController.volEffect = Mathf.Clamp (_soundController.volEffect, 0, 1);
				
			_soundController.effectLevel += (int)sign;
			_soundController.effectLevel = Mathf.Clamp(_soundController.effectLevel, 0, 7);

            sliderEffect.value =_soundController.volEffect;
			changeAudioByTown();
		}

		/// <summary>
		/// Same stepping as soundEffect, applied to the music channel.
		/// </summary>
		void soundMusic(float sign)
		{
			Debug.Log("---->_soundController.volMusic Antes: " + _soundController.volMusic + "   _soundController.musicLevel: " + _soundController.musicLevel);
			_soundController.volMusic += 0.145f * (int)sign;
			_soundController.volMusic = Mathf.Clamp (_soundController.volMusic, 0, 1);
			_soundController.musicLevel += (int)sign;
			_soundController.musicLevel = Mathf.Clamp(_soundController.musicLevel, 0, 7);
			Debug.Log("---->_soundController.volMusic Despues: " + _soundController.volMusic + "   _soundController.musicLevel: " + _soundController.musicLevel);
            sliderMusic.value = _soundController.volMusic;
			changeAudioByTown();
		}

		/// <summary>
		/// Pushes current sound and axis settings to every view: music source volume, both sliders,
		/// the invert toggle and the Menu's element values.
		/// </summary>
		void changeAudioByTown()
		{	
			Player player = FindObjectOfType<Player>();
			_audioMusic.volume = _soundController.volMusic;
			sliderMusic.value = _soundController.volMusic;
			sliderEffect.value = _soundController.volEffect;
            toggle.isOn = GameController.instance.axisInverted;
            _menu.updateValues();
		}

        /// <summary>
        /// Axis inversion changes here are picked up by closeSettingsWindow's comparison against
        /// the snapshot.
        /// </summary>
        public void selectToggle(bool tog)
        {
			_soundMenuPause.play(WordEntityState.TURN, 0);
            GameController.instance.axisInverted = tog;

		}

        public void selectInvertAxis(Toggle tog)
        {
        }


		/// <summary>
		/// The order matters: the callback and listeners run before the time scale is restored, and
		/// the Menu is reset to its first element last.
		/// </summary>
		public void closeMenu()
		{
				Cursor.visible = false;
			iTween.Resume ();
			_control.setCategory (CategoryControl.Category.Default);
            _soundMenuPause.play(WordEntityState.TURN, 1);
			_cbClose.Invoke ();
			if(PauseEvent != null)
			{
				Debug.Log("<color=yellow> numero de MenuActions.PauseEvent: </color>" + PauseEvent.GetInvocationList().Length);
				for(int u = 0; u < PauseEvent.GetInvocationList().Length; u++)
				{
					Debug.Log("<color=yellow> MenuActions.PauseEvent Target: </color>" + PauseEvent.GetInvocationList()[u].Target);
				}
				PauseEvent(false);
			}

			Time.timeScale = tempTimeScale;
			isPause = false;
			activeBlur (false);
			GetComponent<Menu>().close ();
		}

		public void openExitOption()
		{
			inactiveInput (true);
			_soundMenuPause.play (WordEntityState.TURN, 0);
			_canvasMenu.SetActive (false);
			_canvasExit.SetActive (true);
		}

		/// <summary>
		/// Targets the Menu under _canvasMenu, so the main list stops reacting while a submenu is
		/// open.
		/// </summary>
		void inactiveInput(bool value)
		{
			Menu menu = _canvasMenu.GetComponentInChildren<Menu>();
			if(menu != null)
            {
				menu.disabledInput = value;
			}
		}
		public void closeSubMenu()
		{
			if(_canvasExit.activeSelf)
			{
				closeExitOption();
			}

			if(settingsWindow.activeSelf)
			{
				closeSettingsWindow();
			}
		}

		public void closeMainPause()
		{
			Debug.Log("<color=yellow>CloseMenuPause: " + settingsWindow.activeSelf + "</color>");
			Debug.Log("<color=yellow>CloseMenuPause: " + _canvasExit.activeSelf + "</color>");

			// Closes the pause only when neither submenu is visible and no settings transition is
			// in progress.
			if(!_canvasExit.activeSelf && !settingsWindow.activeSelf && !_isAnimating)
			{
				closeMenu();
			}
		}

		/// <summary>
		/// Setting the time scale to 1 first makes closeExitOption play TURN with 0; closeMenu then
		/// restores the saved scale before the "Start" scene loads.
		/// </summary>
		public void closeApp()
		{
			Time.timeScale = 1;
			isPause = false;
			closeExitOption ();
			closeMenu ();

			_control.stopVibration ();
			PlayerMachine.instace.resetPlayerMachine ();
			SceneManager.LoadScene("Start");
		}

		public void closeExitOption()
		{
			// The second argument to play follows whether the game is running at normal speed.
			if(Time.timeScale == 1)
			{
				_soundMenuPause.play (WordEntityState.TURN, 0);
			}
			else
			{
				_soundMenuPause.play (WordEntityState.TURN, 1);
			}
			inactiveInput (false);
			_canvasMenu.SetActive (true);
			_canvasExit.SetActive (false);
		}

		/// <summary>
		/// With the player inactive, it resets the camera Fade if present, restarts the current
		/// level through the manager and closes the menu. With the player active in a
		/// non-ANIMATIONS level, it closes the menu and has the player kill itself. In any other
		/// case nothing happens.
		/// </summary>
		public void restartLevel()
		{
			Player player = GameController.instance.playerComponent;
			if(player != null)
			{	
				if(!player.gameObject.activeInHierarchy)
				{
					
					if(WordsLevelsManager.getInstance().currentLevel != null)
					{
						if(GameController.instance.mainCamera.GetComponent<Fade> () != null)
						{
							GameController.instance.mainCamera.GetComponent<Fade> ().reset ();
						}
						WordsLevelsManager.getInstance().restartLevel();
					}
					closeMenu ();
				}
				else if(player.levelsManager.currentLevel != null)
				{
					if(player.levelsManager.currentLevel.wordsLevelType != WordsLevel.WordsLevelType.ANIMATIONS)
					{
						Debug.Log("<color=magenta>MenuActions.RestartLevel</color>");
						closeMenu ();
						player.killHimself(true);
					}
				}
			}
		}

		/// <summary>
		/// Removes PauseEvent entries whose target prints as "null", as a destroyed Unity object
		/// does. len advances only past kept entries, because a removal shifts the next entry into
		/// the same slot.
		/// </summary>
		public static void restarList()
		{
			int len = 0;
			while (PauseEvent != null && PauseEvent.GetInvocationList().Length > len) 
			{					
				if (PauseEvent.GetInvocationList() [len].Target.ToString() != "null") {
					len++;
				}
				else
				{
					PauseEvent -= (PauseMenuEvent)PauseEvent.GetInvocationList()[len];
				}		
			}
		}

		/// <summary>
		/// The time scale is saved after listeners are told of the pause and before it is set to 0.
		/// Each activePause is expected to be followed by one closeMenu before the next, since a
		/// second call would save 0.
		/// </summary>
		public void activePause()
		{
			iTween.Pause ();
			Cursor.visible = true;
            Menu menu = GetComponent<Menu> ();
			_soundMenuPause.play (WordEntityState.APPEAR, 0);
			menu.openMenuAndDesableMouse ();
			activeBlur (true);
			animPause.Play("Open_Pause", 0, 0);
			if(PauseEvent != null)
			{
				Debug.Log("<color=yellow> numero de MenuActions.PauseEvent: </color>" + PauseEvent.GetInvocationList().Length);
				PauseEvent(true);
			}

			isPause = true;
			tempTimeScale = Time.timeScale;
			Time.timeScale = 0;

			menu.open ();
		}

		/// <summary>
		/// Greys out the restart element when the player has no current level, when the level is
		/// ANIMATIONS or CUTSCENE, or when the CAN_RESTART global is false. Otherwise it is
		/// enabled, and it returns early when there is no player object.
		/// </summary>
		public void disabledRestart(Element element)
		{
			if(GameController.instance.player == null)
            {
				return;
            }
			Player Player = GameController.instance.player.GetComponent<Player>();

			if(Player != null && (Player.levelsManager == null || Player.levelsManager.currentLevel == null))
			{
				setColorToElement(element, false);
			}
			else if(Player != null && Player.levelsManager != null && Player.levelsManager.currentLevel != null)
			{
				if(Player.levelsManager.currentLevel.wordsLevelType == WordsLevel.WordsLevelType.ANIMATIONS || Player.levelsManager.currentLevel.wordsLevelType == WordsLevel.WordsLevelType.CUTSCENE)
				{
					setColorToElement(element, false);
				}
				else
				{
					setColorToElement(element, true);
				}
			}
			else
			{
				setColorToElement(element, true);
			}
			if(!GlobalValues.getBool(ConstValues.CAN_RESTART))
			{
				setColorToElement(element, GlobalValues.getBool(ConstValues.CAN_RESTART));
			}
		}

		/// <summary>
		/// The enabled state uses RGB 103, 78, 78 and the disabled state grey 169, each divided by
		/// 255, and isEnabled is set to match.
		/// </summary>
		private void setColorToElement(Element el, bool active)
		{
			if(active)
			{
				el.textVal.color = new Color(103.0f / 255.0f, 78.0f / 255.0f, 78.0f / 255.0f);
				el.isInteractButton(true);
				el.showNormal();
			}
			else
			{
				el.textVal.color = new Color(169.0f / 255.0f, 169.0f / 255.0f, 169.0f / 255.0f);
				el.showDisable();
				el.showDisableColor();
			}
			el.isEnabled = active;
		}

		/// <summary>
		/// Looks up BlurOptimized on the main camera each call; with no main camera or no component
		/// the blur is left unchanged.
		/// </summary>
		private void activeBlur(bool value)
		{
			if(Camera.main == null)
			{
				return;
			}
			_blur = Camera.main.gameObject.GetComponent<BlurOptimized> ();
			if(_blur == null)
			{
				Debug.Log("<color=red>Not Found BlurOptimized Component in Camera.. Please Add Component and set properties.. see this line in script: </color>" + Camera.main.gameObject.name);
				return;
			}
			_blur.enabled = value;
		}
	}
}
