/*
 * A one-shot word function. On its first activation it moves itemThrow 100 units above the player
 * and passes it, with numberWord, to the level's ControllerIntroSnakeBaldwin through deactiveRun.
 * initialize must run first, to find the controller and the player transform and to clear the used
 * flag.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;

    public class FuctionTakeItemThrow : WordFunction
    {
        private bool _wasUsed;
        private ControllerIntroSnakeBaldwin _controller;
        private Transform _player;

        public Transform itemThrow;
        public int numberWord;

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
            if (_wasUsed == true)
                return;
            // Set before the item moves, so repeat activations are ignored until initialize runs
            // again.
            _wasUsed = true;

            // For example, a player at (10, 20, 0) puts the item at (10, 120, 0).
            Vector3 newPos = new Vector3(_player.position.x, _player.position.y + 100, _player.position.z);
            itemThrow.transform.position = newPos;

            _controller.deactiveRun(itemThrow, numberWord);
        }
    }
}
