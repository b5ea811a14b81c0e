/*
 * Registers burnFloor with the sibling WordFunction in Start, so when that word's function fires,
 * the floor phase change is handed to the ChangePhaseWitter on the same object.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ActivateBurning : MonoBehaviour
    {
        private WordFunction _wordFunction;

        private ChangePhaseWitter _changePhaseWitter;
        private LevelWitterBoss _specialLevel;

        public bool callFuction = false;

        void Start()
        {
            _wordFunction = GetComponent<WordFunction>();
            // Start has to run before the word's function fires, since this is where burnFloor
            // gets registered.
            _wordFunction.setFunction(burnFloor);
            _changePhaseWitter = GetComponent<ChangePhaseWitter>();
            _specialLevel = GetComponentInParent<LevelWitterBoss>();
        }

        void Update()
        {
        }

        void burnFloor()
        {
            _changePhaseWitter.changePhase();
        }
    }
}
