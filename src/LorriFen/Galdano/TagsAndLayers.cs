/*
 * Holds string constants for the tag and layer names that collision and trigger code compares
 * against, so callers share one spelling. The class has no state or methods. Each value must
 * match, case included, a name defined in the project's tag or layer settings for a comparison to
 * succeed. Several constant names differ from their values, so search scenes and prefabs by the
 * value.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TagsAndLayers
    {
        public const string PLAYER_PHYSIC           = "PlayerPhysic";
        public const string PLAYER_DEFENSE          = "PlayerDefense";
        public const string PLAYER_ATTACK           = "PlayerAttack";

        public const string ENTITY_PHYSIC           = "EntityPhysic";
        public const string ENTITY_DEFENSE          = "EntityDefense";        
        public const string ENTITY_ATTACK           = "EntityAttack";

        public const string GROUND                  = "Ground";                      
        
        public const string PLAYER_LIMIT            = "PlayerLimit";
        public const string WORD_ENTITY             = "WordEntity";

        public const string ITEM                    = "Item";
        /// <summary>
        /// This is the same string that CameraEffectActivator compares as a literal.
        /// </summary>
        public const string PLAYER                  = "Player";
        /// <summary>
        /// The value is "Grab", while GRAB below holds "GrabObject".
        /// </summary>
        public const string GRAB_PLAYER             = "Grab";

        public const string FLOOR                   = "Floor";
        public const string PLATFORM                = "Platform";
        public const string SPECIAL_PLATFORM        = "SpecialPlatform";

        public const string SHIELD                  = "Shield";        
        public const string PROJECTILE              = "Projectile";
        
        public const string GRAB                    = "GrabObject";
        public const string GRAB_NO_PHYSICS         = "GrabObjectNoPhysic";
        public const string PLAYER_HANDS_GRAB       = "HandsGrab";
        public const string BOSS                    = "Boss";

        public const string TUTORIAL_SPOT           = "TutorialSpot";        
        public const string TUTORIAL_DETECTOR       = "TutorialDetector";

        public const string MASAMBA                 = "Masamba";

        public const string NPC                     = "Npc";
        public const string DOOR                    = "Door";

        public const string STAIRS                  = "Stairs";

        public const string CONVERSATION            = "Conversation";
        public const string INDICATORCONVERSATION   = "IndicatorConversation";
        
        /// <summary>
        /// The value "ObjectEnvironment" bears no resemblance to the constant name.
        /// </summary>
        public const string ENTITY_WORD_PHYSICS     = "ObjectEnvironment";

        public const string WORD                    = "Word";

        public const string OBSTACLE                = "Obstacle";

        /// <summary>
        /// The value is "ActiveEvent", not "ActivateEvent".
        /// </summary>
        public const string ACTIVATE_EVENT          = "ActiveEvent";

        public const string HAND = "Hand";

        public const string TUTORIALRUN = "TutorialRun";
        public const string TUTORIALGETWORD = "TutorialGetWord";
        public const string TUTORIALDROP = "TutorialDrop";
        public const string TUTORIALHIT = "TutorialHit";
        public const string TUTORIALUSE = "TutorialUse";
        public const string TUTORIALDASH = "TutorialDash";
        public const string TUTORIALJUMP = "TutorialJump";
        /// <summary>
        /// This holds the same string as STAIRS, so comparing against either one matches the same
        /// objects.
        /// </summary>
        public const string TUTORIALSTAIRS = "Stairs";
        public const string TUTORIALUSEF = "TutorialUseF";
        public const string TUTORIAL_CROSSBOW = "TutorialCrossbow";
        public const string TUTORIAL_CANNON = "TutorialCannon";
        public const string ACTIVATOR       = "Activator";
        public const string DETECTOR        = "Detector";

        /// <summary>
        /// The value is "InteractiveCutScene", not "InteractiveWord".
        /// </summary>
        public const string INTERACTIVEWORD = "InteractiveCutScene";

        public const string LIMITMOVE = "LimitMove";
    }    
}
