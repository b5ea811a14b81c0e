/*
 * Shows the ammo count and sprite of the player's current long-range weapon in one of two HUD
 * panels: the lower panel while the player aims in sniper mode, the upper one otherwise, and
 * neither when the held item is not specialized hand equipment. init must run first, because
 * Update returns until it has cached the panels, stored the player and cleared the external-change
 * flag. All UI references are static, so the static setters and externalChange act on whatever the
 * last init call cached. While externalChange is true, Update leaves the panels alone for other
 * code to drive, and the upper image sits at an offset position.
 */
using UnityEngine;
using UnityEngine.UI;
using LorriFen.Galdano;

public class HUDAmmo : MonoBehaviour {
	private static Image _imageHudDown;
	private static Text _textHudDown;
	private static GameObject _DownHud;
	private static GameObject _UpHud;
	private static Image _imageHudUp;
	private static Text _textHudUp;
	private static LorriFen.Galdano.Player _player;
	private static GameObject _imageTutorial;
	private static GameObject _imageTutorialXbox;
	private static AtlasController _atlasController;
	/// <summary>
	/// Starts true, so Update stays idle until init sets it false.
	/// </summary>
	private static bool _externalChange = true;
	private bool _initialized;
	/// <summary>
	/// Local position the upper image jumps to while externalChange is true; _initPosCannonHudUp
	/// holds the position restored when it turns false.
	/// </summary>
	private static Vector3 _offsetCannonHudUp = new Vector3(500f, 325f, 0f);
	private static Vector3 _initPosCannonHudUp;

	public void init (Player player) 
	{
		// Expects child 1 to hold the lower panel at index 0 and the upper panel at index 1, each
		// with its image at child 1 and its text at child 2.
		_DownHud = transform.GetChild(1).GetChild(0).gameObject;
		_imageHudDown = _DownHud.transform.GetChild(1).GetComponent<Image>();
		_textHudDown = _DownHud.transform.GetChild(2).GetComponent<Text>();


		_UpHud = transform.GetChild(1).GetChild(1).gameObject;
		_imageHudUp = _UpHud.transform.GetChild(1).GetComponent<Image>();
		_textHudUp = _UpHud.transform.GetChild(2).GetComponent<Text>();

		_player = player;
		_externalChange = false;


		_DownHud.SetActive(false);
		_UpHud.SetActive(false);

		_atlasController = AtlasController.instance;

		MenuActions.PauseEvent += pause;

		_imageTutorial = _DownHud.transform.GetChild(0).GetChild(1).gameObject;
		_imageTutorialXbox = _DownHud.transform.GetChild(0).GetChild(2).gameObject;

		_initialized = true;
		// Captured after the lookups above; setting externalChange before init returns early,
		// because _imageHudUp is still null.
		_initPosCannonHudUp = _imageHudUp.transform.localPosition;
		Debug.Log ("_initPosCannonHudUp: " + _initPosCannonHudUp);
	}

	/// <summary>
	/// Event of pause in technique
	/// </summary>
	/// <param name="openPause"></param>
	void pause(bool openPause)
	{
		if(gameObject != null)
		{
			Debug.Log("<color=yellow>HUDAmmo -> PauseEvent</color>: " + gameObject.name);
			if(openPause)
			{
				gameObject.SetActive(false);
			}
			else
			{
				gameObject.SetActive(true);
			}
		}
	}

	void OnDisable()
	{
	}

	void OnDestroy()
	{
		Debug.Log("<color=red>HUDAmmo OnDestroy </color>");
		// MenuActions.PauseEvent is reached through the type, so without this it would keep
		// calling pause on this destroyed component.
		MenuActions.PauseEvent -= pause;
	}

	void Update () {
		if(_externalChange || !_initialized)
			return;

		if(_player.currentHandItem != null && _player.currentHandItem.isSpecializedHandEquipment())
		{
			// Aiming selects the lower panel and also refreshes its tutorial key sprite every
			// frame.
			if(_player.sniperMode != null && _player.sniperMode.isAiming)
			{
				_DownHud.SetActive(true);
				_UpHud.SetActive(false);
				_textHudDown.text = _player.currentHandItem.ToLongRangeWeapon().numAmmunitions.ToString();
				_imageHudDown.sprite = _player.currentHandItem.ToLongRangeWeapon().hudImage;
				_imageTutorial.GetComponent<Image>().sprite = _atlasController.getKeySprite("ShootTutorial");
			}
			else
			{
				_DownHud.SetActive(false);
				_UpHud.SetActive(true);
				_textHudUp.text = _player.currentHandItem.ToLongRangeWeapon().numAmmunitions.ToString();
				_imageHudUp.sprite = _player.currentHandItem.ToLongRangeWeapon().hudImage;
			}
		}
		else
		{
			_DownHud.SetActive(false);
			_UpHud.SetActive(false);
		}
	}

	public static void setImage(Sprite sprite)
	{
		// The null checks make this and setText do nothing before init.
		if(_imageHudDown != null)
		{
			_imageHudDown.sprite = sprite;
		}

		if(_imageHudUp != null)
		{
			_imageHudUp.sprite = sprite;
		}
	}

	public static void setText(string text)
	{
		if(_textHudDown != null)
		{
			_textHudDown.text = text;
		}

		if(_textHudUp != null)
		{
			_textHudUp.text = text;
		}
	}
	public static void enabledHud(bool value)
	{
		// Touches only the upper panel, and Update resets it every frame unless externalChange is
		// true.
		if(_UpHud)
		{
			_UpHud.SetActive(value);
		}
	}

	//getter y setter
	public static bool externalChange
	{
		get{return _externalChange;}
		set
		{
			_externalChange = value;
			if(_imageHudUp == null)
				return;
			if(_externalChange)
			{
				_imageHudUp.transform.localPosition = _offsetCannonHudUp;
			}
			else
			{
				_imageHudUp.transform.localPosition = _initPosCannonHudUp;
			}
		}
	}

	public static Image imageHudUp
	{
		get{return _imageHudUp;}
	}
}
