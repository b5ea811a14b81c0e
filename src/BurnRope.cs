/*
 * Lets the player burn a rope while standing in its trigger and holding the hand item made from
 * the first entity of the candle Word. The trigger callbacks track whether the player is inside.
 * While the conditions hold, Update watches button 4: pressing it starts a timed hold, and
 * releasing it cancels the hold. When the hold completes, destroyRope runs the flameRope
 * coroutine, which lights the flames, hides the rope sprites, frees the rope bodies and enables
 * endRope. resetRope undoes all of this.
 */
using System.Collections;
using UnityEngine;
using LorriFen.Galdano;

public class BurnRope : MonoBehaviour
{
    public Word candle;

    public Transform rope; // rigidbody in each piece of the rope
    public Transform flames;

    public GameObject endRope;

    /// <summary>
    /// Set and cleared only by the trigger callbacks and read each frame by Update.
    /// </summary>
    private bool _isInCollider = false;

    private Player _player;
    private Control _control;
    private ProcessButtons _processButtons;
    /// <summary>
    /// Once true, Update stops reacting and trigger entry no longer flags the action zone; only
    /// resetRope clears it.
    /// </summary>
    private bool _ropeDestroyed;

    /// <summary>
    /// Tracks whether the F tutorial is showing, so tutorialF is called only when the state changes
    /// rather than every frame.
    /// </summary>
    private bool _showTutoF;

    // Use this for initialization
    void Start()
    {
        // Needs an object named "Player" in the scene at Start; _processButtons is taken from that
        // player.
        _player = GameObject.Find("Player").GetComponent<Player>();
        _control = new Control();
        _processButtons = _player.processButtons;
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player" && !_ropeDestroyed)
        {           
            col.transform.root.GetComponent<Player>().inActionZone = true;
            _isInCollider = true;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // Unlike entry, exit is not gated on _ropeDestroyed, so leaving always clears the
        // action-zone flag.
        if (col.tag == "Player")
        {
            col.transform.root.GetComponent<Player>().inActionZone = false;
            _isInCollider = false;
        }
    }

    void destroyRope()
    {
        Debug.Log("rope destroyed");
        // Gives back the movement that holdButton took away.
        _player.setCanMove(true);
        _ropeDestroyed = true;
        _player.inActionZone = false;
        StartCoroutine(flameRope());
    }

    IEnumerator flameRope()
    {

        // Flames light in child order, 0.5 s apart, and each one also waits after lighting. With 3
        // flames they light at 0, 0.5 and 1.0 s, and all go out at 1.5 + 1.2 = 2.7 s.
        foreach (Transform flame in flames)
        {
            flame.gameObject.SetActive(true);
            flame.GetComponentInChildren<Animator>().Play("Idle");
            yield return new WaitForSeconds(0.5f);
        }

        yield return new WaitForSeconds(1.2f);

        foreach (Transform flame in flames)
            flame.gameObject.SetActive(false);

        // Walks the children of this object rather than rope, and every child must have a
        // SpriteRenderer.
        foreach (Transform ropePiece in transform)
            ropePiece.GetComponent<SpriteRenderer>().enabled = false;

        foreach (Transform piece in rope)
        {
            // Removing the constraints and waking each body lets physics drop the pieces.
            piece.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.None;
            piece.GetComponent<Rigidbody2D>().WakeUp();
        }

        endRope.GetComponent<BoxCollider2D>().enabled = true;
        endRope.transform.GetChild(0).gameObject.SetActive(true);

    }
    void holdButton(string message)
    {
        _player.showIdle();
        _player.animationManager.play("Haimrik_torchUsing", null);
        _player.setCanMove(false);
        // Locks the player in the torch animation and starts a 0.45 process, with destroyRope as
        // the completion callback.
        _processButtons.playSquareProcess(0.45f, destroyRope);
    }

    void cancelButton(string message)
    {
        // Runs on button release and undoes holdButton's movement lock and animation, then cancels
        // the process.
        _player.setCanMove(true);
        _player.animationManager.play("Idle", null);
        _processButtons.cancelAnimations();
    }

    void Update()
    {
        if (_isInCollider && !_ropeDestroyed && _player.currentHandItem != null &&
            _player.currentHandItem == candle.entitiesData[0].entity.ToHandEquipment())
        {
            // Both detectors are polled every frame while the player is inside with the candle
            // item.
            _control.detectButtonDown(4, holdButton, false);
            _control.detectButtonUp(4, cancelButton);

            if (!_showTutoF)
            {
                _showTutoF = true;
                _player.inWordsLevel = false;
                _player.tutorialDetector.tutorialF(true);
            }
        }
        else
        {
            if (_showTutoF)
            {
                _showTutoF = false;
                _player.tutorialDetector.tutorialF(false);
            }

        }
    }

    public void resetRope()
    {
        _ropeDestroyed = false;
        // Stops any flameRope still running so it cannot hide or free pieces after the reset.
        StopAllCoroutines();

        foreach (Transform flame in flames)
            flame.gameObject.SetActive(false);

        foreach (Transform ropePiece in transform)
            ropePiece.GetComponent<SpriteRenderer>().enabled = true;

        foreach (Transform piece in rope)
        {
            // Rotation is zeroed before FreezeRotation is reapplied, so each piece hangs straight
            // again.
            piece.transform.localRotation = Quaternion.identity;
            piece.GetComponent<Rigidbody2D>().constraints = RigidbodyConstraints2D.FreezeRotation;
        }

        endRope.GetComponent<BoxCollider2D>().enabled = false;
        endRope.transform.GetChild(0).gameObject.SetActive(false);
    }
}
