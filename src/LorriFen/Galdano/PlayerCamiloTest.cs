/*
 * A player variant whose restart puts the character back into a fresh, living state and which can
 * flip its facing directly.
 */
namespace LorriFen.Galdano
{
    using UnityEngine;
    using UnityEngine.SceneManagement;
    using Rewired;

    public class PlayerCamiloTest : PlayerIngame
    {

        public override void restart()
        {
            Debug.Log("<color=blue> Entro a sobrescribir el restar </color>");
            finalice();

            _rigi.isKinematic = false;
            _rigi.gravityScale = 200;

            _isRebirth = true;
            GetComponent<PlayerRebirth>().showRebirth();

            _health = 12;
            _currentLine = 0;

            _isGrounded = true;
            _isAttack = false;

            if (_currentHandItem != null)
            {
                _currentHandItem.finalize();
                _currentHandItem = null;
            }

            _currentMagic = null;
            _currentMount = null;
            _isMounting = _isDead = _isDying = _isAppear = false;
            _canAttack = _canDash = true;
            _lockRight = _lockLeft = false;

            if (Application.loadedLevelName != "New_Test_Town" && !(Application.loadedLevelName == "Town_Pax"))
            {
                nameLifeBar.reset();
            }

            launchRebirthStartEvent();
        }

        /// <summary>
        /// Has an empty body, so calling this object's showRebirth does nothing; restart calls the
        /// PlayerRebirth component's version instead.
        /// </summary>
        public override void showRebirth()
        {
        }

        /// <summary>
        /// Negates the x scale and toggles _isLeft so the flag keeps matching the facing; two calls
        /// restore the starting state.
        /// </summary>
        public void flipWithoutRestrict()
        {
            Vector3 scale = gameObject.transform.localScale;
            scale.x *= -1;
            gameObject.transform.localScale = scale;

            if (!_isLeft)
            {
                _isLeft = true;

            }
            else
            {
                _isLeft = false;
            }
        }
    }
}
