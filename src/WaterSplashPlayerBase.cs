/*
 * A water hazard that drowns the player once per life. On the first Player-tagged entry, it moves
 * the splash to the player's x, disables movement, jump, flip and dash, shows the drowned pose,
 * counts a death, and pulls the body down at gravity scale 10 for 0.9 seconds before freezing it.
 * Three seconds after contact it ends the death and restarts the level; initialize re-arms the
 * hazard one second later.
 */
using UnityEngine;

public class WaterSplashPlayerBase : MonoBehaviour
{
    public Animator anim;
    private LorriFen.Galdano.PlayerBase _player;
    private Rigidbody2D _body;
    /// <summary>
    /// Blocks further contacts until setPlayerWasDrownedFalse runs, scheduled from initialize.
    /// </summary>
    private bool _playerWasDrowned;

    // Public functions ---------------------------------------------------------------------------

    public void initialize()
    {
        Invoke("setPlayerWasDrownedFalse", 1f);
        anim.Play("New State");
    }

    private void setPlayerWasDrownedFalse()
    {
        _playerWasDrowned = false;
    }

    public void finalize()
    {
        // Cancels a pending re-arm, gravity change or restart.
        CancelInvoke();
    }

    // Utilities methods --------------------------------------------------------------------------------

    private void OnTriggerEnter2D(Collider2D col)
    {
        if(_playerWasDrowned)
            return;

        if(col.gameObject.tag == "Player")
        {
            _playerWasDrowned = true;

            Debug.Log("<color=lime>Hizo Contacto</color>");

            anim.Play("watersplash");

            Vector3 position = anim.transform.position;
            position.x = col.transform.position.x;
            anim.transform.position = position;

            _player = col.GetComponentInParent <LorriFen.Galdano.PlayerBase>();
            _body = _player.GetComponent<Rigidbody2D>();

            _player.activeMovement(false);
            _player.activeJump(false);
            _player.activeFlip(false);
            _player.activeDash(false);

            // Zero velocity, so the pull-down starts from rest.
            _body.velocity = Vector2.down * 0;
            _player.showDrowned();
            LorriFen.Galdano.GameController.instance.gameStatsPlusValueDeath();
            _body.gravityScale = 10;
            // Between 0.9 and 3 seconds after contact, the body hangs with zero gravity and zero
            // velocity.
            Invoke("setGravityToZero", 0.9f);
            GetComponent<LorriFen.Galdano.WordEntitySounds>().play(LorriFen.Galdano.WordEntityState.ATTACK, 0);
            Invoke("restartLevel", 3);
        }
    }

    private void setGravityToZero()
    {
        _body.gravityScale = 0;
        _body.velocity = Vector2.zero;
    }

    private void restartLevel()
    {
        // Cancels any call still pending, including a re-arm from initialize, before the restart.
        CancelInvoke();
        _player.launchDeathEndEvent();
        _player.levelsManager.restartLevel();
    }
}
