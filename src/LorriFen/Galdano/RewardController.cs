/*
 * Applies a quest reward by switching on its type and calling into the reward's NPC, the game
 * controller, the quest controller or the camera fade. The NONE and UPGRADE types have no case and
 * only produce the log line. instance() returns a shared object created lazily under a lock,
 * though the public constructor can still make others, each starting with an empty listReward. For
 * a scene change, the target scene is kept in a field between starting the fade and afterFade,
 * which loads that scene asynchronously.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
    public class RewardController
    {
        public List<Reward> listReward;
        string _temporalScene;

        public RewardController()
        {
            init();
        }

        /// <summary>
        /// The lock ensures only one instance is created even when several threads call this at
        /// once.
        /// </summary>
        public static RewardController instance()
        {
            lock (padlock)
            {
                if (singletonInstance == null)
                {
                    singletonInstance = new RewardController();
                }

                return singletonInstance;
            }
        }

        public void init()
        {
            listReward = new List<Reward>();
        }

        public void giveReward(Reward reward, Quest quest)
        {
            Debug.Log("<color=blue>Reward Type: " + reward.type + " reward name: " + reward + "</color>");
            switch (reward.type)
            {
                case Reward.TypeReward.CHANGE_PLAYER_SCENE: // para uso de la ultima quest de la ciudad 1
                    GameController.instance.player.transform.position = reward.posPlayer;
                    break;
                case Reward.TypeReward.ACTIVATE_NPC: // para uso de la instancia del NPC y Quien puede hablar
                    reward.npc.activeNpc();
                    // activeNpc runs first, then the NPC object is shown or hidden according to
                    // isActivated.
                    reward.npc.gameObject.SetActive(reward.isActivated);
                    break;

                case Reward.TypeReward.TRASLATE_NPC: // para uso de trasladar el NPC
                    reward.npc.traslate(reward.isTransition, reward.traslatePos.position, reward.speedTraslate, reward.isActivated);
                    break;

                case Reward.TypeReward.ANIMATE_NPC: // para uso de animar el NPC
                    reward.npc.animate(reward.animateNameState);
                    break;

                case Reward.TypeReward.CHANGE_CONV: // para uso de cambiar las conversaciones del NPC
                    reward.npc.changeToNextConversation();
                    break;

                case Reward.TypeReward.COLLIDER_NPC: // para uso de activar o desactivar el collider del NPC
                    reward.npc.changeCollider(reward.isCollider);
                    break;

                case Reward.TypeReward.COMPLETE_OTHER_OBJECTIVE: // para uso de completar objetivo de otra quest
                    // The objective is completed under the current quest's id, with the objective
                    // id taken from the reward.
                    reward.npc.completeObjective(quest.id, reward.objectiveId, reward.cancelReward);
                    break;

                case Reward.TypeReward.CHANGE_SCENE: // cambio de escena
                    // skipStartTown is static, so its value outlasts the scene load.
                    GameController.skipStartTown = reward.skipStarTown;
                    _temporalScene = reward.scene;
                    GameController.instance.playerComponent.setCanMove(false);
                    Debug.Log("### Enter giveReward  ChangeScene###");
                    Camera.main.GetComponent<Fade>().cancelAll();
                    Camera.main.GetComponent<Fade>().startFade(false, 3f, 0.1f, null, null);
                    // The scene path is turned into a build index and stored as the current scene;
                    // GetBuildIndexByScenePath returns -1 for a scene missing from the build
                    // settings.
                    var indexScene = SceneUtility.GetBuildIndexByScenePath(_temporalScene);
                    Debug.Log("---_temporalScene: " + _temporalScene);
                    Debug.Log("---indexScene: " + indexScene);
                    GlobalValues.set(ConstValues.CURRENT_SCENE, indexScene);
                    // afterFade is handed over as a callback and reads _temporalScene, which is
                    // why that field is set earlier in this case.
                    GameController.instance.saveAdvancePlayerAndTown(afterFade);
                    break;

                case Reward.TypeReward.ITEM: // recompensa de sacar un item del NPC
                    reward.npc.getItemPlayer(reward.npc.gameObject);
                    break;
                case Reward.TypeReward.NEW_QUEST: // recompensa de asignar o cancelar nuevas quest
                    ConversationController cc = reward.npc.conversationController;
                    // The quest offered in the NPC's current conversation is assigned to the
                    // player, and its state string is set to the numeric INPROGRESS value.
                    QuestController.instance().setQuestPlayer(cc.currentConverInfo._optionalQuestOk);
                    cc.currentConverInfo._optionalQuestOk.infoQuest.state = ((int)Quest.QuestState.INPROGRESS).ToString();
                    break;

                case Reward.TypeReward.CALL_FUNCTION: // recompensa de llamar alguna funcion existente del NPC
                    reward.npc.callFunction();
                    break;

                case Reward.TypeReward.CHANGE_TEXT_OBJECTIVE: // recompensa de cambiar el texto del objetivo segun la quest
                    // Reaches the objectives HUD through the NPC's conversation and quest UI
                    // chain, passing the reward's text id and the current quest id.
                    reward.npc.conversationController.questController.questUI.getQuestListUI().getQuestObjtv().rewardChangeText(reward.idTextNewObjective, quest.id);
                    break;

                case Reward.TypeReward.CHANGE_SKIP: // recompensa de cambiar el skip
                    Debug.Log("quest.id: " + quest.id);
                    Debug.Log("quest.state: " + quest.infoQuest.state);
                    // Quest 21 in the ACTIVED state also sets specialConditionTown2_2, where
                    // states are compared as strings of their enum numbers; skipStartTown is
                    // cleared in every case.
                    if (quest.id == 21)
                    {
                        if (quest.infoQuest.state == ((int)Quest.QuestState.ACTIVED).ToString())
                        {
                            Debug.Log("Reward specialConditionTown2_2");
                            GameController.instance.specialConditionTown2_2 = true;
                        }
                    }
                    GameController.skipStartTown = false;
                    break;
            }
        }

        void afterFade()
        {
            Debug.Log("### Enter giveReward  ChangeScene afterFade loadScene###");
            // Pausing is allowed again before the asynchronous load starts.
            GlobalValues.set(ConstValues.CAN_PAUSE, true);
            SceneManager.LoadSceneAsync(_temporalScene);
        }

        /// <summary>
        /// Shared instance handed out by instance(), with padlock guarding its creation.
        /// </summary>
        static RewardController singletonInstance = null;
        static readonly object padlock = new object();
    }
}
