/*
 * Trigger that sinks the player on contact with a "Player"-tagged collider. It plays a splash at
 * the player's x, stops dashing and movement, drops the body, and plays the attack sound. It then
 * restarts the level three seconds later, unless the player is dying or being reborn by then.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WaterSplash : MonoBehaviour
    {
        public Animator anim;
        Player _player;

        private void OnTriggerEnter2D(Collider2D col)
        {
            if(col.gameObject.tag == "Player")
            {
                Debug.Log("<color=lime>Hizo Contacto</color>");

                anim.Play("watersplash");

                Vector3 newVectorXY = anim.transform.position;
                newVectorXY.x = col.transform.position.x;
                // Only x is moved, so the splash keeps its height on the water line.
                anim.transform.position = newVectorXY;

                // The player comes from GameController.instance rather than from the collider.
                // _player is kept for restartLevel.
                _player= GameController.instance.player.GetComponent<Player>();
                Rigidbody2D playerRB = _player.GetComponent<Rigidbody2D>();
                
                _player.cancelDash();
                _player.canDash = false;
                _player.setCanMove(false);
                // Velocity is zeroed and gravityScale set to 10, so the body falls from rest
                // quickly.
                playerRB.velocity = Vector2.down * 0;
                _player.showDrowned();
                playerRB.gravityScale = 10;

                GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK, 0);

                Invoke("restartLevel", 3.0f);     
            }

        }

        private void restartLevel()
        {
            // Cancels any other restartLevel calls queued by repeated contacts, so only this one
            // runs.
            CancelInvoke();

            if (_player.isDying || _player.isRebirth)
            {
                return;
            }

            GameController.instance.gameStatsPlusValueDeath();
            _player.launchDeathEndEvent();
            _player.levelsManager.restartLevel();
        }
    }
}
