/*
 * Serializable quest and objective data whose progress is kept twice: in enum fields used at
 * runtime, and as numeric strings in the JSON records (QuestJson, QuestObjetivesJson) that
 * GameController's converter saves. Objective.completed and Quest.updateObjective together mark
 * one objective cleared in both places. checkIfCompleted then reads only the JSON record to decide
 * whether the whole quest is done. A Quest's infoQuest must be assigned before any of its methods
 * run, since each of them dereferences it.
 */
namespace LorriFen.Galdano
{
	using UnityEngine;
	using System;
	using System.Collections.Generic;
	using UnityEngine.SceneManagement;

	[System.Serializable]
	public class Objective
	{
		public enum TypeObj
		{
			NPC_CONTACT,
			NPC_SPEAK,
			ITEM_COUNT,
			USE_ANY_ITEM,
			USE_SPEC_ITEM,
			OPEN_DOOR,
			CHANGE_SCENE,
		}

		public int					id;
		public string                 	text;
		public string					name;
		public Quest.QuestState			state;
		public bool                   	isRequire;
		public List<Reward>				price;
		public TypeObj                	type;
		public bool                   	isInvisible;
		public TownNPC                	townNPC;
        public string                 	changeScene;
		public int						amountItemCount;
		public string					nameCount;
		public string					nameAnyItem;
		public WordsLevel				level;
		public int						idSpecItem;
		public QuestObjetivesJson		objetivesJson;
		public bool						returnItem;
		public Sprite					spriteItem;
		public string					nameItem;



		/// <summary>
		/// Stores the state as its int text, so CLEARED becomes "2" in the JSON record;
		/// objetivesJson must be set.
		/// </summary>
		public void completed()
		{
            Debug.Log("<color=yellow>Objetive Completed: " + id + "</color>");
            state = Quest.QuestState.CLEARED;	
			objetivesJson.stateObj = ((int)state).ToString();
		}

		/// <summary>
		/// Uses the enum name, not its number: id 5 with state CLEARED gives "5": {"state":
		/// "CLEARED"}.
		/// </summary>
		public string data()
		{
			return string.Format("\"{0}\": {{\"state\": \"{1}\"}}", id, state);
		}
	}

	[System.Serializable]
	public class Quest
	{
		public enum QuestState
		{
			ACTIVED = 0,
			LOCKED = 1,
			CLEARED = 2,
			INACTIVED =3,
			INPROGRESS = 4,
		}

		public int							id;
		public string                 		name;
		public Quest.QuestState				state;
		public List<Reward>					rewards;
		public List<Objective>				listObj;

		private QuestJson _infoQuest;

		/// <summary>
		/// Only the first matching id in each list is marked, and the record is saved even when no
		/// id matches.
		/// </summary>
		public void updateObjective(int id)
		{
			for (int index = 0; index < listObj.Count; index++)
			{
				if (listObj[index].id == id)
				{
					listObj[index].state = Quest.QuestState.CLEARED;
					break;
				}
			}
			for(int index =0; index < _infoQuest.objectives.Count; index++)
			{
				if(_infoQuest.objectives[index].id == id)
				{
					_infoQuest.objectives[index].stateObj = ((int)(Quest.QuestState.CLEARED)).ToString();
					break;
				}
			}
			GameController.instance.convertJson.updateInfoQuest(_infoQuest);
		}

		public void putStateToInProgress()
		{
			Debug.Log("<color=green>putStateToInProgress id: </color>" + _infoQuest.id);
			_infoQuest.state =((int)(Quest.QuestState.INPROGRESS)).ToString();
			GameController.instance.convertJson.updateInfoQuest(_infoQuest);
		}

		/// <summary>
		/// Returns the order counter, incremented only when every JSON objective reads "2". Passing
		/// 3 for a finished quest writes order "4" and returns 4; an unfinished quest returns 3
		/// unchanged. An empty objectives list counts as finished. The scene is stored as the
		/// active build index, and the quest rewards are given after saving.
		/// </summary>
		public int checkIfCompleted(int currentOrder)
		{
			int idSceneLevel = SceneManager.GetActiveScene().buildIndex;

			bool isQuestCompleted = _infoQuest.objectives.TrueForAll(obj => obj.stateObj == ((int)(Quest.QuestState.CLEARED)).ToString());
			Debug.Log("<color=yellow>Quest.checkIfCompleted: " + isQuestCompleted + "</color>");

			if (isQuestCompleted)
			{
				currentOrder++;
				_infoQuest.state =((int)(QuestState.CLEARED)).ToString();
				_infoQuest.order = currentOrder.ToString();
				_infoQuest.scene = idSceneLevel.ToString();
				GameController.instance.convertJson.updateInfoQuest(_infoQuest);
				Debug.Log("Current Scene: " + _infoQuest.objectives.Count);

				Debug.Log("<color=yellow>Quest Completed id: " + id + " -- state: "+_infoQuest.state + " -- scene: " + idSceneLevel.ToString()+ " -- order: " + currentOrder +"</color>");
				foreach(Reward reward in rewards)
				{
					RewardController.instance().giveReward(reward,this);
				}
			}
			return currentOrder;
		}

		public QuestJson infoQuest {
			get { return _infoQuest; }
			set { _infoQuest = value; }
		}
	}
}
