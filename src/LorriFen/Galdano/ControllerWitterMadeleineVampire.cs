/*
 * Sets up and tears down a two-player level with the player and Madeleine. Awake caches the level,
 * manager, player and cooperative switcher, and hooks initialize and finalice to the level's
 * events. initialize binds both move lines, dims the ambient light and parents word entities onto
 * word lines. changeNigthToDay brightens the scene, and setCurrentSent/getCurrentSent hold the
 * hand equipment currently in play.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class ControllerWitterMadeleineVampire : ControllerCoopBase 
	{
		public MoveLineByEntity moveLineHaimrik;
		public MoveLineByEntity moveLineMadeline;
		public Animator _dayAnimator;
		public PlayerMadeleine madeline;
		public Word vampires;
		public Word rock;
		public Transform initPosMadeleine;
		public Transform initPosPlayer;

		private PlayerBase _playerBase;
		private WordsLevel _level;
		private WordsLevelsManager _levelManager;
		private HandEquipment _currentHandEquipment;
		private SwitchCooperativePlayers _coop;
		
		private void Awake () 
		{
			_level = GetComponent<WordsLevel>();

			Debug.Log("<color=blue> AWAKE ControllerWitterMadeleine </color>");	
				
			_levelManager = WordsLevelsManager.getInstance();	
			_level.initializeEvent += initialize;
			_level.finalizeEvent += finalice;
			_playerBase = _levelManager.player.GetComponent<PlayerBase>();

			_coop = GetComponent<SwitchCooperativePlayers>();

			madeline = FindObjectOfType<PlayerMadeleine>();
		}

		public void initialize(WordsLevel level)
		{

			Debug.Log("<color=lime> initialize ControllerWitterMadeleine: " + rock.entitiesData[0]+ " </color>");
			
			_coop.initialize(_playerBase, madeline);
			
			
			madeline.initialize (level);
			RenderSettings.ambientIntensity = 0.5f;
			moveLineHaimrik.setEntity(_playerBase.gameObject);
			moveLineHaimrik.setMoveLine(true);
			moveLineMadeline.setEntity(madeline.gameObject);
			moveLineMadeline.setMoveLine(true);
			_dayAnimator.gameObject.SetActive(false);

			vampires.entitiesData[0].entity.transform.parent = level.wordlines[1].transform;
			vampires.entitiesData[1].entity.transform.parent = level.wordlines[1].transform;
			rock.entitiesData[0].entity.transform.parent = level.wordlines[0].transform;
			_playerBase.transform.position = initPosPlayer.position;
			madeline.transform.position = initPosMadeleine.position;

		}

		public void changeNigthToDay()
		{
			Invoke("startDayAnimation", 1.0f);
			StartCoroutine("transitionToDay");
		}

		private void startDayAnimation()
		{
			_dayAnimator.gameObject.SetActive(true);
		}

		/// <summary>
		/// Adds 0.05 ambient intensity per frame from the 0.5 set in initialize, roughly nine or
		/// ten frames, then snaps to exactly 1 so float drift below 0.95 never leaves it short.
		/// </summary>
		private IEnumerator transitionToDay()
		{
			yield return new WaitForEndOfFrame();
			while(RenderSettings.ambientIntensity < 0.95f)
			{
				RenderSettings.ambientIntensity += 0.05f;
				yield return new WaitForEndOfFrame();
			}
			RenderSettings.ambientIntensity = 1.0f;
		}

		public void setCurrentSent(int indexEquipment)
		{
			// Indices 0 and 1 pick an independent entity's HandEquipment; any higher value clears
			// it, e.g. setCurrentSent(2) leaves getCurrentSent returning null.
			if(indexEquipment <= 1)
				_currentHandEquipment =  _level.independentEntity[indexEquipment].GetComponent<HandEquipment>();
			else
				_currentHandEquipment = null;
		}

		public HandEquipment getCurrentSent ()
		{
			return _currentHandEquipment;
		}

		/// <summary>
		/// Drops the held equipment and resets Madeleine and both move lines so the next initialize
		/// rebinds them from scratch.
		/// </summary>
		public void finalice(WordsLevel level)
		{
			_currentHandEquipment = null;
			madeline.finalize();
			moveLineHaimrik.reset();
			moveLineMadeline.reset();
		}


	}

}
