/*
 * Runs a tower-slide sequence. Awake snapshots the tower, the sliding player, the slide blocks and
 * the back tower and subscribes to the level's events. On level initialize it hides the main
 * player, restores the snapshot, starts the back tower falling and the tower tilt intro, then
 * after 0.5 s sets the flag that lets Update push the tower upward each frame, with an earthquake
 * at 0.65 s. Update enables the final jump once the player's contJump reaches 3. finalize stops
 * timers, coroutines and the quake and resets the time scale. Achieving the level unlocks
 * achievement 1 and removes the handlers.
 */
using System;
using System.Collections;
using LorriFen.Galdano;
using UnityEngine;

public class SliderTowerController : MonoBehaviour
{
	public PlayerSlideTower playerSliderTower;

	public Transform firstSlideBlock;

	public Transform[] slideBlocks;

	public Transform backTower;

	public Transform towerFallPivot;

	public Transform tower;

	private Vector3 _posInitTower;

	private Vector3 _rotInitTower;

	private WordsLevel _wordsLevel;

	private CameraWordsLevel _camera;

	private Vector3 _playerInit;

	private Vector3 _firstBlockInit;

	private Vector3[] _slideBlocksInit;

	private Vector3 _backTowerInitPosition;

	private Vector3 _backTowerInitAngle;

	/// <summary>
	/// Gate read by Update; it is true from startTowerSlider until finalize.
	/// </summary>
	private bool _slideInitialized;

	private int _slidesCount;

	private const float MAX_JUMP = 3f;

	private const float SLIDE_SPEED = 800f;

	private const int MAX_SLIDES_COUNT = 30;

	private WordEntitySounds _SoundController;

	public SliderTowerController()
	{
	}

	private void Awake()
	{
		this._wordsLevel = base.GetComponent<WordsLevel>();
		this._camera = Camera.main.GetComponent<CameraWordsLevel>();
		this._wordsLevel.initializeEvent += new wordsLevelEventDelegate(this.initialize);
		this._wordsLevel.finalizeEvent += new wordsLevelEventDelegate(this.finalize);
		this._wordsLevel.levelAchievedEvent += new wordsLevelEventDelegate(this.achievedEvent);
		this.saveInitialData();
		this._SoundController = base.GetComponent<WordEntitySounds>();
	}

	private void saveInitialData()
	{
		this._playerInit = this.playerSliderTower.transform.position;
		this._firstBlockInit = this.firstSlideBlock.position;
		// The tower is saved by local position but by world Euler angles, and loadInitialData
		// restores it the same way.
		this._posInitTower = this.tower.localPosition;
		this._rotInitTower = this.tower.eulerAngles;
		this._slideBlocksInit = new Vector3[(int)this.slideBlocks.Length];
		for (int i = 0; i < (int)this.slideBlocks.Length; i++)
		{
			this._slideBlocksInit[i] = this.slideBlocks[i].position;
		}
		this._backTowerInitPosition = this.backTower.position;
		this._backTowerInitAngle = this.backTower.eulerAngles;
	}

	private void initialize(WordsLevel level)
	{
		// The main player is hidden while PlayerSlideTower plays the sequence.
		this._wordsLevel.levelsManager.player.gameObject.SetActive(false);
		this.loadInitialData();
		this.playerSliderTower.showAppear();
		this.startBackTowerFall();
		base.StartCoroutine("showTowerIntro");
		// Order after this point: the tilt intro starts now, sliding starts at 0.5 s and the
		// earthquake at 0.65 s.
		base.Invoke("startTowerSlider", 0.5f);
		base.Invoke("startEarthQuake", 0.65f);
	}

	private void finalize(WordsLevel level)
	{
		Debug.Log("<color=purple>SLIDE TOWER CONTROLLER FINALIZE</color>");
		this._camera.stopEarthquakeEffect();
		base.CancelInvoke();
		base.StopAllCoroutines();
		this._slideInitialized = false;
		this._slidesCount = 0;
		this.playerSliderTower.finalize();
		// Puts the time scale back to 1 so the following level does not inherit a changed
		// Time.timeScale.
		Time.timeScale = 1f;
	}

	private void startEarthQuake()
	{
		this._camera.startEartquakeEffect(10f, 10f, 60f, 0.1f);
	}

	private void startBackTowerFall()
	{
		this.backTower.gameObject.SetActive(true);
		Rigidbody2D component = this.backTower.GetComponent<Rigidbody2D>();
		// Throws the back tower down at 50 units per second, spinning at -8 degrees per second,
		// and hides it after 3 s.
		component.velocity = new Vector2(0f, -50f);
		component.angularVelocity = -8f;
		base.Invoke("disableBackTower", 3f);
	}

	private void disableBackTower()
	{
		this.backTower.gameObject.SetActive(false);
	}

	private IEnumerator showTowerIntro()
	{
		// Tilts the tower's z angle from 35 to 45 at 10 degrees per second, about one second, then
		// plays the idle sound. The loop relies on eulerAngles.z staying below 360 in this range.
		float startAngle = 35f;
		float endAngle = 45f;
		float step = endAngle - startAngle;
		this.tower.eulerAngles = new Vector3(this.tower.eulerAngles.x, this.tower.eulerAngles.y, 35f);
		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
		while ((double)this.tower.eulerAngles.z < (double)endAngle)
		{
			this.tower.Rotate(0f, 0f, step * Time.deltaTime);
			yield return waitEndOfFrame;
		}
		this._SoundController.play(WordEntityState.IDLE, 0);
	}

	private void startTowerSlider()
	{
		this._slideInitialized = true;
	}

	private IEnumerator firstBlockMovement()
	{
		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
		while ((double)this.firstSlideBlock.localPosition.y < 1800)
		{
			this.firstSlideBlock.Translate(0f, 800f * Time.deltaTime, 0f, Space.Self);
			yield return waitEndOfFrame;
		}
		this.firstSlideBlock.gameObject.SetActive(false);
	}

	private void Update()
	{
		if (!this._slideInitialized)
		{
			return;
		}
		// Moves the tower along its own up axis at 800 units per second; Space.Self means the tilt
		// sets the direction.
		this.tower.Translate(0f, 800f * Time.deltaTime, 0f, Space.Self);
		// enableFinalJump is called on every frame while contJump is 3 or more, not only once.
		if (this.playerSliderTower.contJump >= 3f)
		{
			this.playerSliderTower.enableFinalJump();
		}
	}

	private void updateSlidesCount()
	{
		this._slidesCount++;
		if (this._slidesCount >= 30)
		{
			this.playerSliderTower.enableFinalJump();
		}
	}

	public void startBlocksFall()
	{
		this._camera.stopEarthquakeEffect();
		base.StartCoroutine("blockFallingMovement");
	}

	private IEnumerator blockFallingMovement()
	{
		// For 2 s, each block spins about its x axis by a random 2 to 4 degrees per second (the
		// int overload of Random.Range excludes 5) and orbits towerFallPivot about z at 5 degrees
		// per second, about 10 degrees in all.
		float towerAngularVelocity = 5f;
		float endTime = Time.time + 2f;
		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
		while (Time.time < endTime)
		{
			for (int i = 0; i < (int)this.slideBlocks.Length; i++)
			{
				this.slideBlocks[i].Rotate((float)UnityEngine.Random.Range(2, 5) * Time.deltaTime, 0f, 0f);
				this.slideBlocks[i].RotateAround(this.towerFallPivot.position, Vector3.forward, towerAngularVelocity * Time.deltaTime);
			}
			yield return waitEndOfFrame;
		}
	}

	public void restartLevel()
	{
		Debug.Log("<color=purple>Load Init Data</color>");
		this._camera.stopEarthquakeEffect();
		base.StopAllCoroutines();
		// finalize clears the slide flag, counters and timers before the levels manager restarts
		// the level.
		this.finalize(this._wordsLevel);
		this._wordsLevel.levelsManager.restartLevel();
	}

	private void loadInitialData()
	{
		this.tower.localPosition = this._posInitTower;
		this.tower.eulerAngles = this._rotInitTower;
		this.playerSliderTower.transform.position = this._playerInit;
		this.firstSlideBlock.gameObject.SetActive(true);
		this.firstSlideBlock.position = this._firstBlockInit;
		for (int i = 0; i < (int)this.slideBlocks.Length; i++)
		{
			this.slideBlocks[i].position = this._slideBlocksInit[i];
		}
		this.backTower.position = this._backTowerInitPosition;
		this.backTower.eulerAngles = this._backTowerInitAngle;
		// Clears the leftover fall velocity so the next startBackTowerFall starts the body from
		// rest.
		this.backTower.GetComponent<Rigidbody2D>().velocity = Vector2.zero;
		this.backTower.GetComponent<Rigidbody2D>().angularVelocity = 0f;
	}

	public void endOfFinalJump()
	{
		this._wordsLevel.levelsManager.activeNextLevel();
	}

	private void achievedEvent(WordsLevel level)
	{
		if (!GameController.instance.achievementsManager.isAchievementUnlocked(1))
		{
			GameController.instance.achievementsManager.unlockAchievement(1);
		}
		// After the achievement, later initialize or finalize events no longer reach this
		// controller.
		this._wordsLevel.initializeEvent -= new wordsLevelEventDelegate(this.initialize);
		this._wordsLevel.finalizeEvent -= new wordsLevelEventDelegate(this.finalize);
		this._wordsLevel.levelAchievedEvent -= new wordsLevelEventDelegate(this.achievedEvent);
	}
}
