/*
 * Drives several Animators together. Each overridden show method plays the same state on every
 * animator, starting from time 0 on layer 0. The animators are either collected from the children
 * or taken from the Inspector array, and only the first animator's events controller is wired to
 * the completion and trigger relays. Awake replaces the base setup rather than extending it.
 * showDash, showActivation and showThrow are not overridden here, so they fall through to the base
 * class.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WordEntityAnimationsMultiAnimators : WordEntityAnimations
    {
        /// <summary>
        /// When set, _animators must be filled in the Inspector with at least one element, because
        /// Awake indexes element 0.
        /// </summary>
        [SerializeField]
        private bool _selectAnimatorsManually;

        [SerializeField]
        protected Animator[] _animators;

        protected override void Awake()
        {
            if (!_selectAnimatorsManually)
            {
                _animators = GetComponentsInChildren<Animator>();
                eventsController = GetComponentInChildren<AnimationEventsController>();
            }
            else
            {
                // In manual mode, eventsController is read from the first animator's own object,
                // not from its children.
                eventsController = _animators[0].GetComponent<AnimationEventsController>();
            }

            // Logs the parent of the first Animator, or the Animator's own object when it has no parent.
            Debug.Log("_animators[0]: " + (_animators[0].transform.parent != null ? _animators[0].transform.parent.name : _animators[0].name));
            // The controller that actually gets wired is searched under the first animator. In
            // automatic mode this can differ from the eventsController property, which is searched
            // from this object.
            AnimationEventsController aec = _animators[0].GetComponentInChildren<AnimationEventsController>();

            if (aec == null)
                Debug.LogError("No se encontro el AnimationEventsController en " + gameObject.name);
            else
                aec.initialize(animationCompleted, triggerActivated);

            _effects = GetComponentInChildren<WordEntityEffects>();
        }

        public override void initialize() { }
        public override void finalize() { }

        /// <summary>
        /// Hides the base method instead of overriding it, so calls through a WordEntityAnimations
        /// reference run the base version. Both versions store the same two fields.
        /// </summary>
        public new void setAnimationEventsHandlers(System.Action<string> onCompletedEvent, System.Action<string, int> triggerEvent)
        {
            _onCompletedEvent = onCompletedEvent;
            _triggerEvent = triggerEvent;
        }

        public override void showAppear(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Appear");
            else
                playAnimationForAnimators("Appear_" + subState);
        }

        public override void showIdle(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Idle");
            else
                playAnimationForAnimators("Idle_" + subState);
        }

        public override void showRun(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Run");
            else
                playAnimationForAnimators("Run_" + subState);
        }

        public override void showJump(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Jump");
            else
                playAnimationForAnimators("Jump_" + subState);
        }

        public override void showAttack(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Attack");
            else
                playAnimationForAnimators("Attack_" + subState);
        }


        public override void showUseStart(int subState = 0)
        {
            Debug.Log("showUseStart");
            if (subState == 0)
                playAnimationForAnimators("Use_Start");
            else
                playAnimationForAnimators("Use_Start_" + subState);
        }

        public override void showUseCompleted(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Use_Completed");
            else
                playAnimationForAnimators("Use_Completed_" + subState);
        }

        public override void showUseFailed(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Use_Failed");
            else
                playAnimationForAnimators("Use_Failed_" + subState);
        }

        public override void showTeleport(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Teleport");
            else
                playAnimationForAnimators("Teleport_" + subState);
        }

        public override void showDying(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Dying");
            else
                playAnimationForAnimators("Dying_" + subState);
        }

        public override void showDead(int subState = 0)
        {
            Debug.Log("name: " + name + " - substate: " + subState);
            if (subState == 0)
                playAnimationForAnimators("Dead");
            else
                playAnimationForAnimators("Dead_" + subState);
        }

        /// <summary>
        /// Unlike the base version, this override does not tint the sprites red.
        /// </summary>
        public override void showHurt(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Hurt");
            else
                playAnimationForAnimators("Hurt_" + subState);
        }

        public override void showTaunt(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Taunt");
            else
                playAnimationForAnimators("Taunt_" + subState);
        }

        public override void showDefy(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Defy");
            else
                playAnimationForAnimators("Defy_" + subState);
        }

        public override void showCrouch(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Crouch");
            else
                playAnimationForAnimators("Crouch_" + subState);
        }

        public override void showTransform(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Transform");
            else
                playAnimationForAnimators("Transform_" + subState);
        }

        public override void showFalling(int subState = 0)
        {
            if (subState == 0)
                playAnimationForAnimators("Falling");
            else
                playAnimationForAnimators("Falling_" + subState);
        }

        /// <summary>
        /// Plays the named state on every animator from its start on layer 0. For example,
        /// showRun(1) plays "Run_1" on all of them, restarting any animator already in that state.
        /// </summary>
        private void playAnimationForAnimators(string name)
        {
            for (int i = 0; i < _animators.Length; i++)
                _animators[i].Play(name, 0, 0f);
        }
    }
}
