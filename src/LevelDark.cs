/*
 * Darkens a level once something enters its trigger. Frame by frame it fades in a camera-attached
 * overlay, raises the intensity of lights carried with the player, and shifts the ambient light
 * and a shared word material from white to black. The level's initialize event restores full
 * light, and achieving the level restores white light and unsubscribes. Torch entity events track
 * whether the torch is active. While the level is dark and minimalLightsOn is set, the player's
 * lights show only when the hand is empty and the torch is not in place.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;

public class LevelDark : MonoBehaviour {
	
	public SpriteRenderer backGroundDark;
	public GameObject backGround;
	public bool minimalLightsOn;
	public Transform pointLights;
	public Material wordMaterial;
	public float speedDark;
	public Transform redLight;
	public Word torch;
	public float intensityRed;
	public Color redColor;

	private BurnRope _burnRope;
	private bool _startDark;
	private bool _finishDark;
	private float _interpolate;
	private Color _colorBackground, _currentColorWords;
	private Player _player;
	private WordsLevel _level;
	private Coroutine _coroutineDeathDarkPlayer;
	private bool _torchActivated;
	private DetectTorch _detectPlayer;
	private bool _forcedDark;
	private List<Light> _lightsPlayer = new List<Light>();
	private bool _antorchInPlace;
	private GenericAudioController _audio;
	private MineLevel1DoorController _finalDoor;

	void Awake(){
		// Parenting the overlay to the camera keeps it covering the view as the camera moves.
		backGroundDark.transform.parent = Camera.main.transform;
		_detectPlayer = GetComponentInChildren<DetectTorch>();
		_level = GetComponent<WordsLevel> ();
		_level.initializeEvent += resetLevel;
		_level.entitiesCreatedEvent += init;
		_burnRope = GetComponentInChildren<BurnRope> ();
		_player = FindObjectOfType<Player> ();
		// The light group moves with the player, offset 0.4 up and −0.4 on z.
		pointLights.parent = _player.transform;
		pointLights.transform.localPosition = Vector3.zero;
		pointLights.transform.localPosition += new Vector3(0f, 0.4f, -0.4f);
		_audio = GetComponent<GenericAudioController>();
		_finalDoor = GetComponentInChildren<MineLevel1DoorController>();
		// Caches the Light of each direct child so the fades do not search for them every frame.
		foreach(Transform tp in pointLights){
			_lightsPlayer.Add(tp.GetComponent<Light>());
		}
	}

	private void init(WordsLevel level){
		Debug.Log("Level Dark init");
		if(torch != null){
			// The torch handlers are attached to the first entity of the torch word.
			torch.entitiesData[0].entity.initializedEvent += torchInitialized;
			torch.entitiesData[0].entity.finalizedEvent += torchFinalized;
		}
		if(_player.grapComponent != null){
			_player.grapComponent.enabled = true;
		}
		// init removes itself from the event, so later entity creation does not add the torch
		// handlers twice.
		_level.entitiesCreatedEvent -= init;
		_level.levelsManager.levelAchievedEvent += levelAchieved;
	}

	public void setAntorchInPlace(){
		_antorchInPlace = true;
		torch.GetComponent<BoxCollider2D>().enabled = false;
	}

	private void resetLevel(WordsLevel level){
		Debug.Log("resetLevel");
		if(_coroutineDeathDarkPlayer != null){
			StopCoroutine(_coroutineDeathDarkPlayer);
		}
		lightScene ();
		_startDark = false;
		_finishDark = false;
		_interpolate = 0f;
		if(_burnRope != null){
			_burnRope.resetRope();
		}
		backGround.SetActive(false);
		RenderSettings.ambientSkyColor = Color.white;
		_torchActivated = false;
		_forcedDark = false;
		_antorchInPlace = false;
		if(torch != null){
			torch.GetComponent<BoxCollider2D>().enabled = true;
		}
		_finalDoor.closeDoor();
		if(_detectPlayer != null){
			_detectPlayer.reset();
		}
	}

	public void lightScene(){
		// Only the alpha is reset here; the RGB keep whatever the last Update copied from the
		// overlay.
		_colorBackground.a = 0f;
		backGroundDark.color = _colorBackground;
		foreach(Light l in _lightsPlayer){
			l.intensity = 0f;
		}
		// wordMaterial is an asset reference, so its colour is not restored automatically;
		// OnDestroy and OnApplicationQuit set it back to white.
		wordMaterial.SetColor("_Color", Color.white);
	}

	public void lightSceneInWhite(){
		RenderSettings.ambientSkyColor = Color.white;
		foreach(Light l in _lightsPlayer){
			l.intensity = 0f;
		}
		wordMaterial.SetColor("_Color", Color.white);
	}

	private void levelAchieved(WordsLevel level){
		// Achievements of other levels are ignored.
		if (_level != level)
			return;
		if(torch != null){
			torch.entitiesData[0].entity.initializedEvent -= torchInitialized;
			torch.entitiesData[0].entity.finalizedEvent -= torchFinalized;
		}
		lightSceneInWhite ();
		_level.initializeEvent -= resetLevel;
		_level.levelsManager.levelAchievedEvent -= levelAchieved;
	}

	private void torchInitialized(WordEntity entity){
		_torchActivated = true;
		if(_coroutineDeathDarkPlayer != null){
			StopCoroutine(_coroutineDeathDarkPlayer);
		}
	}

	private void torchFinalized(WordEntity entity){
		_torchActivated = false;
	}

	void Update () {
		if(_startDark && minimalLightsOn){
			if(_player.currentHandItem==null && !_antorchInPlace){
				pointLights.gameObject.SetActive(true);
			}
			else{
				pointLights.gameObject.SetActive(false);
			}
		}
		if(_startDark && !_finishDark){
			_colorBackground = backGroundDark.color;
			// With speedDark 0.5, _interpolate reaches 1 after about 2 s. The overlay alpha, the
			// light intensity (0 to 5), the ambient colour and the word colour all track it.
			_colorBackground.a = Mathf.Lerp(0.0f, 1.0f, _interpolate);
			backGroundDark.color = _colorBackground;
			foreach(Light l in _lightsPlayer){
				l.intensity = Mathf.Lerp(0.0f, 5f, _interpolate);
			}
			RenderSettings.ambientSkyColor = Color.Lerp(Color.white, Color.black, _interpolate);
			_currentColorWords = Color.Lerp(Color.white, Color.black, _interpolate);
			wordMaterial.SetColor("_Color", _currentColorWords);
			_interpolate += speedDark * Time.deltaTime;
			// A forced dark ends the fade at its current values, with the words set fully black.
			if(_interpolate > 1f || _forcedDark){
				_finishDark = true;
				if(_forcedDark){
					wordMaterial.SetColor("_Color", Color.black);
				}
			}
		}
	}

	void OnTriggerEnter2D(Collider2D col){
		// Only the first entry starts the fade; resetLevel clears _startDark so it can start
		// again.
		if(_startDark)
			return;
		_startDark = true;
	}
	
	void OnDestroy(){
		wordMaterial.SetColor("_Color", Color.white);
	}
	
	void OnApplicationQuit(){
		wordMaterial.SetColor("_Color", Color.white);
	}

	/// <summary>
	/// True once the fade has finished or been forced to end.
	/// </summary>
	public bool finishDark{
		get{return _finishDark;}
	}

	public bool antorchInPlace{
		get{return _antorchInPlace;}
	}
}
