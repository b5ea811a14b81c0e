/*
 * Plays this player's animator states, each override choosing a base state name and adding a
 * numbered suffix when subState is not zero. Some bases use a "MomWarrior" prefix and others
 * "PlayerMadeleine". Calls of the form Play(name, 0, 0) restart the state from its start on layer
 * 0 each time. One-argument calls leave the start time to the animator. The hurt animation also
 * applies the inherited red tint.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class PlayerMadeleineAnimations : WordEntityAnimations {

        public override void showAppear(int subState = 0)
        {
            // subState 0 plays the bare name; subState 2 plays "PlayerMadeleine_appear_2". Each
            // state name must exist in the controller.
            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_appear");
            }
            else {
                _animator.Play("PlayerMadeleine_appear_"+subState);
            }
        }

        public override void showIdle(int subState = 0)
        {
            if (subState == 0)
            {
                // The explicit layer and time restart idle from its first frame even if it is
                // already playing.
                _animator.Play("MomWarrior_idle", 0, 0);
            }
            else {
                _animator.Play("MomWarrior_idle_" + subState, 0, 0);
            }
        }

        public override void showRun(int subState = 0)
        {

            if (subState == 0)
            {
                // No start time is given, so the run state's start time is left to the animator,
                // unlike idle.
                _animator.Play("MomWarrior_run");
            }
            else {
                _animator.Play("MomWarrior_run_" + subState);
            }
        }

        public override void showJump(int subState = 0)
        {

            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_jump");
            }
            else
            {
                _animator.Play("PlayerMadeleine_jump_" + subState);
            }
        
        }

        public override void showAttack(int subState = 0)
        {

            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_attack", 0, 0);
            }
            else {
                _animator.Play("PlayerMadeleine_attack_" + subState, 0, 0);
            }

        }

        public override void showDying(int subState = 0)
        {

            if (subState == 0)
            {
                _animator.Play("MomWarrior_dying", 0, 0);
            }
            else {
                _animator.Play("MomWarrior_dying_"+subState, 0, 0);
            }

        }

        public override void showDead(int subState = 0)
        {
            if (subState == 0)
            {
                _animator.Play("MomWarrior_dead", 0, 0);
            }
            else
            {
                _animator.Play("MomWarrior_dead_" + subState, 0, 0);
            }
        }

        public override void showHurt(int subState = 0)
        {


            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_hurt", 0, 0);
            }
            else {
                // The suffix has no underscore here: subState 2 plays "PlayerMadeleine_hurt2".
                _animator.Play("PlayerMadeleine_hurt"+subState, 0, 0);
            }

            // The tint is applied on every hurt call, whichever subState is used.
            putRedColor();
        
        }

        public override void showCrouch(int subState = 0)
        {

            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_down");
            }
            else {
                _animator.Play("PlayerMadeleine_down_" + subState);
            }
        }

        public override void showActivation(int subState = 0)
        {

            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_activation", 0, 0);
            }
            else {
                _animator.Play("PlayerMadeleine_activation_" + subState, 0, 0);
            }

        }


        public override void showUseStart(int subState = 0)
        {

            Debug.Log("showUseStart");

            if (subState == 0)
            {
                _animator.Play("PlayerMadeleine_use_start", 0, 0);

            }
            else
            {

                _animator.Play("PlayerMadeleine_use_start_" + subState, 0, 0);


            }
        }

        public override void showDash(int characterDirection, int dashDirection, int subState = 0)
        {

            // A positive product means both directions have the same sign. Facing 1 and dashing 1
            // gives dashR; 1 and -1 gives -1 and dashL. A zero in either direction also gives
            // dashL.
            if (characterDirection * dashDirection > 0)
            {

                if (subState == 0)
                {
                    _animator.Play("PlayerMadeleine_dashR");
                }
                else
                {
                    _animator.Play("PlayerMadeleine_dashR_" + subState);
                }

            }
            else
            {
                if (subState == 0)
                {

                    _animator.Play("PlayerMadeleine_dashL");
                }
                else {

                    _animator.Play("PlayerMadeleine_dashL_" + subState);

                }

            }

        }

        public override void showThrow(int subState = 0)
        {
            if (subState == 0)
            {
                _animator.Play("MomWarrior_throw", 0, 0);
            }
            else
            {
                // As with hurt, there is no underscore before the number: subState 3 plays
                // "MomWarrior_throw3".
                _animator.Play("MomWarrior_throw" + subState, 0, 0);
            }

        }

    }
}
