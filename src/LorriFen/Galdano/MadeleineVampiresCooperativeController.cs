/*
 * Scripts Madeleine's part of the vampire level with a walk-then-act coroutine chain:
 * moveMadeleine walks to _currentWord and runs _currentAction, and each action sets the next word,
 * delay, direction and action. She fetches item 0, hands equipment 0 to the level controller, gets
 * knocked back by the vampires, and after callTakeThirdWord fetches item 1 and hands over
 * equipment 1. Equipment finalize events send her back to retry while the rock or the second
 * soldier still has hit points.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class MadeleineVampiresCooperativeController : MonoBehaviour {
		
		public List<Word> wordsToTake;
		public List<Transform> itemsToTake;
		public MoveLineByEntity moveLineMadeleine;
		public Transform boneItem;

		public List<GameObject> animatorsSoldier;
		public ControllerWitterMadeleineVampire _controllerWitterMadeleine;
		
		public Word	 	rocksWords;
		public Word		receivedWord;
		public Word		initWord;

		public Word		soldierWord;
		
		private Animator _animMadeleine;

		private Word _currentWord;

		private System.Action _currentAction;

		private Transform _parentItem;

		private HandEquipment _acidBomb;
		private HandEquipment _rapier;
		
		private float _distanceToDestination;
		private float _timeToWait;
		private bool _canTakeReceived;
		private float _singToWalk = 1.0f;

		
		/// <summary>
		/// Resets soldiers, pose and facing, subscribes to both equipment items' finalize events,
		/// and starts the first walk toward word 0 after 2.5 s; independentEntity needs entries 0
		/// and 1 carrying HandEquipment.
		/// </summary>
		public void init(WordsLevel level)
		{
			
			Debug.Log("<color=blue> Awake MadeleineCooperativeController </color>");	
			for (int i = 0; i < animatorsSoldier.Count; i++)
			{
				animatorsSoldier[i].GetComponent<Animator>().Play("Idle");
			}
			itemsToTake[0].parent = _parentItem;
			transform.localPosition = new Vector3(-12.0f, 10.31f,20.0f);
		
			_animMadeleine = GetComponentInChildren<Animator>();
			_currentAction = takeFirstWord;
			_timeToWait = 2.5f;
			_acidBomb = level.independentEntity[0].GetComponent<HandEquipment>();
			_rapier = level.independentEntity[1].GetComponent<HandEquipment>();
			_acidBomb.finalizedEvent += finalizeAcid;
			_rapier.finalizedEvent += finalizeRapier;
			_singToWalk = 1.0f;
			transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
			setCurrentWord(wordsToTake[0]);
			StartCoroutine("moveMadeleine");
		}

		public void finalice ()
		{
			// Parents the rock entity under rocksWords' root transform, then stops walks, hides
			// items, stops iTween tweens including a pending knock-back, and resets the move line.
			rocksWords.entitiesData[0].entity.transform.parent = rocksWords.transform.root;
			StopAllCoroutines();
			for(int i = 0 ; i < itemsToTake.Count; i++)
			{
				itemsToTake[i].parent = _parentItem;
				itemsToTake[i].gameObject.SetActive(false);
			}
			_animMadeleine.Play("MomWarrior_idle");
			iTween.Stop();
			moveLineMadeleine.reset();
		}

		/// <summary>
		/// Runs when the acid bomb equipment finishes: with the rock still above zero hit points
		/// she turns toward word 0 and restarts from takeFirstWord, e.g. word 0 at x 500 and
		/// Madeleine at 300 gives a positive gap, so she walks right with scale -3.5; otherwise the
		/// rock is parented back under rocksWords.
		/// </summary>
		private void finalizeAcid(WordEntity ent)
		{
			if(rocksWords.entitiesData[0].entity.GetComponent<AutonomousEntity>().hitPoints > 0.0f)
			{
				if(wordsToTake[0].transform.position.x - transform.position.x > 0)
				{
					_singToWalk = 1.0f;
					transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
				}
				else
				{
					_singToWalk = -1.0f;
					transform.localScale = new Vector3(3.5f,3.5f,3.5f);
				}
				StopAllCoroutines();
				_currentAction = takeFirstWord;
				_timeToWait = 2.5f;
				setCurrentWord(wordsToTake[0]);
				StartCoroutine("moveMadeleine");
			}
			else
			{
				rocksWords.entitiesData[0].entity.transform.parent = rocksWords.transform;
			}
		}
		
		/// <summary>
		/// Same retry rule for the rapier, keyed on the second soldier entity's hit points and
		/// restarting at word 3 with TakeThirdWord.
		/// </summary>
		private void finalizeRapier(WordEntity ent)
		{
			if(soldierWord.entitiesData[1].entity.GetComponent<AutonomousEntity>().hitPoints > 0.0f)
			{
				if(wordsToTake[3].transform.position.x - transform.position.x > 0)
				{
					_singToWalk = 1.0f;
					transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
				}
				else
				{
					_singToWalk = -1.0f;
					transform.localScale = new Vector3(3.5f,3.5f,3.5f);
				}
				StopAllCoroutines();
				_currentAction = TakeThirdWord;
				_timeToWait = 1.0f;
				setCurrentWord(wordsToTake[3]);
				StartCoroutine("moveMadeleine");
			}
		}

		/// <summary>
		/// Direction comes only from _singToWalk, so every caller sets it and the matching scale
		/// before starting; steps are 300 units per second clamped to the remaining gap and stop
		/// within 5 units.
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
		
		/// <summary>
		/// Hides every item before attaching the chosen one at the hand bone's origin.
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
		
		/// <summary>
		/// Binds the move line to Madeleine only once she has reached word 0.
		/// </summary>
		private void takeFirstWord()
		{
			StartCoroutine("startEventFirstWord");
			moveLineMadeleine.setEntity(gameObject);
			moveLineMadeleine.setMoveLine(true);
		}
		
		private IEnumerator startEventFirstWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			_animMadeleine.Play ("MomWarrior_activation");
			
			yield return new WaitForSeconds(2.5f);
			
			takeItemInHad(itemsToTake[0]);
			
			_currentAction = takeSecondWord;
			_timeToWait = 1.5f;
			_singToWalk = -1.0f;
			transform.localScale = new Vector3(3.5f,3.5f,3.5f);
			setCurrentWord(wordsToTake[1]);
			StartCoroutine("moveMadeleine");
		}
		
		private void takeSecondWord()
		{
			StartCoroutine("startEventSecodWord");
		}
		
		/// <summary>
		/// Makes receivedWord blink and glow, then hands equipment 0 to the level controller and
		/// hides item 0 from her hand.
		/// </summary>
		private IEnumerator startEventSecodWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			_animMadeleine.Play ("MomWarrior_activation");
			receivedWord.effects.showBlinkingEffect(true,0.0f);
			receivedWord.effects.showGlowingEffect(true,0.0f);
			yield return new WaitForSeconds(2.5f);
			
			_controllerWitterMadeleine.setCurrentSent(0);

			itemsToTake[0].parent = _parentItem;
			itemsToTake[0].gameObject.SetActive(false);
			yield return new WaitForSeconds(1.0f);

			_currentAction = finalSecondWord;
			_timeToWait = 1.0f;
			_singToWalk = 1.0f;
			transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
			setCurrentWord(wordsToTake[2]);
			StartCoroutine("moveMadeleine");
		}

		/// <summary>
		/// Called when she reaches word 2: iTween pushes her 200 units left in 0.3 s and on
		/// completion sends canWalk to this GameObject by message, which reaches the private
		/// method.
		/// </summary>
		private void finalSecondWord()
		{
			_animMadeleine.Play("MomWarrior_damage");
			for (int i = 0; i < animatorsSoldier.Count; i++)
			{
				animatorsSoldier[i].GetComponent<Animator>().Play("Vampire_attackMadeleine");
			}
			Vector3 innitPoint = new Vector3(transform.position.x - 200, transform.position.y, transform.position.z);
			iTween.MoveTo(gameObject, iTween.Hash("position", innitPoint, "time", 0.3f, "easetype", iTween.EaseType.easeOutQuad, "oncomplete", "canWalk", "oncompletetarget", gameObject));
		}

		private void canWalk()
		{
			_animMadeleine.Play("MomWarrior_idle");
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
			// Plays the vampires' dying animation, cancels any pending walk, and sends her to word
			// 3 with the direction already held in _singToWalk.
			for (int i = 0; i < animatorsSoldier.Count; i++)
			{
				animatorsSoldier[i].GetComponent<Animator>().Play("Vampire_dying");
			}
			_canTakeReceived = false;
			StopAllCoroutines();
			_animMadeleine.Play("MomWarrior_idle");
			_currentAction = TakeThirdWord;
			_timeToWait = 1.0f;

			setCurrentWord(wordsToTake[3]);
			StartCoroutine("moveMadeleine");
		}
		
		private void TakeThirdWord()
		{
			StartCoroutine("startEventThirdWord");
		}
		
		/// <summary>
		/// Turns right, puts item 1 in her hand, and heads for word 4.
		/// </summary>
		private IEnumerator startEventThirdWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			_animMadeleine.Play ("MomWarrior_activation");
			
			yield return new WaitForSeconds(2.5f);
			_singToWalk = 1.0f;
			transform.localScale = new Vector3(-3.5f,3.5f,3.5f);
			takeItemInHad(itemsToTake[1]);
			
			_currentAction = finalWord;
			_timeToWait = 1.5f;
			setCurrentWord(wordsToTake[4]);
			StartCoroutine("moveMadeleine");
		}


		private void finalWord()
		{
			StartCoroutine("startEventFinalWord");
		}

		/// <summary>
		/// Hides item 1 and hands equipment 1 to the level controller, ending the chain with no
		/// further walk.
		/// </summary>
		private IEnumerator startEventFinalWord()
		{
			yield return new WaitForSeconds(1.0f);
			
			_animMadeleine.Play ("MomWarrior_activation");
			
			yield return new WaitForSeconds(2.5f);
			
			itemsToTake[1].parent = _parentItem;
			itemsToTake[1].gameObject.SetActive(false);
			
			_controllerWitterMadeleine.setCurrentSent(1);
		}
	}
}
