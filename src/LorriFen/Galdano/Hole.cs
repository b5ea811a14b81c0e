/*
 * Resets a hole to its start without destroying it. The code moves it back under the level's
 * entity container and deactivates it while raising the finalized event. It then restores hit
 * points, reactivates it while raising the initialized event, and finally restarts its HoleAI.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public class Hole : AutonomousEntity
    {
        public Hole()
            : base()
        { }

        public override void restart()
        {
            // Without a level, the hole keeps its current parent.
            if (_level != null)
            {
                transform.parent = _level.entitiesContainer;
            }
            gameObject.SetActive(false);
            // The initialized flag is false while the finalized event fires and true while the
            // initialized event fires, so listeners see a consistent state.
            _initialized = false;
            launchFinalizedEvent();
            _hitPoints = _initialHitPoints;
            gameObject.SetActive(true);
            _initialized = true;
            launchInitializedEvent();
            ((HoleAI)_ai).restart();
        }
    }
}
