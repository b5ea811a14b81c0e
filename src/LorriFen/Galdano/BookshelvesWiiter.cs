/*
 * Swaps its sibling WordFunction between two callbacks: the first firing replaces
 * activateObstacles with activateAttack, which does nothing, and each level initialize event
 * restores activateObstacles. Subscriptions are made in Awake, and once the levels manager reports
 * this level achieved, both the reset and achieved handlers unsubscribe.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BookshelvesWiiter : MonoBehaviour
    {
        private WordFunction _wordFunction;
        private WordsLevel _level;

        void Awake()
        {
            _level = GetComponentInParent<WordsLevel>();
            _wordFunction = GetComponent<WordFunction>();
            _wordFunction.setFunction(activateObstacles);
            _level.entitiesCreatedEvent += init;
            _level.initializeEvent += resetLevel;
        }

        void init(WordsLevel level)
        {
            // Unsubscribes itself, so the levelsManager hook is added only once, on the first
            // entitiesCreatedEvent.
            _level.entitiesCreatedEvent -= init;
            _level.levelsManager.levelAchievedEvent += levelAchieved;
        }

        private void resetLevel(WordsLevel level)
        {
            _wordFunction.setFunction(activateObstacles);
        }

        private void levelAchieved(WordsLevel level)
        {
            // levelAchievedEvent comes from the shared levels manager, so completions of other
            // levels are ignored.
            if(_level != level)
                return;

            _level.initializeEvent -= resetLevel;
            _level.levelsManager.levelAchievedEvent -= levelAchieved;
        }

        private void activateObstacles()
        {
            _wordFunction.setFunction(activateAttack);
        }

        private void activateAttack()
        {
        }
    }
}
