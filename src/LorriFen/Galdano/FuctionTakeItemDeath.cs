/*
 * A one-shot word function. initialize caches the word, level, manager, the level's
 * ControllerIntroSnakeBaldwin and the player transform. The first activateFunction call stops
 * Baldwin through that controller, and later calls do nothing.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;

    public class FuctionTakeItemDeath : WordFunction
    {
        private bool _wasUsed;
        private ControllerIntroSnakeBaldwin _controller;
        private Transform _player;

        public override void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
        {
            _word = word;
            _level = level;
            _levelsManager = levelsManager;
            _controller = level.GetComponent<ControllerIntroSnakeBaldwin>();
            _player = _levelsManager.player.transform;
            _wasUsed = false;
        }

        public override void activateFunction(WordEntity referencedEntity = null)
        {
            // _wasUsed is cleared only by initialize, so the function fires once per
            // initialization.
            if (_wasUsed == true)
                return;

            Debug.Break();

            _wasUsed = true;
            _controller.stopBaldwin();
        }
    }
}
