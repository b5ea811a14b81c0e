using UnityEngine;

// Namespace imports
namespace LorriFen.Galdano
{
    /*
	* Description: Represents each one of the entities of a level
	*/
    public class ScenaryEntity : MonoBehaviour
    {
        // AnimationUpdates Handler
        protected AnimationEventsController _animationEvents;

        // When the entity plays an animation
        protected Animator _animator;

        // Level reference
        protected WordsLevel _level;

        // Player reference
        protected Player _player;

        // true if the enity has been initialize (in order to avoid multiple initializations)
        protected bool _initialized;

        /*
	    * Initialize reference and variables
	    */
        protected virtual void Awake()
        {
            // Animator and events are searched from this object upward, so they may live on a
            // parent.
            _animator = GetComponentInParent<Animator>();
            _animationEvents = GetComponentInParent<AnimationEventsController>();
        }

        /*
		* To be called by WordsLevel scripts when they are finished
		*/
        public virtual void initialize(WordsLevel level)
        {
            _level = level;
            // The player is read from the level's manager, so initialize must come before anything
            // uses _player.
            _player = _level.levelsManager.player;
        }

        /*
		* To be called by WordsLevel scripts to ensure everything is in a default state when new scenes are loaded
		*/    
        public virtual void finalize()
        {

        }

        /// <summary>
        /// Default is never completed; subclasses override to report when their action is done.
        /// </summary>
        public virtual bool actionCompleted()
        {
            return false;
        }
    }

}
