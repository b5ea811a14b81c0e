/*
 * Hooks the sibling WordFunction so that, when its function fires, the parent LevelWitterBoss
 * cages the player.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ActivateCage : MonoBehaviour
    {
        private WordFunction _wordFunction;
        private LevelWitterBoss _levelWitter;

        void Start()
        {
            _wordFunction = GetComponent<WordFunction>();
            _wordFunction.setFunction(cage);
            // Looked up through the parents, so this object must sit under the LevelWitterBoss.
            _levelWitter = GetComponentInParent<LevelWitterBoss>();
        }

        void cage()
        {
            _levelWitter.cagePlayer();
        }
    }
}
