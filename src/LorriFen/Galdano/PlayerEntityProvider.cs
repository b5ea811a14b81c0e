/*
 * Hands the level's starting equipment to the player each time the WordsLevel on the same
 * GameObject initializes, after checking that every configured entity reports itself as equipment.
 * The first successful initialization also subscribes to the level-achieved event, and achieving
 * this level removes both subscriptions.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerEntityProvider : MonoBehaviour
	{
		[Header("Initial Equipment")]
		public WordEntity[] equipment;

		private WordsLevel _level;
		private bool _referencesSetted;

		private void Awake()
		{
			_level = GetComponent<WordsLevel>();
			_level.initializeEvent += levelInitialized;
		}

		private void setReferences()
		{
			// The flag keeps repeated initializations from adding the achieved handler more than
			// once.
			if(_referencesSetted)
			{
				return;
			}

			_level.levelsManager.levelAchievedEvent += levelAchieved;
			validateEntities();
			_referencesSetted = true;
		}

		private void levelInitialized(WordsLevel level)
		{
			// A single non-equipment entry rejects the whole array, so no item is handed over.
			if (!validateEntities())
			{
				Debug.Log("<color=red>Error en PlayerEntityProvider: Las entidades registradas no pasaron la validacion.</color>");
				return;
			}

			if(equipment != null && equipment.Length > 0)
			{
				for (int i = 0; i < equipment.Length; ++i)
				{
					equipment[i].setLevelReferences(_level, null);
					equipment[i].initialize();
					_level.levelsManager.player.setInitialEntity(equipment[i]);
				}
			}

			setReferences();
		}


		private void levelAchieved(WordsLevel level)
		{
			if(level != _level)
			{
				return;
			}

			_level.levelsManager.levelAchievedEvent -= levelAchieved;
			_level.initializeEvent -= levelInitialized;
			_referencesSetted = false;
		}

		private bool validateEntities()
		{
			for (int i = 0; i < equipment.Length; ++i)
			{
				if (!equipment[i].isEquipment())
				{
					return false;
				}
			}

			return true;
		}
	}
}
