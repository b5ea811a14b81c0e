/*
 * Keeps the quests the player has taken (listQuestPlayer) and reacts to game events: speaking to
 * or contacting an NPC, opening a door, and leaving a scene. For each event it finds matching open
 * objectives, clears them, updates the quest panel and hands out rewards. Each event method
 * follows the same order: clear the objective, save the quest record, tick it in the UI, let
 * Quest.checkIfCompleted advance the shared _currentOrder, drop the row of a finished quest, then
 * give the objective's rewards. _questUIList comes from QuestUI, so setQuestUI or setQuestPlayer
 * must run before any event method.
 */
namespace LorriFen.Galdano{
    using UnityEngine;
    using System.Collections.Generic;
    using System;

    public class QuestController
    {
        /// <summary>
        /// Created on the first instance() call; clearSingleton drops it so the next call builds a
        /// fresh controller with empty lists.
        /// </summary>
        private static QuestController singletonInstance = null;
        private static System.Object padlock = new System.Object();

        QuestUI _questUI;
        QuestUIList _questUIList;

        WorldController _worldController;

        private List<QuestJson> _questData;

        /// <summary>
        /// Running count of completed quests; it is passed to each Quest.checkIfCompleted and
        /// replaced by the return value, and setCurrentOrder sets it from outside.
        /// </summary>
        private int _currentOrder;
        public List<Quest> listQuest;
        public List<Quest> listQuestPlayer;



        public QuestController() {
            init();

        }

        public static void clearSingleton()
        {
            singletonInstance = null;
        }

        /// <summary>
        /// Creation and return happen under one lock, so concurrent first calls still produce a
        /// single controller.
        /// </summary>
        public static QuestController instance()
        {
            lock (padlock)
            {
                if (singletonInstance == null)
                {
                    singletonInstance = new QuestController();
                }
                return singletonInstance;
            }
        }

        /// <summary>
        /// Starts with empty quest lists and takes the current quest list from ConverterJson.
        /// </summary>
        public void init()
        {
            listQuest = new List<Quest>();
            listQuestPlayer = new List<Quest>();
            _questData = ConverterJson.instance().currentQuestList;
        }

        

        /// <summary>
        /// Needs QuestUI.instance to exist and to have built its list; QuestUI.init calls this
        /// after doing so.
        /// </summary>
        public void setQuestUI()
        {
            _questUI = QuestUI.instance;
            _questUIList = _questUI.getQuestListUI();
        }

        /// <summary>
        /// The first quest added counts as current; returns null when the player has none.
        /// </summary>
        public Quest getCurrentQuest()
        {
            return listQuestPlayer.Count > 0 ? listQuestPlayer[0] : null;
        }

        /// <summary>
        /// Handles talking to an NPC. Every uncleared NPC_SPEAK objective bound to this NPC, in
        /// every unfinished player quest, is cleared, so one conversation can clear several
        /// objectives. Objectives of other types are ignored here.
        /// </summary>
        public void checkObjetiveNPC(TownNPC npc)
        {
            for (int indexQuest = 0; indexQuest < listQuestPlayer.Count; indexQuest++)
            {
                Quest questTemp = listQuestPlayer[indexQuest];
                Debug.Log("questTemp: " + questTemp.name);
                if (questTemp.infoQuest.state != ((int)(Quest.QuestState.CLEARED)).ToString())
                {

                    foreach (var objTemp in questTemp.listObj)
                    {
                        switch (objTemp.type)
                        {
                            case Objective.TypeObj.NPC_SPEAK:
                                Debug.Log("objTemp.id: " + objTemp.id);
                                // Objectives that are already cleared are skipped, so repeating
                                // the conversation gives no second reward.
                                if (objTemp.townNPC == npc && objTemp.state != Quest.QuestState.CLEARED)
                                {
                                    // The objective must be cleared in the JSON record before
                                    // checkIfCompleted runs, because that method reads only the
                                    // record.
                                    objTemp.completed();
                                    questTemp.updateObjective(objTemp.id);
                                    if (!objTemp.isInvisible)
                                    {
                                        _questUIList.getQuestObjtv().checkObjectiveUI(questTemp.id, objTemp.id);
                                    }
                                    _currentOrder = questTemp.checkIfCompleted(_currentOrder);
                                    // Invisible quests never got a row, so only visible finished
                                    // quests are removed.
                                    if (questTemp.infoQuest.state == ((int)(Quest.QuestState.CLEARED)).ToString() && !questTemp.infoQuest.isInvisible)
                                    {
                                        _questUIList.removeQuestUI(questTemp.id);
                                    }
                                    // Objective rewards come after any quest-level rewards already
                                    // given inside checkIfCompleted.
                                    foreach (Reward reward in objTemp.price)
                                    {
                                        RewardController.instance().giveReward(reward, questTemp);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }


        /// <summary>
        /// Same flow as checkObjetiveNPC, for NPC_CONTACT objectives.
        /// </summary>
        public void checkObjetiveContactNPC(TownNPC npc)
        {
            foreach (Quest questTemp in listQuestPlayer)
            {
                if (questTemp.infoQuest.state != ((int)(Quest.QuestState.CLEARED)).ToString())
                {

                    foreach (var objTemp in questTemp.listObj)
                    {
                        switch (objTemp.type)
                        {
                            case Objective.TypeObj.NPC_CONTACT:
                                if (objTemp.townNPC == npc && objTemp.state != Quest.QuestState.CLEARED)
                                {
                                    objTemp.completed();
                                    questTemp.updateObjective(objTemp.id);
                                    if (!objTemp.isInvisible)
                                    {
                                        _questUIList.getQuestObjtv().checkObjectiveUI(questTemp.id, objTemp.id);
                                    }
                                    _currentOrder = questTemp.checkIfCompleted(_currentOrder);
                                    if (questTemp.infoQuest.state == ((int)(Quest.QuestState.CLEARED)).ToString() && !questTemp.infoQuest.isInvisible)
                                    {
                                        _questUIList.removeQuestUI(questTemp.id);
                                    }
                                    foreach (Reward reward in objTemp.price)
                                    {
										RewardController.instance().giveReward(reward, questTemp);
                                        Debug.Log("Contact: " + reward);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Same flow for OPEN_DOOR objectives; the door is identified by the TownNPC reference
        /// stored on the objective.
        /// </summary>
        public void checkObjetiveOpenDoor(TownNPC npc)
        {
            foreach (Quest questTemp in listQuestPlayer)
            {
                if (questTemp.infoQuest.state != ((int)(Quest.QuestState.CLEARED)).ToString())
                {
                    foreach (var objTemp in questTemp.listObj)
                    {
                        switch (objTemp.type)
                        {
                            case Objective.TypeObj.OPEN_DOOR:
                                if (objTemp.townNPC == npc && objTemp.state != Quest.QuestState.CLEARED)
                                {
                                    objTemp.completed();
                                    questTemp.updateObjective(objTemp.id);
                                    if (!objTemp.isInvisible)
                                    {
                                        _questUIList.getQuestObjtv().checkObjectiveUI(questTemp.id, objTemp.id);
                                    }
                                    _currentOrder = questTemp.checkIfCompleted(_currentOrder);
                                    if (questTemp.infoQuest.state == ((int)(Quest.QuestState.CLEARED)).ToString() && !questTemp.infoQuest.isInvisible)
                                    {
                                        _questUIList.removeQuestUI(questTemp.id);
                                    }
                                    foreach (Reward reward in objTemp.price)
                                    {
										RewardController.instance().giveReward(reward, questTemp);
                                    }
                                }
                                break;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handles leaving the scene named beforeScene. A player quest with an open CHANGE_SCENE
        /// objective for that scene stands in for a quest offered by an NPC. The NPC's own quest
        /// (questMyParent) and its matching objective are found through the rooms. The player's
        /// quest is cleared and removed, and the NPC's quest, now holding the updated record, is
        /// checked, listed again if still open, and refreshed in the UI.
        /// </summary>
        public void checkObjetiveChangeScene(string beforeScene)
        {
			Debug.Log("---->checkObjetiveChangeScene: " + beforeScene);

			Objective objectiveChangeScene = null;
			Quest questMyParent = null;
			Quest questToAdd = null;
			
			// encontrar objetivo de la quest del NPC
			foreach (Quest questTemp in listQuestPlayer)
			{
				if (questTemp.infoQuest.state != ((int)(Quest.QuestState.CLEARED)).ToString())
				{
					foreach (var objTemp in questTemp.listObj)
					{
						switch (objTemp.type)
						{
							case Objective.TypeObj.CHANGE_SCENE:
								Debug.Log("objTemp.changeScene: " + objTemp.changeScene);
								Debug.Log("beforeScene: " + beforeScene);
								if (objTemp.changeScene == beforeScene && objTemp.state != Quest.QuestState.CLEARED)
								{
                                    Debug.Log("objTemp CHANGE_SCENE: " + objTemp.name);

                                    //encontrar el objetivo la QUEST del NPC al que le pertenece este objetive
                                    foreach (Room1 room in _worldController.getRooms())
									{
                                        foreach (TownNPC npc in room.getTownNPC())
										{
                                            if (npc.conversationController != null)
											{
                                                foreach (var conv in npc.conversationController._listConversation)
												{
                                                    // Conversations whose optional quest has no record
                                                    // are skipped.
                                                    if (conv._optionalQuestOk.infoQuest != null)
                                                    {
                                                        if (conv._optionalQuestOk.infoQuest.state != ((int)(Quest.QuestState.CLEARED)).ToString())
                                                        {
                                                            foreach (Objective objTarget in conv._optionalQuestOk.listObj)
                                                            {

                                                                // Every match overwrites the last, so when several
                                                                // NPC quests hold an objective for this scene, the
                                                                // last one found wins.
                                                                if (objTarget.type == Objective.TypeObj.CHANGE_SCENE && objTarget.changeScene == beforeScene)
                                                                {
                                                                    objectiveChangeScene = objTarget;
                                                                    questMyParent = conv._optionalQuestOk;
                                                                    Debug.Log("objectiveChangeScene: " + objectiveChangeScene.name);
                                                                }
                                                            }
                                                        }
                                                    }
												}
											}
										}
									}

                                    // Returning here leaves the player's quests untouched and also
                                    // skips the DataController call at the end.
                                    if (objectiveChangeScene == null)
                                    {
                                        Debug.Log("objetivo change scene no encontrado en esta escena");
                                        return;
                                    }
                                   
                                    questToAdd = questTemp;

                                    // Rewards come from the NPC quest's objective, not from the
                                    // player's objective.
                                    foreach (Reward reward in objectiveChangeScene.price)
                                    {
                                        RewardController.instance().giveReward(reward, questTemp);
                                    }

                                    objTemp.completed();
                                    questTemp.updateObjective(objTemp.id);

                                    //llenar el objetivo de la quest con el progro
                                    questMyParent.infoQuest = questTemp.infoQuest;
								}
								break;
						}
					}                    
				}
			}

            //caso el objetivo de esta escena sea parte de una quest de otro NPC
            if (objectiveChangeScene != null)
            {
                // The player's quest leaves the list; the NPC's quest may take its place below.
                listQuestPlayer.Remove(questToAdd);

                foreach (var objecties in questMyParent.infoQuest.objectives)
                {
                    Debug.Log("objecties ID: " + objecties.id);
                    Debug.Log("objecties stateObj: " + objecties.stateObj);
                }

                // The row is dropped first because createQuestUI ignores ids it already shows, so
                // setQuestPlayer can rebuild the row with the updated objectives.
                _questUIList.removeQuestUI(questMyParent.id);
                _currentOrder = questMyParent.checkIfCompleted(_currentOrder);



                // setQuestPlayer still refuses it if its record is INACTIVED or an entry with this
                // id is already listed.
                if (questMyParent.infoQuest.stateInt != Quest.QuestState.CLEARED)
                {
                    setQuestPlayer(questMyParent);
                }

                // If an entry with this id was already listed, it is pointed at the updated record
                // instead.
                for (int indexQuestPlayer = 0; indexQuestPlayer < listQuestPlayer.Count; indexQuestPlayer++)
                {
                    if (listQuestPlayer[indexQuestPlayer].id == questMyParent.id)
                    {
                        listQuestPlayer[indexQuestPlayer].infoQuest = questMyParent.infoQuest;
                        Debug.Log("<color=white>--->Encopntro igualdad en el id de la quest</color>");
                        break;
                    }
                }


                foreach (var objecties in questMyParent.infoQuest.objectives)
                {
                    Debug.Log("objecties ID2: " + objecties.id);
                    Debug.Log("objecties stateObj2: " + objecties.stateObj);
                }

                

				//verificar objetivo del NPC al que le pertenece este objetivo de cambiar de escenario
				if(!objectiveChangeScene.isInvisible)
				{
					// Ticks the objective under the NPC quest's id.
					_questUIList.getQuestObjtv().checkObjectiveUI(questMyParent.id,objectiveChangeScene.id);
				}

                // A finished visible quest loses its row; checkIfCompleted has already advanced
                // the order.
                if (questMyParent.infoQuest.state == ((int)(Quest.QuestState.CLEARED)).ToString() && !questMyParent.infoQuest.isInvisible)
                {
                    _questUIList.removeQuestUI(questMyParent.id);
                }
            }

			// Reached only when the early return above did not happen.
			DataController.instance.checkObjChangeScene(true);
		}

		/// <summary>
		/// Adds a quest to the player's list and the panel, ignoring INACTIVED records and ids
		/// already present. The record is set to INPROGRESS and saved before the row is built, so
		/// createQuestUI does not reject it as inactive; createQuestUI still skips invisible
		/// quests.
		/// </summary>
		public void setQuestPlayer(Quest quest)
		{
			if(quest.infoQuest.state == ((int)(Quest.QuestState.INACTIVED)).ToString())
			{
				Debug.Log("La Quest con id " + quest.id + " no esta activa, tiene estado " + quest.infoQuest.state + " con nombre " + quest.name);
				return;
			}
            
			foreach (var questUI in listQuestPlayer)
            {
                if (questUI.id == quest.id)
                {
                    Debug.Log("<color=red>La Quest con id " + quest.id + " ya esta asiganada en el player (QuestControler)</color>");
                    return;
                }
            }

            if(_questUIList == null)
			{
				setQuestUI();
			}

			listQuestPlayer.Add(quest);
			Debug.Log("<color=purple>Se agrego: " + quest.name + " listQuestPlayer.count: " + listQuestPlayer.Count + "</color>");


			// Logging only: prints every listed quest and its objective states before and after
			// the change.
			for(int indexG = 0; indexG < listQuestPlayer.Count; indexG++)
			{
				Debug.Log("<color=yellow> 1---->quest: " + listQuestPlayer[indexG].infoQuest.title + "---->Estao quest: " + listQuestPlayer[indexG].infoQuest.stateInt  +"</color>");
				for(int indexG2 = 0; indexG2 < listQuestPlayer[indexG].infoQuest.objectives.Count; indexG2++)
				{
					Debug.Log("<color=yellow> 1---->Obj: " + listQuestPlayer[indexG].infoQuest.objectives[indexG2].descriptionObj + "---->Estao Objt: " + listQuestPlayer[indexG].infoQuest.objectives[indexG2].stateObj  +"</color>");
				}
			}
                
            quest.putStateToInProgress();
			_questUIList.createQuestUI(quest);

			for(int indexG = 0; indexG < listQuestPlayer.Count; indexG++)
			{
				Debug.Log("<color=lime> 2---->quest: " + listQuestPlayer[indexG].infoQuest.title + "---->Estao quest: " + listQuestPlayer[indexG].infoQuest.stateInt  +"</color>");
				for(int indexG2 = 0; indexG2 < listQuestPlayer[indexG].infoQuest.objectives.Count; indexG2++)
				{
					Debug.Log("<color=yellow> 2---->Obj: " + listQuestPlayer[indexG].infoQuest.objectives[indexG2].descriptionObj + "---->Estao Objt: " + listQuestPlayer[indexG].infoQuest.objectives[indexG2].stateObj  +"</color>");
				}
			}

            Debug.Log("<color=purple>Se agrego 2: " + quest.name + " listQuestPlayer.count: " + listQuestPlayer.Count + "</color>");
        }

		/// <summary>
		/// Requires the quest panel to have been fetched first.
		/// </summary>
		public void hideSignboard()
		{
			_questUIList.getQuestObjtv().hideSignboard();
		}

        public QuestUI questUI
        {
            get { return _questUI; }
        }

        /// <summary>
        /// checkObjetiveChangeScene reads rooms from this, so it must be set before that method
        /// runs.
        /// </summary>
        public WorldController worldController
        {
            set { _worldController = value; }
        }

        public void setCurrentOrder(int newOrder)
        {
            _currentOrder = newOrder;
        }

        public int currentOrder
        {
            get { return _currentOrder; }
        }
		}
}
