/*
 * Runs Madeleine through a scripted errand as a chain of coroutines: moveMadeleine waits, walks
 * her to the current word, then calls the pending action, and each action picks the next word,
 * delay and action before restarting the walk. She takes item 0 and throws it, then waits for
 * callTakeThirdWord; that branch fetches item 1, returns to word 2, activates the bridge and asks
 * the level manager for the next level.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class MadeleineCooperativeController : MonoBehaviour {

		public List<Word> wordsToTake;
		public List<Transform> itemsToTake;
		public GameObject bridge;
		public MoveLineByEntity moveLineMadeleine;
		public Transform boneItem;
		
		private Word _currentWord;
		private Vector3 _currentDestination;
		private float _distanceToDestination;
		private float _timeToWait;
		private Animator _animMadeleine;
		private System.Action _currentAction;

		private Transform _parentItem;

		private Rigidbody2D _rigidBodyPota;
		private bool _canTakeReceived;
		private Vector3 _initPosition = Vector3.zero;
		private Vector3 _initScale = Vector3.one;
		private float _singToWalk = 1.0f;

		public bool canTakeReceived { get { return _canTakeReceived; } }

		/// <summary>
		/// Start pose captured once so init can replay the sequence from the same place.
		/// </summary>
		private void Awake()
		{
			_initPosition = transform.position;
			_initScale = transform.localScale;
		}

		/// <summary>
		/// Must run first: it caches the animator and seeds the first word, action and 2.5 s delay
		/// that moveMadeleine reads.
		/// </summary>
		public void init()
		{
			Debug.Log("<color=blue> Awake MadeleineCooperativeController </color>");	
			transform.position = _initPosition;
			transform.localScale = _initScale;
			_singToWalk = 1.0f;
			moveLineMadeleine.setEntity(gameObject);
			moveLineMadeleine.setMoveLine(true);
			_animMadeleine = GetComponentInChildren<Animator>();
			_currentAction = takeFirstWord;
			_timeToWait = 2.5f;
			_animMadeleine.Play ("MomWarrior_idle");
			setCurrentWord(wordsToTake[0]);
			StartCoroutine("moveMadeleine");
		}

		public void finalize ()
		{
			StopAllCoroutines();
		}

		/// <summary>
		/// Direction comes from _singToWalk and only the distance from the word; each step is 300
		/// units per second clamped to the remaining gap, e.g. a 6-unit gap with deltaTime 0.033
		/// gives min(9.9, 6) = 6, landing on the word. The loop stops within 5 units.
		/// </summary>
		private IEnumerator moveMadeleine()
		{
			yield return new WaitForSeconds(_timeToWait);

			Debug.Log("<color=blue> Entro y comenzo el movimiento  </color>");
			
			_distanceToDestination = Mathf.Abs(_currentWord.position.x - transform.position.x);
			_animMadeleine.Play ("MomWarrior_run");
			
			while (_distanceToDestination > 5.0f) 
			{
				float _dis = transform.position.x + Mathf.Min(300.0f * Time.deltaTime, _distanceToDestination) * _singToWalk;
				transform.position = new Vector3(_dis, transform.position.y,transform.position.z);
				_distanceToDestination = Mathf.Abs(_currentWord.position.x - transform.position.x);
				yield return new WaitForEndOfFrame();
			}

			_animMadeleine.Play ("MomWarrior_idle");
			if (_currentAction != null)
			{
				_currentAction();
			}
		
			Debug.Log("<color=blue> Entro y termino el movimiento  </color>");
		}

		private void takeFirstWord()
		{
			StartCoroutine("startEventFirstWord");
		}

		private IEnumerator startEventFirstWord()
		{
			yield return new WaitForSeconds(1.0f);

			_animMadeleine.Play ("MomWarrior_activation");

			yield return new WaitForSeconds(2.5f);
			
			takeItemInHad(itemsToTake[0]);
			
			_currentAction = takeSecondWord;
			_timeToWait = 1.5f;
			setCurrentWord(wordsToTake[1]);
			StartCoroutine("moveMadeleine");
		}

		private void takeSecondWord()
		{
			StartCoroutine("startEventSecodWord");
		}

		private IEnumerator startEventSecodWord()
		{
			yield return new WaitForSeconds(0.5f);
			
			_animMadeleine.Play ("MomWarrior_throw");

			yield return new WaitForSeconds(0.5f);

			// Item 0 becomes a dynamic body and gets a (800, 250) impulse, sending it right and
			// upward.
			_rigidBodyPota = itemsToTake[0].GetComponent<Rigidbody2D>();
			itemsToTake[0].parent = _parentItem;
			_rigidBodyPota.isKinematic = false;
			_rigidBodyPota.AddForce(new Vector2(800,250), ForceMode2D.Impulse);

			yield return new WaitForSeconds(1.0f);
			// With no action set, the walk to word 2 just ends; _canTakeReceived then lets
			// callTakeThirdWord interrupt it.
			_currentAction = null;
			_timeToWait = 1.0f;
			setCurrentWord(wordsToTake[2]);
			StartCoroutine("moveMadeleine");
			_canTakeReceived = true;
		}

		private void Update () 
		{
		
		}

		/// <summary>
		/// Calls the take third word.
		/// </summary>
		public void callTakeThirdWord()
		{
			// Ignored until the throw has finished; StopAllCoroutines cancels the pending walk,
			// and facing and _singToWalk follow which side word 3 is on, e.g. at x 400 with word 3
			// at 100 she walks left with scale 3.5.
			if(_canTakeReceived)
			{
				_canTakeReceived = false;
				StopAllCoroutines();
				_animMadeleine.Play("MomWarrior_idle");
				_currentAction = takeFourthWord;
				_timeToWait = 1.0f;
				if(transform.position.x > wordsToTake[3].transform.position.x)
				{
					transform.localScale = new Vector3(3.5f,3.5f,3.5f);
					_singToWalk = -1.0f;
				}
				else
				{
					_singToWalk = 1.0f;
					transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
				}
				setCurrentWord(wordsToTake[3]);
				StartCoroutine("moveMadeleine");
			}
		}

		private void takeFourthWord()
		{
			StartCoroutine("startEventFourthWord");
		}

		/// <summary>
		/// After picking up item 1 she always turns right toward word 2.
		/// </summary>
		private IEnumerator startEventFourthWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			_animMadeleine.Play ("MomWarrior_activation");

			yield return new WaitForSeconds(2.5f);
			
			takeItemInHad(itemsToTake[1]);
			
			_currentAction = continueFourthWord;
			_timeToWait = 1.5f;
			_singToWalk = 1.0f;
			transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
			setCurrentWord(wordsToTake[2]);
			StartCoroutine("moveMadeleine");
		}

		private void continueFourthWord()
		{
			StartCoroutine("continueEventFourthWord");
		}

		private IEnumerator continueEventFourthWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			// Item 1 is consumed here and the bridge appears in its place.
			itemsToTake[1].parent = _parentItem;
			itemsToTake[1].gameObject.SetActive(false);
			bridge.SetActive(true);

			_currentAction = finalLevelevent;
			_timeToWait = 1.0f;
			setCurrentWord(wordsToTake[4]);
			StartCoroutine("moveMadeleine");
		}

		private void finalLevelevent()
		{
			Debug.Log("Entro a fginalziar el nivel!!!!" + GetComponentInParent<WordsLevel>());
			GetComponentInParent<WordsLevel>().levelsManager.activeNextLevel();
		}

		/// <summary>
		/// Hides every item under _parentItem first so only the chosen one shows, at the hand
		/// bone's origin.
		/// </summary>
		private void takeItemInHad(Transform item)
		{
			for(int i = 0; i < itemsToTake.Count; i++)
			{
				itemsToTake[i].parent = _parentItem;
				itemsToTake[i].gameObject.SetActive(false);
			}
			item.parent = boneItem;
			item.localPosition = Vector3.zero;
			item.gameObject.SetActive(true);
		}

		private void setCurrentWord(Word current)
		{
			_currentWord = current;
		}

		private void activateBridge(bool value)
		{
			bridge.SetActive(value);
		}

	}
}
