/*
 * Plays named states on a child Animator for each entity action and relays animation events to the
 * handlers registered by its owner. Awake finds the Animator, the AnimationEventsController and
 * the WordEntityEffects in the children. It wires the events controller to animationCompleted and
 * triggerActivated, which forward to the callbacks stored by setAnimationEventsHandlers. A
 * substate of 0 plays the base state name, and any other value appends "_N", so showIdle(2) plays
 * "Idle_2". Attack, use, teleport, dying, dead and hurt restart from time 0 on layer 0. The other
 * states pass only the name and leave layer and time to the Animator defaults.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
    public class WordEntityAnimations : MonoBehaviour
    {
        protected Animator _animator;
        protected Action<string> _onCompletedEvent;
        protected Action<string, int> _triggerEvent;
        protected WordEntityEffects _effects;

        public AnimationEventsController eventsController { get; protected set; }

        protected virtual void Awake()
        {
            _animator = GetComponentInChildren<Animator>();
            eventsController = GetComponentInChildren<AnimationEventsController>();

            // Without a controller, only the error is logged. A later registerEventSoundHandler
            // call dereferences eventsController directly.
            if (eventsController == null)
                Debug.LogError("No se encontro el AnimationEventsController en " + gameObject.name);
            else
                eventsController.initialize(animationCompleted, triggerActivated);

            _effects = GetComponentInChildren<WordEntityEffects>();
        }

        public void registerEventSoundHandler(Action<WordEntityState> handler)
        {
            eventsController.initializeSoundEvents(handler);
        }

        public virtual void initialize() { }
        public virtual void finalize() { }

        /// <summary>
        /// Stores the owner's callbacks. Either one may be left null, and events for a null
        /// callback are ignored.
        /// </summary>
        public void setAnimationEventsHandlers(Action<string> onCompletedEvent, Action<string, int> triggerEvent)
        {
            _onCompletedEvent = onCompletedEvent;
            _triggerEvent = triggerEvent;
        }

        public virtual void showAppear(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Appear");
            else
                _animator.Play("Appear_" + subState);
        }

        public virtual void showIdle(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Idle");
            else
                _animator.Play("Idle_" + subState);
        }

        public virtual void showRun(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Run");
            else
                _animator.Play("Run_" + subState);
        }

        public virtual void showJump(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Jump");
            else
                _animator.Play("Jump_" + subState);
        }

        /// <summary>
        /// The sign of dashDirection chooses the variant, and a value of 0 or less plays the Left
        /// state.
        /// </summary>
        public virtual void showDash(int characterDirection, int dashDirection, int subState = 0)
        {
            if (dashDirection > 0)
            {
                if (subState == 0)
                    _animator.Play("Dash_Right");
                else
                    _animator.Play("Dash_Right_" + subState);
            }
            else
            {
                if (subState == 0)
                    _animator.Play("Dash_Left");
                else
                    _animator.Play("Dash_Left_" + subState);
            }
        }

        public virtual void showAttack(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Attack", 0, 0f);
            else
                _animator.Play("Attack_" + subState, 0, 0f);
        }


        public virtual void showUseStart(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Use_Start", 0, 0f);
            else
                _animator.Play("Use_Start_" + subState, 0, 0f);
        }

        public virtual void showUseCompleted(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Use_Completed", 0, 0f);
            else
                _animator.Play("Use_Completed_" + subState, 0, 0f);
        }

        public virtual void showUseFailed(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Use_Failed", 0, 0f);
            else
                _animator.Play("Use_Failed_" + subState, 0, 0f);
        }

        public virtual void showTeleport(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Teleport", 0, 0f);
            else
                _animator.Play("Teleport_" + subState, 0, 0f);
        }

        public virtual void showDying(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Dying", 0, 0f);
            else
                _animator.Play("Dying_" + subState, 0, 0f);
        }

        public virtual void showDead(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Dead", 0, 0f);
            else
                _animator.Play("Dead_" + subState, 0, 0f);
        }

        public virtual void showHurt(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Hurt", 0, 0f);
            else
                _animator.Play("Hurt_" + subState, 0, 0f);

            // Tints the sprites after the state starts. putRedColor schedules its own reset.
            putRedColor();
        }

        public virtual void showTaunt(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Taunt");
            else
                _animator.Play("Taunt_" + subState);
        }

        public virtual void showDefy(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Defy");
            else
                _animator.Play("Defy_" + subState);
        }

        public virtual void showCrouch(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Crouch");
            else
                _animator.Play("Crouch_" + subState);
        }

        public virtual void showTransform(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Transform");
            else
                _animator.Play("Transform_" + subState);
        }

        public virtual void showFalling(int subState = 0)
        {
            if(subState == 0)
                _animator.Play("Falling");
            else
                _animator.Play("Falling_" + subState);
        }

        public virtual void showActivation(int subState = 0)
        {
            if (subState == 0)
                _animator.Play("Activation");
            else
                _animator.Play("Activation_" + subState);
        }

        public virtual void showThrow(int subState = 0)
        {
        }

        /// <summary>
        /// Lower-cases the name before forwarding, so "Use_Completed" arrives as "use_completed".
        /// Trigger names are forwarded unchanged.
        /// </summary>
        public virtual void animationCompleted(string animationName)
        {
            if (_onCompletedEvent != null)
             _onCompletedEvent(animationName.ToLower());
        }

        public virtual void triggerActivated(string animationName, int triggerIndex)
        {
            if (_triggerEvent != null)
                _triggerEvent(animationName, triggerIndex);
        }

        /// <summary>
        /// Tints every SpriteRenderer under the Animator to (1, 0.73, 0.73). It then schedules
        /// putOffColor by name after 0.2 seconds, so renaming that method stops the reset.
        /// </summary>
        public virtual void putRedColor()
        {
            SpriteRenderer[] spriteRenderers = _animator.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer spriteRenderer in spriteRenderers)
                spriteRenderer.color = new Color(1f, 0.73f, 0.73f, 1f);

            Invoke("putOffColor", .2f);
        }

        /// <summary>
        /// Sets every sprite to plain white rather than back to a saved colour.
        /// </summary>
        protected virtual void putOffColor()
        {
            SpriteRenderer[] _spriteRenderers = _animator.GetComponentsInChildren<SpriteRenderer>();

            foreach (SpriteRenderer _spriteRenderer in _spriteRenderers)
                _spriteRenderer.color = Color.white;
        }

        public Animator animator
        {
            get { return _animator; }
        }

        /// <summary>
        /// A missing component is only logged, so callers can still receive null.
        /// </summary>
        public WordEntityEffects effects
        {
            get
            {
                if (_effects == null)
                    Debug.LogError("El componente WordEntityEffects no fue encontrado");

                return _effects;
            }
        }
    }
}
