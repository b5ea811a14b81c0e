/*
 * Overrides the in-game player's run, idle and jump. While showNormalAnim is false they use
 * lamp-carrying animations and a custom jump impulse; while it is true each override defers to the
 * base behaviour. changeAnim flips that switch at runtime, and a held item with its own run or
 * idle animation takes precedence over the lamp animations.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
    public class PlayerTown : PlayerIngame {

        public bool showNormalAnim = true;

        public void changeAnim(bool change) {
            showNormalAnim = change;
        }

        /// <summary>
        /// Unless the speed has just changed, a run that is already playing or flagged is left
        /// alone, so the animation is not restarted every frame.
        /// </summary>
        public override void showRun() {

            if (showNormalAnim) {
                base.showRun();

                return;
            }

            if (!_isChangedSpeed) {
                if (_animationManager.currentAnimation == "Haimrik_runLamp" || _isRun) {
                    return;
                }
            }

            _isRun = true;
            _isChangedSpeed = false;

            // Empty-handed, speeds below 251 walk and faster speeds run; for example, 250 plays
            // the walk and 300 the lamp run.
            if (_currentHandItem == null) {
                if(_speed < 251f)
                    _animationManager.play(States.WALK);
                else    
                    _animationManager.play("Haimrik_runLamp");
            } else if (_currentHandItem.hasCustomPlayerAnimations && _currentHandItem.playerCustomAnimations.hasCustomRunAnimation) {
                _animationManager.play(_currentHandItem.playerCustomAnimations.runAnimation);
            } else {
                _animationManager.play("Haimrik_runLamp");
            }

        }

        public override void showIdle() {

            if (showNormalAnim) {
                base.showIdle();
                return;
            }

            // Idle is refused while the player is dying, acting, covering, rebirthing, down,
            // grabbing or already idle, or when idling is disabled.
            if (_animationManager.currentAnimation == "Haimrik_idleLamp" || 
                _isDying || 
                _doingAction || 
                !_canIdle || 
                _isIdle || 
                _isCover || 
                _isRebirth || 
                _isDown || 
                _grapComponent.isGrab) {
                return;
            }

            _isIdle = true;
            _isDashing = _isDamage = false;

            if (_currentHandItem == null) {
                _animationManager.play("Haimrik_idleLamp");
            } else if (_currentHandItem.hasCustomPlayerAnimations && _currentHandItem.playerCustomAnimations.hasCustomIdleAnimation) {
                _animationManager.play(_currentHandItem.playerCustomAnimations.idleAnimation);
            } else {
                _animationManager.play("Haimrik_idleLamp");
            }

        }

        public override void showJump(string message = "") {

            if (showNormalAnim) {

                base.showJump();
                return;
            }

            // A jump needs the player on the ground or a platform and free of every action listed
            // here.
            if (!_canJump ||
                _isDashing ||
                _isDown ||
                _isAttack ||
                _isAttackHand ||
                _isDead ||
                _isJump ||
                _isDamage ||
                _isDying ||
                _isAppear ||
                _isRebirth ||
                _isUsing ||
                _isThrow ||
                _sniperMode.isAiming ||
                (!_isGrounded && !_isPlatform) ||
                _doingAction) {

                return;
            }

            _isJump = true;
            _isGrounded = _isIdle = _isRun = false;

            _animationManager.play("Haimrik_jumpLamp");

            _soundControllerEntity.play(WordEntityState.JUMPING);


            // The impulse goes straight up when the player pushes against a locked side or gives
            // no horizontal input. Otherwise it adds 15 units sideways, in the direction of
            // getFlip's sign.
            if (_isMovingLeft && _lockLeft) {
                applyForce(0, JUMP_POWER, true);
            } else if (_isMovingRight && _lockRight) {
                applyForce(0, JUMP_POWER, true);
            } else if (_inputX == 0) {
                applyForce(0, JUMP_POWER, true);
            } else {
                applyForce(15 * Mathf.Sign(getFlip()), JUMP_POWER, true);
            }
        }

        /// <summary>
        /// Impulse mode applies the whole force at once; otherwise it is a continuous force for
        /// this physics step.
        /// </summary>
        void applyForce(float x, float y, bool isImpulsed = false) {
            Vector2 vector = new Vector2(x, y);
            if (isImpulsed) {
                _rigi.AddForce(vector, ForceMode2D.Impulse);
            } else {
                _rigi.AddForce(vector);
            }
        }

        /// <summary>
        /// Chase steps play on the player's own sound controller with the current step type; other
        /// states play variant 0 on the WordEntitySounds found on oi.
        /// </summary>
        public override void enterToPlaySoundWalk(WordEntityState stateSound) {

            if (stateSound == WordEntityState.CHASE) {
                _soundControllerEntity.play(WordEntityState.CHASE, (int)currentTypeOfStep);
            } else {
                oi.GetComponent<WordEntitySounds>().play(stateSound, 0);
            }
        }
    }
}
