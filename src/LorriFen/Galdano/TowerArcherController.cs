using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class TowerArcherController : MonoBehaviour
    {

        // The level associet
        public WordsLevel level;

        // The level mission
        public Word archerTower;

        // The lines of trigger to detect the player`s in range
        public List<ColliderEventsController> listColliders;

        // Entity`s tower archer
        TowerArcherEntityAI towerArcher;

        // player component
        PlayerBase _playerComponent;

        /*
        * Get the references and register to level events
        */
        void Awake()
        {
            // We detect the level events
            level.initializeEvent += initialize;
            level.finalizeEvent += finalice;

            // We detect the events of colliders
            listColliders[0].triggerEventHandler = startToAttack;
            listColliders[1].triggerEventHandler = startToAttack;
            listColliders[2].triggerEventHandler = endToAttack;
            listColliders[3].triggerEventHandler = endToAttack;
        }

        /*
        * We throw the arrows to player
        */
        void startToAttack(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
        {
            // Only trigger entries by the player count; exits are ignored.
            if (isTrigger && onEnter)
            {
                if (hitObject.tag == "Player")
                {
                    towerArcher.starAttack();
                }
            }            
        }

        /*
        * We stop throwing the arrows to player
        */
        void endToAttack(bool isTrigger, bool onEnter, GameObject hitObject, int colliderIndex)
        {
            if (isTrigger && onEnter)
            {
                if (hitObject.tag == "Player")
                {
                    towerArcher.endAttack();
                }
            }
        }

        /*
        * Initializes the level
        */
        public void initialize(WordsLevel level)
        {
            // We get the reference of player
            _playerComponent = level.levelsManager.player.GetComponent<PlayerBase>();

            // towerArcher is set only here, so trigger events before initialize would find it
            // null.
            towerArcher = archerTower.entitiesData[0].entity.GetComponent<TowerArcherEntityAI>();
        }

        /*
        * Stops the attack and finalizes the tower archer
        */
        public void finalice(WordsLevel level)
        {
            // The attack is ended before finalize so the tower stops shooting first.
            towerArcher.endAttack();

            towerArcher.finalize();
        }
    }
}
