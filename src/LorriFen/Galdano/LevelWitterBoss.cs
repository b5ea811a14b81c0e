/*
 * Drives a three-stage boss fight against Witter inside a WordsLevel. Awake gathers the child
 * helper components and subscribes to the level's events. init runs once when the entities exist:
 * it snapshots every word's transform and starts the first pair of following lines. resetLevel
 * rebuilds everything on each later restart and resumes at the stage held in _phase. Progress
 * arrives through public methods: changePhase swaps which pair of MoveLineByEntity objects follows
 * Witter and the player, stainOil and burnOil run the oil trap, and activateLeftRay, rayWord and
 * cagePlayer run the final sequence that cages the player and loads the next level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class LevelWitterBoss : MonoBehaviour 
	{
		public int posFirstBookshelves = 1;
		public int posSecondBookshelves = 14;

		public Witter witter;
		public Transform initPosPlayer;
		public Word bookshelves;
		public GameObject oilStain;
		public GameObject witterRay;
		public Transform raysLeft;
		public GameObject cage;

		public Transform savePosPlayer;
		public Transform savePosWitter;
		public Transform savePosPlayerF3;
		public Transform savePosWitterF3;

		public ActivateBurning burning;
		public GameObject fireOil;

		public ActivateGrypholw grypholwWF;

		public GameObject endMessage;
		private WordsLevel _level;

		/// <summary>
		/// Used in pairs by stage: 0/1, 2/3 and 4/5 follow Witter and the player in stages one, two
		/// and three. The indexes follow the child order that GetComponentsInChildren returns.
		/// </summary>
		private MoveLineByEntity[] lines;

		private Player _player;
		private ChangeOrderWords _changeOrderWords;
		private ChangePhaseWitter[] _changePhaseWitter;
		/// <summary>
		/// Transforms of the words taken at creation, with the same index as _level.wordList, and
		/// pasted back on every reset.
		/// </summary>
		private TransformBackup[] _wordsInit;

		private Grypholw _grypholw;
		private ActivateBookshelves _activateBookshelves;
		private BlockPlayerBookshelve[] _blockPlayerBooks;
		private DetectWitterFall[] _detectWitterFall;
		private FallingBricks _fallingBricks;
		private DetectPlayerRayWord[] _detectPlayerRayDord;
		private DetectPlayerMove _detectPlayerMove;
		private DetectPlayerToCage _activateCage;

		/// <summary>
		/// Zero-based stage, so 0, 1 and 2 stand for stages one to three. changePhase advances it,
		/// and it keeps its value across resets so a restart resumes the current stage.
		/// </summary>
		private int _phase;
		private bool _rayActivated;
		private bool _attackRayLeft;
		private Coroutine _coroutineAttackLeft;
		private CameraWordsLevel _camera;

		/// <summary>
		/// Counts initializeEvent calls so that the first one can be ignored.
		/// </summary>
		private int _resetCount;

		void Awake()
		{
			_level = GetComponent<WordsLevel>();

			_changeOrderWords = GetComponentInChildren<ChangeOrderWords>();
			_changePhaseWitter = GetComponentsInChildren<ChangePhaseWitter>();
			_activateBookshelves = GetComponentInChildren<ActivateBookshelves>();
			_blockPlayerBooks = GetComponentsInChildren<BlockPlayerBookshelve>();
			_fallingBricks = GetComponentInChildren<FallingBricks>();
			_detectPlayerRayDord = GetComponentsInChildren<DetectPlayerRayWord>();
			_detectPlayerMove = GetComponentInChildren<DetectPlayerMove>();
			_grypholw = GetComponentInChildren<Grypholw>();
			_activateCage = GetComponentInChildren<DetectPlayerToCage>();
			_camera = Camera.main.GetComponent<CameraWordsLevel>();

			// init removes itself from its event and so runs once, while resetLevel stays
			// subscribed until levelAchieved.
			_level.entitiesCreatedEvent += init;
			_level.initializeEvent += resetLevel;

			lines = GetComponentsInChildren<MoveLineByEntity>();

			// Puts the bookshelf blockers in their reset state before play begins.
			foreach(BlockPlayerBookshelve blockBook in _blockPlayerBooks)
			{
				blockBook.reset();
			}
			_detectWitterFall = GetComponentsInChildren<DetectWitterFall>();
		}

		private void init(WordsLevel level)
		{
			_level.entitiesCreatedEvent -= init;
			_level.levelsManager.levelAchievedEvent += levelAchieved;

			_player = _level.levelsManager.player;

			// Takes a snapshot of each word's transform, and resetLevel pastes these back after
			// clearing the words' physics.
			_wordsInit =  new TransformBackup[_level.wordList.Count];
			for(int  i = 0; i < _level.wordList.Count; i++)
			{
				_wordsInit[i] = new TransformBackup();
				_wordsInit[i].copyTransformData(_level.wordList[i].transform);
			}

			// When the second entity summoned by the bookshelves spell dies, finalizedBookshelves
			// makes Witter switch to GRYPHONS.
			bookshelves.entitiesData[0].entity.ToSummonSpell().summonEntities[1].entity.ToAutonomousEntity().dyingEvent += finalizedBookshelves;

			_player.transform.position = initPosPlayer.position;

			lines[0].setEntity(witter.gameObject);
			lines[1].setEntity(_player.gameObject);
			lines[0].setMoveLine(true);
			lines[1].setMoveLine(true);
		}

		private void resetLevel(WordsLevel level)
		{
			_resetCount++;
			// Skips the first initializeEvent, so the reset below runs only on later restarts of
			// the level.
			if(_resetCount == 1)
			{
				return;
			}
			Debug.Log("<color=blue>Entro a llamer el reset del nivel del witter!!! con fase: </color>" + _phase);
			// Stops the ray loop and the cage and end sequences started here before the state is
			// rebuilt.
			StopAllCoroutines();

			foreach(MoveLineByEntity line in lines)
			{
				line.reset();
			}

			foreach(ChangePhaseWitter changePhaseWitter in _changePhaseWitter)
			{
				changePhaseWitter.reset();
			}

			foreach(BlockPlayerBookshelve blockBook in _blockPlayerBooks)
			{
				blockBook.reset();
			}

			foreach(DetectWitterFall detectWitterFall in _detectWitterFall)
			{
				detectWitterFall.reset();
			}

			foreach(DetectPlayerRayWord detectPlayerRayDord in _detectPlayerRayDord)
			{
				detectPlayerRayDord.reset();
			}

			grypholwWF.callFuction = false;
			burning.callFuction = false;

			oilStain.SetActive(false);
			fireOil.SetActive(false);

			_activateBookshelves.reset();
			_grypholw.reset();
			witter.reset();
			_changeOrderWords.reset();
			_fallingBricks.reset();
			_detectPlayerMove.reset();
			_activateCage.reset();

			for(int  i = 0; i < _level.wordList.Count; i++)
			{
				// Physics is cleared before the transform is pasted, so a falling word does not
				// keep its velocity after the reset.
				resetPhysics(_level.wordList[i].GetComponent<Rigidbody2D>());
				_wordsInit[i].pasteTransformData(_level.wordList[i].transform);
			}

			_rayActivated = false;
			_attackRayLeft = false;
			cage.SetActive(false);

			// Each branch returns the player, and in stages two and three Witter as well, to that
			// stage's save point and re-arms that stage's line pair. _phase is reassigned its own
			// value.
			if(_phase == 2)//phase 3
			{
				// Moves the camera to the fixed height used by stage three.
				_camera.moveStaticCameraToPosition(new Vector3(_camera.transform.position.x, -3800 , _camera.transform.position.z)
					, 1.5f, null);
				
				_phase = 2;
				_player.transform.position = savePosPlayerF3.position;

				// Makes Witter dynamic again, places it at its stage-three save point and
				// schedules MANUSCRIPTS as its next word.
				witter.GetComponent<Rigidbody2D>().isKinematic = false;
				witter.transform.position = savePosWitterF3.position;
				StartCoroutine(witter.delayNextWord(0.5f, WordsWitter.MANUSCRIPTS));
				witter.setCheckDownForced();
				lines[4].setEntity(witter.gameObject);
				lines[5].setEntity(_player.gameObject);
				lines[4].setMoveLine(true);
				lines[5].setMoveLine(true);
				_grypholw.gameObject.SetActive(false);
			}
			else if(_phase == 0)//phase 1
			{
				_phase = 0;
				_player.transform.position = initPosPlayer.position;
				lines[0].setEntity(witter.gameObject);
				lines[1].setEntity(_player.gameObject);
				lines[0].setMoveLine(true);
				lines[1].setMoveLine(true);
			}
			else if(_phase == 1)//phase 2
			{
				_camera.moveStaticCameraToPosition(new Vector3(_camera.transform.position.x, -1900 , _camera.transform.position.z)
					, 1f, null);

				_phase = 1;
				_player.transform.position = savePosPlayer.position;

				witter.GetComponent<Rigidbody2D>().isKinematic = false;
				witter.transform.position = savePosWitter.position;
				witter.savePoint();
				_grypholw.savePoint();
				lines[2].setEntity(witter.gameObject);
				lines[3].setEntity(_player.gameObject);
				lines[2].setMoveLine(true);
				lines[3].setMoveLine(true);
				_grypholw.endDownParent(lines[3].transform);
			}
		}

		private void levelAchieved(WordsLevel level)
		{
			// The event comes from the shared levels manager, so completions of other levels are
			// ignored.
			if(_level != level)
			{
				return;
			}
			// After this level is achieved it no longer resets or listens for completions, and it
			// also hooks the death of the first summoned bookshelf entity.
			_level.initializeEvent -= resetLevel;
			_level.levelsManager.levelAchievedEvent -= levelAchieved;

			bookshelves.entitiesData[0].entity.ToSummonSpell().summonEntities[0].entity.ToAutonomousEntity().dyingEvent += finalizedBookshelves;
		}

		private void finalizedBookshelves(WordEntity entity)
		{
			Debug.Log("finalizedBookshelves");
			witter.forceNextWord(WordsWitter.GRYPHONS);
		}

		public void startChangePhase()
		{
			oilStain.SetActive(false);
		}

		public void changePhase()
		{
			switch(_phase)
			{
			case 0:
				lines[0].reset();
				lines[1].reset();
				lines[2].setEntity(witter.gameObject);
				lines[3].setEntity(_player.gameObject);
				lines[2].setMoveLine(true);
				lines[3].setMoveLine(true);
				_grypholw.endDownParent(lines[3].transform);
				Invoke("grypholwAttack", 10);
				break;
			case 1:
				lines[2].reset();
				lines[3].reset();

				lines[4].setEntity(witter.gameObject);
				lines[5].setEntity(_player.gameObject);
				lines[4].setMoveLine(true);
				lines[5].setMoveLine(true);
				_grypholw.gameObject.SetActive(false);
				break;
			}
			_phase++;
		}

		private void grypholwAttack()
		{
			_grypholw.enableAttackCollider(true);
			_grypholw.canAttackPlayer = true;
			_grypholw.attack();
		}

		public void startWordsFalling(List<Word> words)
		{
			Rigidbody2D body;
			for(int  i = 0; i < words.Count; i++)
			{
				body = words[i].GetComponent<Rigidbody2D>();


				body.isKinematic = false;

				// Strong gravity and a random spin of up to 180 degrees per second in either
				// direction make the words drop fast and tumble.
				body.gravityScale = 100;

				body.angularVelocity = Random.Range(-180f, 180f);
			}
		}

		/// <summary>
		/// Undoes startWordsFalling by making the body kinematic and stopping all its motion.
		/// </summary>
		private void resetPhysics(Rigidbody2D body)
		{
			body.isKinematic = true;

			body.velocity = Vector2.zero;

			body.angularVelocity = 0;
		}

		public void stainOil()
		{
			oilStain.SetActive(true);
			// burnOil checks whether the stain is active to decide whether Witter burns.
			oilStain.GetComponent<IndependentSound>().initSound();
		}

		/// <summary>
		/// The torch only burns Witter if oil was stained first; otherwise he laughs.
		/// </summary>
		public void burnOil()
		{
			if(oilStain.activeSelf)
			{
				witter.burnWithTorch();
				fireOil.SetActive(true);
			}
			else
			{
				witter.showLaught();
			}
		}

		public void activateLeftRay()
		{
			// Starts the self-repeating left ray loop unless _rayActivated is set.
			if(!_rayActivated)
			{
				_coroutineAttackLeft = StartCoroutine(attackLeftRays2());
			}
		}

		/// <summary>
		/// Each pass shows the first inactive child of raysLeft. It places that child at x 243 when
		/// there is no previous ray, or 75 units right of the previous one (243, 318, 393 and so
		/// on). After 0.4 seconds it starts a new pass with that ray. If no child is inactive, the
		/// next pass starts again from x 243. The loop runs until cagePlayer or resetLevel stops
		/// it.
		/// </summary>
		private IEnumerator attackLeftRays2(Transform last = null)
		{
			Transform posLastRay = null;
			foreach(Transform ray in raysLeft)
			{
				if(!ray.gameObject.activeSelf)
				{
					if(last == null)
					{
						ray.position = new Vector3(243, ray.position.y, ray.position.z);
					}
					else
					{
						ray.position = new Vector3(last.position.x + 75, ray.position.y, ray.position.z);
					}

					ray.gameObject.SetActive(true);
					posLastRay = ray;
					break;
				}
			}
			yield return new WaitForSeconds(0.4f);
			// _coroutineAttackLeft is updated on every pass, so StopCoroutine in cagePlayer
			// targets the pass that is running.
			_coroutineAttackLeft = StartCoroutine(attackLeftRays2(posLastRay));
		}

		public void rayWord(Transform word)
		{
			// The ray is spawned under the word's parent, at the word's x and a fixed y and z. The
			// next brick hole then opens.
			Transform  ray = ((GameObject)Instantiate(witterRay)).transform;
			ray.parent = word.transform.parent;
			ray.transform.position = new Vector3(word.position.x, -3357, -300);
			ray.GetComponentInChildren<Animator>().Play("thunder_active2");

			_fallingBricks.activateNextHole();
		}

		public void cagePlayer()
		{
			// Does nothing while the player is falling into a trap or dying.
			if(_player.isTrapFall || _player.isDying)
			{
				return;
			}
			// Pausing and Grypholw attacks are switched off and the ray loop is stopped before the
			// cage sequence starts.
			GlobalValues.set(ConstValues.CAN_PAUSE, false);
			_grypholw.enableAttackCollider(false);
			_grypholw.canAttackPlayer = false;
			_player.initZoomCameraEffect();
			_player.animationManager.play("DashFront");
			StopCoroutine(_coroutineAttackLeft);
			StartCoroutine(waitPlayerEndJump());
		}

		IEnumerator waitPlayerEndJump()
		{
			// An airborne player gets a single fixed 0.8 second wait rather than a wait until
			// landing, and the trap and death checks are then repeated.
			if(!_player.isGrounded)
			{
				yield return new WaitForSeconds(0.8f);
			}

			if(_player.isTrapFall || _player.isDying)
			{
				yield break;
			}
			if(_player.isLeft)
			{
				// Flips the cage horizontally when the player faces left by negating its x scale.
				cage.transform.localScale = new Vector3(-cage.transform.localScale.x, cage.transform.localScale.y, cage.transform.localScale.z);
			}
			cage.SetActive(true);
			cage.transform.position = _player.transform.position;
			StartCoroutine(endLevelsecuence());
		}

		IEnumerator endLevelsecuence()
		{
			// Unlocks the achievement at once, then after four seconds activates the next level.
			GameController.instance.achievementsManager.unlockAchievement(AchievementsId.SHUTER);
			yield return new WaitForSeconds(4.0f);
			_level.levelsManager.activeNextLevel();
			yield return new WaitForSeconds(1);
		}

		public Grypholw grypholw { get { return _grypholw; } }

		public Player player { get { return _player; } }

		public int phase { get { return _phase; } }
	}
}
