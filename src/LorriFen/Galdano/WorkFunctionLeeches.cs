/*
 * Runs the word function that puts leeches on the player. With an empty hand it attaches a pooled
 * leech to the object named by fixedPart, only once while onlyOneLeech is set. With the bucket
 * word's entity it hands the player the level's independent entity at index 1. With any other item
 * it discards that item and attaches a leech. killCurrentLeeche flings off all attached leeches,
 * and level finalize also resets the pool. Level events are subscribed in Awake and dropped when
 * the level is achieved.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class WorkFunctionLeeches : WordFunction
	{
		public string fixedPart;
		public Word bucketWord;
		public LeechesAI leeches;
		public LeechesController leechesController;
		public bool onlyOneLeech;
		
		private List<LeechesAI> _currentLeeches = new List<LeechesAI>();
		private GameObject haimrikPart;
		private Stack<LeechesAI> _leechesStack;
		private bool onceLeech;
		private PlayerBase _playerBase;
		public Sprite spriteCard;
		public Sprite spriteCardBucket;
		public int amountLeeches = 50;
		public GenericAudioController _audio;

		private void Awake()
		{
			// Awake needs a WordsLevel on this object or one of its parents.
			GetComponentInParent<WordsLevel>().finalizeEvent += finalize;
			GetComponentInParent<WordsLevel>().levelAchievedEvent += achieved;
		}

		public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
		{
			base.initialize(word, level, levelsManager);
			// initialize fills the pool, so it must run before any activation.
			leechesController.init(level);
			haimrikPart = GameObject.Find(fixedPart);
			_playerBase = levelsManager.player.GetComponent<PlayerBase>();

			_audio = level.GetComponent<GenericAudioController>();
		}

		private IEnumerator waitExitPortal(WordEntity referencedEntity)
		{
			while(_playerBase.playerAppear.enabled)
			{
				yield return new WaitForEndOfFrame();
			}

			activateFunction(referencedEntity);
		}

		public override void activateFunction(WordEntity referencedEntity)
		{
			if(referencedEntity == null)
			{
				//Cuando no tiene un ítem en la mano;
				Debug.Log("<color=green>Activate Function: NO TIENE NADA EN LA MANO</color>");
				// With onlyOneLeech set, onceLeech blocks a second leech until killCurrentLeeche
				// clears it. No item card is shown in that mode.
				if(onlyOneLeech && !onceLeech)
				{
					onceLeech = true;
					putLeeches();
				}
				
				
				if(!onlyOneLeech)
				{
					putLeeches();
					_playerBase.playItemObtained(spriteCard, Color.white, false);
				}
				
			}
			else if(referencedEntity == bucketWord.entitiesData[0].entity)
			{
				// The item comes from independentEntity index 1 and is re-initialized after it is
				// handed over.
				_level.levelsManager.player.putItemInHand(level.independentEntity[1].ToHandEquipment());
				level.independentEntity[1].initialize(string.Empty);
				_playerBase.playItemObtained(spriteCardBucket, Color.white, false);
				
			}
			else
			{
				_level.levelsManager.player.discardHandItem();
				putLeeches();
				_playerBase.playItemObtained(spriteCard, Color.white, false);
				
			}
		}

		private void putLeeches()
		{
			// The newest leech is always the last list entry. returnLeeches is passed to it as the
			// callback that pushes it back into the pool.
			_currentLeeches.Add(leechesController.getLeeche());
			_currentLeeches[_currentLeeches.Count -1].transform.SetParent(haimrikPart.transform);
			_currentLeeches[_currentLeeches.Count -1].show(_level.levelsManager.player, returnLeeches);
			if(_audio != null)
			{
				_audio.playSound(0);
			}
			
		}

		public void killCurrentLeeche()
		{
			// Sound 1 plays only when leeches are attached.
			if(_currentLeeches != null && _currentLeeches.Count > 0 && _audio != null)
			{
				_audio.playSound(1);
			}

			for (int i = 0; i < _currentLeeches.Count; i++)
			{
				_currentLeeches[i].kill();
			}
			_currentLeeches.Clear();

			// Clearing onceLeech allows another single leech once the current ones are gone.
			onceLeech = false;
		}

		private void returnLeeches(LeechesAI leeche)
		{
			leechesController.setLeeche(leeche);
		}

		public void finalize(WordsLevel level)
		{
			killCurrentLeeche();
			leechesController.finalize();
		}

		private void Update()
		{
		}

		private void achieved(WordsLevel level)
		{
			// After the level is achieved, its finalize no longer kills leeches or resets the
			// pool.
			level.finalizeEvent -= finalize;
			level.levelAchievedEvent -= achieved;
		}
		
	}
}
