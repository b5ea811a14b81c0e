using UnityEngine;

namespace LorriFen.Galdano
{
    //------------------------------------------SOLO PARA CREAR RECOMPENSAS--------------------------------------------//
    public class RewardEditor : MonoBehaviour
    {
        /// <summary>
        /// Rewards are filled in the inspector; each field is used only by the reward type noted
        /// beside it.
        /// </summary>
        public Reward[] rewards;
    }

    [System.Serializable]
    public class Reward
    {
        public int id;
        public bool isActivated = true; // para uso de Traslate y ActivateNpc
        public TypeReward type;
        public TownNPC npc;
        public string animateNameState; // para uso de Animate
        public string finishAnimateState; // para uso de Animate
        public WordsLevel itemLevel;  // para uso de Upgrade
        public int idItem;  // para uso de Upgrade
        public Transform traslatePos; // para uso de Traslate
        public float speedTraslate; // para uso de Traslate
        public int objectiveId; // para uso de CompleteObjective
        public bool isTransition; // para uso de Traslate
        public bool isCollider; // para uso de ActiveCollider
        public bool cancelReward; // para uso de CompleteObjective
        public string scene; // para uso de ChangeScene
        /// <summary>
        /// Copied to GameController.skipStartTown by CHANGE_SCENE.
        /// </summary>
        public bool skipStarTown;
        /// <summary>
        /// Objective index used by CHANGE_TEXT_OBJECTIVE.
        /// </summary>
        public int idTextNewObjective;
        public Vector3 posPlayer;//para uso de la recompensa CHANGE_PLAYER_SCENE
        public enum TypeReward
        {
            NONE, ACTIVATE_NPC, TRASLATE_NPC, ANIMATE_NPC, ITEM, UPGRADE, CHANGE_CONV, COLLIDER_NPC, COMPLETE_OTHER_OBJECTIVE, CHANGE_SCENE, 
            NEW_QUEST, CALL_FUNCTION, CHANGE_TEXT_OBJECTIVE, CHANGE_PLAYER_SCENE, CHANGE_SKIP
        }
    }
}
