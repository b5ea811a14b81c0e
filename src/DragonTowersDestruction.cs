/*
 * Plays a scripted collapse of the level's scenery after the dragon boss dies and puts the scenery
 * back when the level finalizes. Awake snapshots the transforms of the floor, the words, the
 * towers and the shields into TransformBackup objects, then subscribes to the level's initialize,
 * achieved and finalize events and to the dragon's death event. The death handler schedules a
 * timeline with Invoke: celebration at 0.5 s, earthquake at 3 s, words at 4.5 s, left tower at 5
 * s, platform at 5.3 s, back towers at 6 s, door at 7.2 s and right tower at 8 s. Finalize cancels
 * pending steps and coroutines and pastes the snapshots back. Achieving the level removes the
 * level handlers, so no later restore happens.
 */
using System;
using System.Collections;
using LorriFen.Galdano;
using UnityEngine;

public class DragonTowersDestruction : MonoBehaviour
{
	public Dragon dragon;

	public GameObject platformToReplace;

	public GameObject platformAnimated;

	public Transform floor;

	public Animator doorAnimator;

	public GameObject[] leftTower;

	public GameObject[] rightTower;

	public GameObject[] shields;

	public GameObject[] backTowers;

	private CameraWordsLevel _camera;

	private WordsLevel _level;

	private Player _player;

	[SerializeField]
	private Dragon _dragon;

	/// <summary>
	/// Set when the celebration plays, and nothing in this class clears it, so a later boss death
	/// skips the celebration.
	/// </summary>
	private bool _playerCelebrationShowed;

	private TransformBackup floorInit;

	/// <summary>
	/// Kept parallel to _level.wordList by index; the restore loop assumes the list still has the
	/// same order and length it had in Awake.
	/// </summary>
	private TransformBackup[] wordsInit;

	private TransformBackup[] leftTowerInit;

	private TransformBackup[] rightTowerInit;

	private TransformBackup[] shieldsInit;

	private TransformBackup[] backTowersInit;

	public DragonTowersDestruction()
	{
	}

	private void Awake()
	{
		this._level = base.GetComponent<WordsLevel>();
		this.setReferences(this._level);
		this._level.initializeEvent += new wordsLevelEventDelegate(this.initialize);
		this._level.levelAchievedEvent += new wordsLevelEventDelegate(this.levelAchieved);
		this._level.finalizeEvent += new wordsLevelEventDelegate(this.restartScenaryElements);
		this._dragon.deathEvent += new dragonboss(this.startBossDeathEvent);
	}

	private void setReferences(WordsLevel level)
	{
		this.platformAnimated.SetActive(false);
		this._camera = Camera.main.GetComponent<CameraWordsLevel>();
		this._player = UnityEngine.Object.FindObjectOfType<Player>();
		// The snapshot is taken in Awake, before any piece has fallen, so every restore returns
		// the scene to its starting layout.
		this.saveScenaryInitData();
	}

	private void initialize(WordsLevel level)
	{
		this.dragon.initialize();
	}

	private void saveScenaryInitData()
	{
		this.floorInit = new TransformBackup();
		this.floorInit.copyTransformData(this.floor.transform, false);
		this.wordsInit = new TransformBackup[this._level.wordList.Count];
		for (int i = 0; i < this._level.wordList.Count; i++)
		{
			this.wordsInit[i] = new TransformBackup();
			this.wordsInit[i].copyTransformData(this._level.wordList[i].transform, false);
		}
		this.leftTowerInit = new TransformBackup[this.leftTower.Length];
		for (int j = 0; j < (int)this.leftTower.Length; j++)
		{
			this.leftTowerInit[j] = new TransformBackup();
			this.leftTowerInit[j].copyTransformData(this.leftTower[j].transform, false);
		}
		this.rightTowerInit = new TransformBackup[this.rightTower.Length];
		for (int k = 0; k < (int)this.rightTower.Length; k++)
		{
			this.rightTowerInit[k] = new TransformBackup();
			this.rightTowerInit[k].copyTransformData(this.rightTower[k].transform, false);
		}
		this.shieldsInit = new TransformBackup[this.shields.Length];
		for (int l = 0; l < (int)this.shields.Length; l++)
		{
			this.shieldsInit[l] = new TransformBackup();
			this.shieldsInit[l].copyTransformData(this.shields[l].transform, false);
		}
		this.backTowersInit = new TransformBackup[this.backTowers.Length];
		for (int m = 0; m < (int)this.backTowers.Length; m++)
		{
			this.backTowersInit[m] = new TransformBackup();
			this.backTowersInit[m].copyTransformData(this.backTowers[m].transform, false);
		}
	}

	private void startBossDeathEvent()
	{
		// Leaves sniper mode and blocks targeting before the collapse starts.
		this._player.sniperMode.endSniperMode();
		this._player.sniperMode.disableTargetModeByEvent(true);
		if (!this._playerCelebrationShowed)
		{
			base.Invoke("showPlayerCelebration", 0.5f);
		}
		// Delays count from the death call, so steps run in time order and not in line order: for
		// example the platform step at 5.3 s runs before the door at 7.2 s.
		base.Invoke("startEartquake", 3f);
		base.Invoke("startWordsFalling", 4.5f);
		base.Invoke("startLeftTowerFalling", 5f);
		base.Invoke("openFinalDoor", 7.2f);
		base.Invoke("startPlatformDestruction", 5.3f);
		base.Invoke("startBackTowersFalling", 6f);
		base.Invoke("startRightTowerFalling", 8f);
	}

	private void showPlayerCelebration()
	{
		this._player.showCelebration();
		this._playerCelebrationShowed = true;
	}

	private void startEartquake()
	{
		this._camera.startEartquakeEffect(10f, 10f, 10f, 0.1f);
	}

	private void startWordsFalling()
	{
		for (int i = 0; i < this._level.wordList.Count; i++)
		{
			Rigidbody2D component = this._level.wordList[i].GetComponent<Rigidbody2D>();
			// Clearing isKinematic hands the word to the physics engine; the gravity scale of 100
			// makes it drop fast, with a random spin from -180 to 180 degrees per second.
			component.isKinematic = false;
			component.gravityScale = 100f;
			component.angularVelocity = UnityEngine.Random.Range(-180f, 180f);
		}
	}

	private void startBackTowersFalling()
	{
		// Entry i sets the spin of back tower i, so backTowers can hold at most these two entries.
		float[] singleArray = new float[] { 5f, -8f };
		for (int i = 0; i < (int)this.backTowers.Length; i++)
		{
			Rigidbody2D component = this.backTowers[i].GetComponent<Rigidbody2D>();
			component.isKinematic = false;
			component.gravityScale = 80f;
			component.angularVelocity = singleArray[i];
		}
	}

	private void startLeftTowerFalling()
	{
		// Entry i sets the spin of left tower piece i, so leftTower can hold at most these three
		// entries.
		float[] singleArray = new float[] { -25f, 15f, -10f };
		for (int i = 0; i < (int)this.leftTower.Length; i++)
		{
			Rigidbody2D component = this.leftTower[i].GetComponent<Rigidbody2D>();
			component.isKinematic = false;
			component.gravityScale = 100f;
			component.angularVelocity = singleArray[i];
		}
	}

	private void openFinalDoor()
	{
		this.doorAnimator.Play("Opening");
		this.doorAnimator.GetComponent<GenericAudioController>().playSound(0);
	}

	private void startPlatformDestruction()
	{
		this.platformToReplace.SetActive(false);
		this.platformAnimated.SetActive(true);
		// Coroutines are started by name, so StopAllCoroutines in the restore path ends them.
		base.StartCoroutine("shieldsFall");
		base.StartCoroutine("moveFloor");
	}

	private IEnumerator shieldsFall()
	{
		yield return new WaitForSeconds(1f);
		// The first shield drops 1 s after the platform swap and the second 1 s after that;
		// shields needs at least two entries.
		Rigidbody2D shield = this.shields[0].GetComponent<Rigidbody2D>();
		shield.isKinematic = false;
		shield.gravityScale = 100f;
		shield.angularVelocity = 60f;
		yield return new WaitForSeconds(1f);
		shield = this.shields[1].GetComponent<Rigidbody2D>();
		shield.isKinematic = false;
		shield.gravityScale = 100f;
		shield.angularVelocity = 50f;
	}

	private IEnumerator moveFloor()
	{
		Debug.Log("<color=red>DRAGON DESTRUCTION moveFloor</color>");
		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
		// Moves the floor right at 540 units per second, one step per frame, until x reaches 1900;
		// starting from x = 0 this takes about 3.5 s.
		while ((double)this.floor.position.x < 1900)
		{
			this.floor.Translate(540f * Time.deltaTime, 0f, 0f);
			yield return waitEndOfFrame;
		}
	}

	private void startRightTowerFalling()
	{
		base.StartCoroutine("rightTowerMovement");
	}

	/// <summary>
	/// For 1.5 s, pieces 0 and 1 orbit the position of piece 2 while piece 2 spins in place, all at
	/// 15 degrees per second, about 22.5 degrees in total. No Rigidbody is touched here, which is
	/// why the restore only pastes transforms for the right tower.
	/// </summary>
	private IEnumerator rightTowerMovement()
	{
		float speed = 15f;
		float endTime = Time.time + 1.5f;
		WaitForEndOfFrame waitEndOfFrame = new WaitForEndOfFrame();
		while (Time.time < endTime)
		{
			this.rightTower[0].transform.RotateAround(this.rightTower[2].transform.position, Vector3.forward, speed * Time.deltaTime);
			this.rightTower[1].transform.RotateAround(this.rightTower[2].transform.position, Vector3.forward, speed * Time.deltaTime);
			this.rightTower[2].transform.Rotate(0f, 0f, speed * Time.deltaTime);
			yield return waitEndOfFrame;
		}
	}

	private void restartScenaryElements(WordsLevel level)
	{
		// Cancels the pending timeline steps first; otherwise a step scheduled before the reset
		// could drop pieces again after the scenery is restored.
		base.CancelInvoke();
		base.StopAllCoroutines();
		this._camera.stopEarthquakeEffect();
		// Jumps the door to the start of the "Closed" state at once, without waiting on the
		// opening clip.
		this.doorAnimator.Play("Closed", 0, 0f);
		this.loadScenaryInitData();
		this.setPlayerInPosition();
	}

	private void loadScenaryInitData()
	{
		this.platformToReplace.SetActive(true);
		this.platformAnimated.SetActive(false);
		this.floorInit.pasteTransformData(this.floor.transform);
		// Each body is made kinematic with zero velocity before its transform is pasted back;
		// without that it would keep moving under gravity after being repositioned.
		for (int i = 0; i < this._level.wordList.Count; i++)
		{
			this.resetPhysics(this._level.wordList[i].GetComponent<Rigidbody2D>());
			this.wordsInit[i].pasteTransformData(this._level.wordList[i].transform);
		}
		for (int j = 0; j < (int)this.leftTower.Length; j++)
		{
			this.resetPhysics(this.leftTower[j].GetComponent<Rigidbody2D>());
			this.leftTowerInit[j].pasteTransformData(this.leftTower[j].transform);
		}
		for (int k = 0; k < (int)this.rightTower.Length; k++)
		{
			this.rightTowerInit[k].pasteTransformData(this.rightTower[k].transform);
		}
		for (int l = 0; l < (int)this.shields.Length; l++)
		{
			this.resetPhysics(this.shields[l].GetComponent<Rigidbody2D>());
			this.shieldsInit[l].pasteTransformData(this.shields[l].transform);
		}
		for (int m = 0; m < (int)this.backTowers.Length; m++)
		{
			this.resetPhysics(this.backTowers[m].GetComponent<Rigidbody2D>());
			this.backTowersInit[m].pasteTransformData(this.backTowers[m].transform);
		}
	}

	private void resetPhysics(Rigidbody2D body)
	{
		body.isKinematic = true;
		body.velocity = Vector2.zero;
		body.angularVelocity = 0f;
	}

	private void resetTransform(Transform trans, TransformBackup transData)
	{
		transData.pasteTransformData(trans);
	}

	private void setPlayerInPosition()
	{
		// Puts the player on word index 1, so wordList needs at least two entries. Translate works
		// in the player's local space and moves it 60 up and 40 along z. A nonzero
		// playerSetup.offsetZ then replaces the z value.
		this._player.transform.position = this._level.wordList[1].transform.position;
		this._player.transform.Translate(0f, 60f, 40f);
		if (this._level.playerSetup.offsetZ != 0f)
		{
			this._player.transform.position = new Vector3(this._player.transform.position.x, this._player.transform.position.y, this._level.playerSetup.offsetZ);
		}
		this._player.restart();
	}

	private void levelAchieved(WordsLevel level)
	{
		// Once the level is achieved, finalize no longer restores the collapsed scenery. The
		// dragon death handler stays subscribed.
		this._level.finalizeEvent -= new wordsLevelEventDelegate(this.restartScenaryElements);
		this._level.levelAchievedEvent -= new wordsLevelEventDelegate(this.levelAchieved);
		this._level.initializeEvent -= new wordsLevelEventDelegate(this.initialize);
	}
}
