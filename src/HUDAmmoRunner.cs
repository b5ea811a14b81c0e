/*
 * Animates an ammo gain: arrow sprites spawn at a word's screen position in a fan, spin, and fly
 * for 1.5 seconds toward a point kept over the player. They are then released one by one every 0.3
 * seconds to fly to the HUD counter. Each arrow entering the "AmmoHUD" collider raises the shown
 * number until it reaches the real total. _totalAmmo is the real count and _visualizationAmmo is
 * the shown one, so while they differ an animation is still running. init must be called with the
 * player anchor before Update does anything. enabledHud(true) shows a shoot prompt for 3 seconds,
 * chosen by the current control scheme.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

using LorriFen.Galdano;

public class HUDAmmoRunner : MonoBehaviour {
	public GameObject arrowImage;
	public GameObject parentArrowPool;
	public Transform targetSpot;

	public ColliderEventsController arrowCounterCollider;

	public Image _image;
	public Image _tutorialImage;
	public Text _tutorialText;
	private Transform _originSpot;

	public RectTransform originWordInCanvas;
	public RectTransform pointOverPlayerInCanvas;
	public RectTransform targetInHUD;
	public RectTransform testObj;

	private RectTransform _canvasRect;
	private Text _text;
	private Player _player;
	private int _totalAmmo;
	private int _visualizationAmmo;
	private Transform[] _arrows;
	private bool _spinArrows;
	public float startMoving;
	public float spinSpeed;
	public float flyingSpeed;
	private int _movingCount;
	private Transform _originWordTransform;
	private Vector3 _targetPosition;
	private AtlasController _atlas;
	private string _currentControl;
	private Vector3 _sizeArrows;
	// Use this for initialization

	void Awake()
	{
		_canvasRect = GetComponent<RectTransform>();
	}

	public void init (Transform originSpot) 
	{
		_text = GetComponentInChildren<Text>();
		_player = GameController.instance.playerComponent;
		arrowCounterCollider.triggerEventHandler = arrowCounterHit;
		_originSpot = originSpot;
		// Starts hidden; enabledHud(true) makes it visible.
		gameObject.SetActive(false);
		_atlas = AtlasController.instance;
		_targetPosition = targetSpot.position;

		disableTutorialShoot();

		// Drops any pending disableTutorialShoot or startTraveling calls from an earlier run.
		CancelInvoke();
		deactiveArrows();
		Debug.Log("HUD.init _currentControl: " + _currentControl);
	}

	private void deactiveArrows()
	{
		// The counts are zeroed only once arrows exist.
		if(_arrows == null) return;
		_visualizationAmmo = _totalAmmo = 0;
		_text.text = "0";
		for (int i = 0; i < _arrows.Length; i++) 
		{
			_arrows[i].gameObject.SetActive(false);
		}
	}

	//set the sprite of the ammo
	public void setImage(Sprite sprite)
	{
		_image.sprite = sprite;
	}

	//set the amount of ammo
	public void setAmmo(int numAmmo)
	{
		// With no animation running, the display jumps straight to the new value. Mid-animation,
		// only a lower value is kept, so the counter stops early: for example, shown 3, total 6,
		// then setAmmo(4) stops the counter at 4, while setAmmo(8) is ignored.
		if(_visualizationAmmo == _totalAmmo)
		{
			_visualizationAmmo = _totalAmmo = numAmmo;
			_text.text = _visualizationAmmo.ToString();
		}
		else if(numAmmo < _totalAmmo)
		{
			_totalAmmo = numAmmo;
		}
	}

	public void enabledHud(bool value)
	{
		// Stops the arrow flight coroutine as well, so hiding mid-flight leaves arrows where they
		// are.
		StopAllCoroutines();
		gameObject.SetActive(value);
		if(value)
			enableTutorialShoot();
	}

	private void enableTutorialShoot()
	{
		if(_atlas.control == "Keyboard")
			_tutorialImage.sprite = _atlas.getKeySprite("ShootTutorial");
		else
			_tutorialImage.sprite = _atlas.getKeySprite("ShootUp");
		_currentControl = _atlas.control;
		_tutorialImage.gameObject.SetActive(true);
		// Restarts the 3-second timer instead of stacking a second hide call.
		CancelInvoke("disableTutorialShoot");
		Invoke("disableTutorialShoot", 3f);//stop show cross word when arrows it's already throwed
	}

	//disable tutorial shoot 
	private void disableTutorialShoot()
	{
		_tutorialImage.gameObject.SetActive(false);
	}

	public void startArrowIncrementEffect(Transform originWord, int totalAmmo)
	{
		// The number of arrows to spawn is the gain over the current total: going from 5 to 8
		// spawns 3, and no change returns before anything moves.
		int arrowsToRemove = totalAmmo - _totalAmmo;
		if(arrowsToRemove == 0) return;
		_originWordTransform = originWord;
		_totalAmmo = totalAmmo;
		if(_arrows == null)
		{
			// The array is sized by the first gain; later calls reuse it and grow it when needed.
			_arrows = new Transform[arrowsToRemove];
		}
		else
		{
			if(arrowsToRemove > _arrows.Length)
				System.Array.Resize(ref _arrows, arrowsToRemove);
			for (int i = 0; i < _arrows.Length; i++) {
			}
		}
		Vector2 originWordInScreenSpace = Camera.main.WorldToScreenPoint(_originWordTransform.position);
		// Every arrow spawns at this canvas point, the word's screen position.
		originWordInCanvas.position = originWordInScreenSpace;
		for (int i = 0; i < arrowsToRemove; i++) 
		{
			if(_arrows[i] == null)
			{
				// New arrows are shrunk by 1.2 once, and that scale is kept in _sizeArrows so
				// reused arrows are reset to it.
				_arrows[i] = Instantiate(arrowImage).GetComponent<RectTransform>();
				_arrows[i].transform.localScale = new Vector3(_arrows[i].transform.localScale.x / 1.2f,_arrows[i].transform.localScale.y / 1.2f,_arrows[i].transform.localScale.z / 1.2f);
				_sizeArrows = _arrows[i].transform.localScale;
			}
			_arrows[i].gameObject.SetActive(true);
			_arrows[i].transform.localScale = _sizeArrows;
			_arrows[i].SetParent(_canvasRect, false);
			_arrows[i].position = originWordInCanvas.position;
			// Fans the arrows evenly: with 4 arrows the angles are 0, 90, 180 and 270 degrees.
			_arrows[i].localEulerAngles = Vector3.forward * i * 360 / arrowsToRemove;
			_arrows[i].name = "arrow " + i;
			_arrows[i].parent = parentArrowPool.transform;
		}

		// The flight starts only if this component is enabled and its object is active; otherwise
		// the arrows stay at the spawn point.
		if(enabled && gameObject.activeSelf) 
		{
			_movingCount = 0;
			CancelInvoke("endTraveling");
			StartCoroutine("arrowMovementTravelling");
			_spinArrows = true;
		}
	}

	IEnumerator arrowMovementTravelling()
	{
		float lastTime = Time.time + 1.5f;
		Vector2 direction;
		// Phase one lasts 1.5 seconds. Each arrow moves at 400 units per second toward the point
		// over the player while it is more than 5 units below it.
		while(Time.time < lastTime)
		{
			for (int i = 0; i < _arrows.Length; i++) 
			{
				if(_arrows[i] == null) continue;
				direction = (pointOverPlayerInCanvas.position - _arrows[i].position).normalized;
				if(pointOverPlayerInCanvas.position.y - _arrows[i].position.y > 5)
					_arrows[i].position = _arrows[i].position + (Vector3)direction * Time.deltaTime * 400f;
			}
			yield return new WaitForEndOfFrame();
		}


		// Starts the release chain: startTraveling raises _movingCount at 0, 0.3, 0.6 seconds and
		// so on.
		Invoke("startTraveling", 0f);
		lastTime = Time.time + 10f;
		// Phase two lasts 10 seconds and moves only the released arrows toward the HUD counter at
		// 800 units per second.
		while(Time.time < lastTime)
		{
			for (int i = 0; i < _movingCount; i++) 
			{
				if(_arrows[i] == null) continue;
				direction = (targetInHUD.position - _arrows[i].position);
				_arrows[i].position = _arrows[i].position + (Vector3)direction.normalized* Time.deltaTime * 800f;
			}
			yield return new WaitForEndOfFrame();
		}
	}

	void Update () {
		if(_atlas == null)
			return;
		flipArrows();
		// Swaps the prompt sprite as soon as the control scheme changes, even mid-display.
		if(_currentControl != _atlas.control)
		{
			if(_atlas.control == "Keyboard")
				_tutorialImage.sprite = _atlas.getKeySprite("ShootTutorial");
			else _tutorialImage.sprite = _atlas.getKeySprite("ShootUp");
			_currentControl = _atlas.control;
		}
		Vector2 playerPosition = Camera.main.WorldToScreenPoint(_originSpot.transform.position);
		// Keeps the phase-one gathering point over the origin spot each frame.
		pointOverPlayerInCanvas.position = playerPosition;
	}

	private void flipArrows()
	{
		// Pausing through timeScale 0 halts the spin; spinSpeed is in degrees per frame, not per
		// second.
		if(_spinArrows == false || Time.timeScale == 0) return;
		for (int i = 0; i < _arrows.Length; i++) 
		{
			if(_arrows[i] != null)
				_arrows[i].eulerAngles += Vector3.forward * spinSpeed;
		}
	}

	private void startTraveling()
	{
		// With 3 arrows the count goes 1, 2, 3 and then the chain stops.
		if(_movingCount >= _arrows.Length) return;
		_movingCount++;
		Invoke("startTraveling", 0.3f);
	}

	private void endTraveling()
	{
		_spinArrows = false;
		for (int i = 0; i < _arrows.Length; i++) 
		{
			Destroy(_arrows[i].gameObject);
		}
	}

	//detector si la flecha colisiono con el hud del ammo en el contador de ammo
	private void arrowCounterHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
	{
		if(onEnter == false) return;
		// Each arrow reaching the counter shows one more, capped at the real total.
		if(hitObject.tag == "AmmoHUD" && _visualizationAmmo < _totalAmmo)
		{
			_visualizationAmmo++;
			_text.text = _visualizationAmmo.ToString();
		}
	}
}
