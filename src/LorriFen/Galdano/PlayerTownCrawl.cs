/*
 * Replaces the in-game player's run, idle, movement, facing and conversation handling for a crawl
 * scene, with modes chosen by flags. Normal mode defers to the base class. Knife mode plays the
 * angry walk and knife idle and allows only negative horizontal speed. The default drag mode plays
 * dragging animations and allows only positive speed. movementAxisX clamps the speed by mode and
 * then calls showRun or showIdle, so the flags decide both direction and animation.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
    public class PlayerTownCrawl : PlayerIngame {

        public bool showNormalAnim;
        public bool showDagaAnim;
        public bool showEnableConversation;

        public override void showRun() {

            if (showNormalAnim) {
                base.showRun();
                return;
            }

            // Knife mode bypasses the run guards and the _isRun check, skipping only when the
            // angry walk is already playing.
            if (showDagaAnim) {

                if (_animationManager.currentAnimation == "Haimrik_walkAngry") {
                    return;
                }

                _isRun = true;
                _isChangedSpeed = false;

                Debug.Log("<color=yellow> entro al show run showDagaAnim</color>");

                _animationManager.play("Haimrik_walkAngry");
                _animationManager.currentAnimation = "Haimrik_walkAngry";

                return;
            }

            if (!_isChangedSpeed) {
                if (_animationManager.currentAnimation == "Haimrik_draging" || _isRun) {
                    return;
                }
            }

            _isRun = true;
            _isChangedSpeed = false;

            Debug.Log("<color=yellow> entro al show run </color>");

            _animationManager.play("Haimrik_draging");
        }

        public override void showIdle() {

            if (showNormalAnim) {
                base.showIdle();
                return;
            }

            // After starting the knife idle, control falls through to the general check below,
            // which returns because _isIdle is now set.
            if (showDagaAnim) {

                if (_animationManager.currentAnimation == "Haimrik_idleKnife") {
                    return;
                }

                _isIdle = true;
                _isDashing = _isDamage = false;

                _animationManager.play("Haimrik_idleKnife");
                _animationManager.currentAnimation = "Haimrik_idleKnife";
            }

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


            _animationManager.play("Haimrik_dragIdle");
        }

        protected override void movementAxisX() {

            if (showNormalAnim) {
                base.movementAxisX();
                return;
            }

            // Speed takes the sign of the input, and Mathf.Sign(0) is 1, so zero input counts as
            // positive. For example, with _speed 200 and input -1, drag mode clamps -200 to 0 and
            // the player idles, while knife mode keeps -200.
            _newSpeed = _speed * Mathf.Sign(_inputX);

            if (!showNormalAnim && !showDagaAnim) {

                if (_newSpeed < 0f) {
                    _newSpeed = 0f;
                }
            } else if (showDagaAnim && _newSpeed > 0f) {
                _newSpeed = 0f;
            }

            // A clamped or zero speed ends in idle before any velocity is applied.
            if (_newSpeed == 0f) {
                _isRun = false;
                showIdle();
                return;
            }

            // Velocity is applied only when walking is allowed and the move is not against a
            // locked side; otherwise the player idles unless jumping or aiming.
            if (_isMovingLeft && !_lockLeft || _isMovingRight && !_lockRight || (!_isMovingLeft && !_isMovingRight) || _newSpeed == 0f) {
                Debug.Log("movementAxisX 3" + _newSpeed);

                if (!isWalk) {
                    if (!_isJump && !_sniperMode.isAiming) {
                        _isRun = false;
                        showIdle();
                    }
                } else {
                    _movement.applyVelocity(_newSpeed, _rigi.velocity.y);

                    if (!_isJump) {
                        _isIdle = false;
                        _isIdleUp = false;
                        showRun();
                    }
                }
            } else {

                if (_sniperMode.isAiming) {
                    return;
                }
                _isRun = false;
                showIdle();
            }
        }

        /// <summary>
        /// Outside normal mode the facing is never updated, so the character keeps its current
        /// direction.
        /// </summary>
        public override void setFlip() {

            
            if (showNormalAnim) {
                base.setFlip();
                return;
            }
        }

        /// <summary>
        /// With conversations enabled, the player keeps moving during dialogue.
        /// </summary>
        public override void startConversation() {

            if (!showEnableConversation) {
                setCanMove(false);
                showIdle();
            }
        }

        /// <summary>
        /// setCanMove receives the inverse of playerMove.
        /// </summary>
        public override void endConversation(bool playerMove) {
           _isIdle = _isIdleUp = _isRun = false;
            setCanMove(!playerMove);
        }

        /// <summary>
        /// In town mode, attacking, dashing and going down stay off even when movement is allowed,
        /// and that later assignment also overrides the _canDash set just above. Idle is forced
        /// only when conversations are not enabled.
        /// </summary>
        public override void setCanMove(bool value) {
            Debug.Log("<color=red>SET CAN MOVE - </color>" + value);
            _canMove = value;
            if (_canMove) {

                _isIdle = _isIdleUp = _isRun = _isFailed = false;
                if (!_isCutScene) {
                    _canJump = _canDash = true;
                }
                _canAttack = _canDash = _canDown = _modeTown ? false : true;
            } else {
                _isMovingLeft = _isMovingRight = false;
                _canJump = _canAttack = _canDash = _canDown = false;
            }

            Debug.Log("<color=blue>Player.canMove: </color>" + value);
           if (!showEnableConversation) {
                showIdle();

            }
        }
    }
}
