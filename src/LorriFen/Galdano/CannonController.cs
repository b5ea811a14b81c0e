/*
 * A cannon with no dragon link. A player holding the item named by CANNON_BALL_NAME enters the 2D
 * trigger, holds button 7 to aim in sniper view and presses button 3 to launch the child ball from
 * a fixed ball spot toward the point the camera's ray picks on layer 12. OnTriggerEnter2D caches
 * the player and subscribes resetCannon to its death start event. preCheck revalidates the held
 * item before each aim. deactiveBall ends a shot and allows the next one. OnDisable halts input
 * and clears the HUD, and only resetCannon turns input back on.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
public class CannonController : MonoBehaviour
{
    public Sprite hudCannon;


    private Transform _ballSpot;
    private bool _isReadyCannon;
    private Control _control;
    private Player _player;
    private const string CANNON_BALL_NAME = "Torch_No_Damage(Clone)";
    private bool _isFPS;
    private GameObject _ball;
    private bool _isShotBall;
    private Transform _aim;
    private bool _flipChanged;
    private bool _actionPressedFlag;
    private float timeDeactiveBall = 10f;
    private bool _stopUseCannon;
    private Transform _camera;
    /// <summary>
    /// Only bit 12 is set, so the aiming raycast hits only layer 12 colliders.
    /// </summary>
    private LayerMask _projectileLayer = 1<<12;


    void Start()
    {
        _control = new Control();
        _aim = transform.GetChild(1);
        _ball = _aim.GetChild(0).gameObject;
        _camera = Camera.main.transform;
        // A child marker at a fixed local offset; each shot starts there, and the force is
        // measured from it.
        _ballSpot = new GameObject("ball spot").transform;
        _ballSpot.parent = transform;
        _ballSpot.localPosition = new Vector3(1.171f, 1.672f, .748f); //ball spot
    }

    /// <summary>
    /// Resets aim and shot state but not _stopUseCannon, which OnDisable sets. Input therefore
    /// stays off after re-enabling until resetCannon runs.
    /// </summary>
    void OnEnable()
    {
        GetComponent<BoxCollider2D>().enabled = true;
        transform.localRotation = Quaternion.identity;
        _isFPS = false;
        _isReadyCannon = false;
        _isShotBall = false;
        _flipChanged = false;
        _actionPressedFlag = false;
        HUDAmmo.imageHudUp.fillAmount = 1;
    }

    void Update()
    {
        if (_stopUseCannon)
        {
            return;
        }
        // Polls button 7 for aiming and its release, and button 3 for firing.
        _control.detectButton(7, actionPressed);
        _control.detectButtonUp(7, actionRelease);
        _control.detectButtonDown(3, fireBall, false);
        // Facing follows the main camera every frame.
        transform.forward = Camera.main.transform.forward;
        // A held long range weapon keeps the HUD. Otherwise the cannon shows 1 when ready or 0
        // while a ball is out.
        if (_player != null && _player.currentHandItem != null && _player.currentHandItem.isLongRangeWeapon())
        {
            HUDAmmo.externalChange = false;
        }
        else
        {
            HUDAmmo.externalChange = true;
            if (!_isShotBall)
            {
                HUDAmmo.enabledHud(true);
                HUDAmmo.setImage(hudCannon);
                HUDAmmo.setText("1");
            }
            else
            {
                HUDAmmo.setText("0");
            }
        }
    }

    private void fireBall(string button)
    {
        // Fires only while aiming, with the cannon item in hand and no ball already out.
        if (_player==null || _player.currentHandItem == null || _player.currentHandItem.name != CANNON_BALL_NAME)
        {
            return;
        }
        if (!_isFPS || _isShotBall)
        {
            return;
        }
        if (GetComponent<WordEntitySounds>())
        {
            GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK, 0);
        }
        _player.showCannonUsing();
        _isShotBall = true;


        // The ball is moved to the ball spot while still parented to the aim, then launched and
        // detached.
        _ball.transform.position = _ballSpot.position;
        Debug.Log("_ball: " + _ball.transform.localPosition);
        Debug.Log("_ballSpot: " + _ballSpot.localPosition);
        
        _ball.SetActive(true);
        Vector3 force = calculateProjectile3DForce();
        _ball.GetComponent<Rigidbody>().AddForce(force, ForceMode.Impulse);
        _ball.transform.parent = null;
        Invoke("deactiveBall", timeDeactiveBall);
        StartCoroutine(timerCannonBall());
    }
    /// <summary>
    /// Casts up to 3000 units along the camera's forward from a point 80 units above the camera.
    /// The result is always the vector from the ball spot to a point on that ray: the hit point, or
    /// on a miss the point 2000 units along the ray. So the impulse grows with distance, e.g. a
    /// ball spot at (0,0,0) and a hit at (0,80,500) give an impulse of (0,80,500). The method is
    /// virtual so a subclass can supply another rule.
    /// </summary>
    protected virtual Vector3 calculateProjectile3DForce()
    {
        RaycastHit hit;

        Vector3 origin = _camera.position + new Vector3(0f, 80f, 0f);
        Vector3 direction = _camera.forward;

        if (Physics.Raycast(origin, direction, out hit, 3000, _projectileLayer))
        {
            Debug.Log("<color=green>SI PEGO: </color>" + hit.collider.name);
            return hit.point - _ballSpot.position;
        }
        Debug.Log("<color=red>NO PEGO</color>");
        return _camera.forward * 2000 - (_ballSpot.position - origin);

    }

    /// <summary>
    /// Shares timeDeactiveBall with the Invoke in fireBall, so the bar fills linearly, e.g. 0.5
    /// after 5 of 10 seconds.
    /// </summary>
    private IEnumerator timerCannonBall()
    {
        HUDAmmo.imageHudUp.fillAmount = 0f;
        float time = 0f;
        while (time < timeDeactiveBall)
        {
            time += Time.deltaTime;
            HUDAmmo.imageHudUp.fillAmount = time / timeDeactiveBall;
            yield return new WaitForEndOfFrame();
        }
        HUDAmmo.imageHudUp.fillAmount = 1f;
    }

    /// <summary>
    /// Stops the ball, parks it at the aim point, re-enables shooting and cancels all pending
    /// Invoke calls. This includes the timed call when run early.
    /// </summary>
    public void deactiveBall()
    {
        _ball.GetComponent<Rigidbody>().velocity = Vector3.zero;
        _ball.SetActive(false);
        _ball.transform.parent = _aim;
        _ball.transform.localPosition = Vector3.zero;
        _isShotBall = false;
        CancelInvoke();
    }
    /// <summary>
    /// Only hides the ball. It stays detached, and _isShotBall stays true, so no new shot is
    /// possible and the HUD shows 0 until the timed deactiveBall runs.
    /// </summary>
    public void disapearBall()
    {
        Debug.Log("--- disapearBall ---");
        _ball.SetActive(false);
    }

    private void actionPressed(string button)
    {
        if (_actionPressedFlag)
        {
            return;
        }
        // preCheck clears readiness when no player is cached or another item is held. This also
        // keeps _player from being dereferenced when null below.
        preCheck();
        _actionPressedFlag = true;
        if (_isReadyCannon)
        {
            if (_player.canStartSniperMode())
            {
                _isFPS = true;
                // Flips a left-facing player once per aiming session; actionRelease clears
                // _flipChanged.
                if (_player.isLeft && !_flipChanged)
                {
                    _flipChanged = true;
                    _player.setFlip();
                }
                Debug.Log("actionPressed canStartSniperMode");
                // Needs a TargetViewPivots child with two nested child levels; actionRelease puts
                // this pivot back at zero.
                _player.transform.FindChild("TargetViewPivots").GetChild(0).GetChild(1).transform.localPosition = new Vector3(0.063f, 0.186f, 0f);
                _player.activateSniper(true);
                _player.sniperMode.startSniperMode("20 20", false);
                _player.showCannonIdle();
                _player.currentHandItem.gameObject.SetActive(false);
            }
            else
            {
                Debug.Log("actionPressed canStartSniperMode false");
            }
        }
    }

    private void actionRelease(string button)
    {
        if (_player == null)
        {
            return;
        }
        _isFPS = false;
        _flipChanged = false;
        transform.localRotation = Quaternion.identity;
        _player.sniperMode.endSniperMode();
        _player.transform.FindChild("TargetViewPivots").GetChild(0).GetChild(1).transform.localPosition = new Vector3(0f, 0f, 0f);
        _actionPressedFlag = false;
        if (_player.currentHandItem != null)
        {
            _player.currentHandItem.gameObject.SetActive(true);
        }
    }

    void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            Debug.Log("---------->Entro a la colicion con el player");
            if (_player == null)
            {
                // The player is taken from the collider's parent on first contact and then kept.
                _player = col.transform.parent.GetComponent<Player>();
            }
            // Subscribes on each entry without doubling up; resetCannon unsubscribes.
            _player.deathStartEvent -= resetCannon;
            _player.deathStartEvent += resetCannon;
            if (_player.currentHandItem != null && _player.currentHandItem.name == "Torch_No_Damage(Clone)")
            {
                // Readiness is set only on entry; preCheck can later clear it but never set it.
                _isReadyCannon = true;
            }
        }
    }

    /// <summary>
    /// Can only lower _isReadyCannon, so a player must re-enter the trigger with the right item to
    /// become ready again.
    /// </summary>
    private void preCheck()
    {
        if(_player == null)
        {
            _isReadyCannon = false;
            return;
        }
        if(_player.currentHandItem == null)
        {
            _isReadyCannon = false;
            return;
        }
        if (_player.currentHandItem != null && _player.currentHandItem.name != "Torch_No_Damage(Clone)")
        {
            _isReadyCannon = false;
            return;
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        // Any exit clears readiness. Sniper mode is switched off only when the player holds the
        // cannon item or nothing.
        _isReadyCannon = false;
        if (_player == null)
        {
            return;
        }
        if (_player.currentHandItem != null && _player.currentHandItem.name == "Crossbow(Clone)")
        {
            return;
        }
        if (_player.currentHandItem != null && _player.currentHandItem.name != "Torch_No_Damage(Clone)")
        {
            return;
        }
        _player.activateSniper(false);
    }

    /// <summary>
    /// Runs when the player starts dying. It re-enables Update, drops the death subscription made
    /// on trigger entry, and leaves aiming and sniper mode. actionRelease returns at once when no
    /// player is cached.
    /// </summary>
    public void resetCannon()
    {
        _stopUseCannon = false;
        if (_player != null)
        {
            _player.deathStartEvent -= resetCannon;
        }
        _isReadyCannon = false;
        actionRelease(string.Empty);
        if (_player != null)
        {
            _player.activateSniper(false);
        }
    }

    void OnDisable()
    {
        // Stopping input here keeps Update from retaking the HUD, which the following lines clear
        // and hide.
        _stopUseCannon = true;
        if (HUDAmmo.imageHudUp != null)
        {
            HUDAmmo.imageHudUp.fillAmount = 1f;
        }
        HUDAmmo.externalChange = false;
        HUDAmmo.setImage(null);
        HUDAmmo.setText(string.Empty);
        HUDAmmo.enabledHud(false);
    }

}
}
