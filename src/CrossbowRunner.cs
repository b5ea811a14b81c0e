/*
 * Fires a crossbow on the runner level using the shared ammo, cooldown and arrow-pool logic of its
 * base classes. When the runner player is in sniper mode, it launches a 3D arrow toward the point
 * the camera looks at. Otherwise it launches a 2D arrow to the front, back or straight up.
 * initialize finds the runner player through the level's RunnerLevelController and reads ammo and
 * optional forces from a comma-separated string. activateCustomAttack must therefore run only
 * after initialize. Each shot hides the arrow sprite, and activateShootEffect shows it again after
 * _shootPeriod if ammo remains.
 */
using UnityEngine;
using LorriFen.Galdano;

public class CrossbowRunner : Crossbow
{


    public enum Direction2D
    {
        FRONT = 0,
        UP = 1,
        BACK = 2
    }

    /// <summary>
    /// Direction used for the next 2D shot. It is set by activateAttack and kept between shots.
    /// </summary>
    public Direction2D _shoot2DDirection = Direction2D.FRONT;

    /// <summary>
    /// Set in initialize. activateCustomAttack reads inSniperMode from it on every shot, so
    /// shooting before initialize fails.
    /// </summary>
    private PlayerRunner _playerRunner;

    /// <summary>
    /// A zero vector means get2DArrowForce uses its built-in default of (140000, 7000).
    /// </summary>
    public Vector2 _shoot2DForce;

    /// <summary>
    /// Zero means calculateProjectile3DForce falls back to 150000.
    /// </summary>
    public float _shoot3DForce;

    protected override void Awake()
    {
        base.Awake();

    }

    public override void initialize(string instanceParameters = "")
    {
        // base.initialize resets ammo to _initialAmmunition and then calls
        // processInstanceParameters, which resolves to the override below. Ammo given in the
        // parameters therefore replaces the initial value.
        base.initialize(instanceParameters);

        _playerRunner = _word.level.GetComponent<RunnerLevelController>().playerRunner;

        // Both arrow renderers are switched on here, so that only GameObject activity decides
        // which sprite shows.
        _arrowSprites[0].enabled = true;
        _arrowSprites[1].enabled = true;

        _arrowSprites[0].gameObject.SetActive((_ammunitions > 0) ? true : false);

        processInstanceParameters(instanceParameters);
    }

    protected override void processInstanceParameters(string parameters)
    {
        if ((parameters.Length == 0) || (parameters.Trim().Length == 0))
        {
            return;
        }
        // Accepts "ammo" or "ammo,x,y,force3D". With any other count of fields, the values set so
        // far stay unchanged. For example, "5,120000,7000,150000" gives 5 arrows, a 2D force of
        // (120000, 7000) and a 3D force of 150000. A field that is not a number makes int.Parse or
        // float.Parse throw.
        string[] strValues = parameters.Split(new char[] { ',' });
        if (strValues.Length == 1)
        {
            _ammunitions = int.Parse(strValues[0].Trim());
        }
        else if (strValues.Length == 4)
        {
            _ammunitions = int.Parse(strValues[0].Trim());
            float x = float.Parse(strValues[1].Trim());
            float y = float.Parse(strValues[2].Trim());
            this._shoot2DForce = new Vector2(x, y);
            this._shoot3DForce = float.Parse(strValues[3].Trim());
        }
    }

    public void activateAttack(Direction2D shoot2DDirection)
    {
        // The direction stays stored, so later calls to activateCustomAttack without a direction
        // reuse it.
        _shoot2DDirection = shoot2DDirection;
        activateCustomAttack();
    }

    public void activateAttack(Vector3 shootTarget)
    {
    }

    public override void activateCustomAttack()
    {
        if (_ammunitions <= 0)
        {
            // The empty-ammo sound only starts when nothing is playing, so repeated presses do not
            // restart it every frame.
            if (!_soundController.isPlayingSound())
            {
                _soundController.play(WordEntityState.ATTACK, 2);
            }
            return;
        }

        // Cooldown check. With _lastShoot at 10.0 and _shootPeriod at 0.5, calls before Time.time
        // 10.5 do nothing. Since _lastShoot starts at 0, the first shot also waits until Time.time
        // reaches _shootPeriod.
        if (_lastShoot + _shootPeriod > Time.time)
        {
            return;
        }

        _lastShoot = Time.time;

        if (_playerRunner.inSniperMode)
        {
            // Pool index 1 holds the 3D arrows, and the arrow starts at effector 1.
            Arrow3D newArrow = _parentPoolsProjectileClass.shootProjectilePool(1).GetComponent<Arrow3D>();
            newArrow.init();
            newArrow.setArrowShooter(Arrow3D.ArrowShooterId.PLAYER);
            newArrow.transform.position = _effector[1].transform.position;
            // Pooled arrows are reused objects, so leftover motion is cleared before the new force
            // is applied.
            newArrow.rigidbody.velocity = Vector3.zero;
            newArrow.rigidbody.angularVelocity = Vector3.zero;
            newArrow.transform.Rotate(new Vector3(0, 0, 0));
            Vector3 force = calculateProjectile3DForce();
            // Points the arrow's forward axis along the force so it flies nose first.
            newArrow.transform.forward = force;
            newArrow.rigidbody.AddForce(force);
        }
        else
        {
            Vector2 forceArrow = get2DArrowForce();

            Arrow2D newArrow = _parentPoolsProjectileClass.shootProjectilePool(0).GetComponent<Arrow2D>();
            // The level reference is set only the first time a pooled arrow is used, because later
            // reuses keep it.
            if (newArrow.runnerLevel == null)
            {
                newArrow.setRunnerLevelReferences(_word.level.GetComponent<RunnerLevelController>());
            }
            newArrow.init(_shoot2DDirection);
            Vector2 invForce = forceArrow;
            newArrow.rigidbody2D.angularVelocity = 0;
            invForce.x *= -1;
            // Aligns the arrow's right axis with the flight direction. For the UP shot this turns
            // it to point upward.
            newArrow.transform.right = forceArrow;

            newArrow.transform.position = _effector[0].transform.position;

            newArrow.rigidbody2D.AddForce(forceArrow);
        }

        activateShootEffect();

        // Sound 0 plays while more arrows remain after this shot. Sound 1 plays for the last
        // arrow, when ammo is 1 before the decrement.
        if (_ammunitions > 1)
        {
            _soundController.play(WordEntityState.ATTACK, 0);
        }
        else
        {
            _soundController.play(WordEntityState.ATTACK, 1);
        }

        _ammunitions--;

        // Keeps the count from going below zero, so the empty checks above stay reliable.
        if (_ammunitions < 0)
        {
            _ammunitions = 0;
        }
    }

    Vector2 get2DArrowForce()
    {
        // Default force is 140000 × (1, 0.05) = (140000, 7000).
        Vector2 force = (_shoot2DForce == Vector2.zero) ? 140000f * (Vector2.right + Vector2.up * 0.05f) : _shoot2DForce;
        switch (_shoot2DDirection)
        {
            case Direction2D.FRONT:
                return force;

            case Direction2D.BACK:
                // BACK mirrors only x. For example, (140000, 7000) becomes (-140000, 7000).
                force.x *= -1;
                return force;

            case Direction2D.UP:
                // UP ignores any configured force and always returns (0, 140000).
                return 140000f * Vector3.up;
        }
        // Reached only for a value outside the three enum members.
        Debug.LogError("Error en CrossbowRunner.get2DArrowForce: no se encontro opcion valida en el switch.");
        return Vector2.zero;
    }

    protected override void activateShootEffect()
    {
        // Sprite 1 is the arrow shown in target mode and sprite 0 is the normal one, so only the
        // sprite in use is hidden.
        if (_targetModeActivated)
        {
            _arrowSprites[1].gameObject.SetActive(false);
        }
        else
        {
            _arrowSprites[0].gameObject.SetActive(false);
        }
        // Invoke calls the method by name, so renaming enableArrowSprite silently stops the sprite
        // from coming back. The sprite reappears after _shootPeriod rather than the base class's
        // fixed 0.5 s.
        Invoke("enableArrowSprite", _shootPeriod);
    }

    protected override void enableArrowSprite()
    {
        // With no ammo the sprite stays hidden until a resupply calls this method again.
        if (_ammunitions <= 0)
        {
            return;
        }
        _arrowSprites[0].enabled = true;
        _arrowSprites[1].enabled = true;
        if (_targetModeActivated)
        {
            _arrowSprites[1].gameObject.SetActive(true);
        }
        else
        {
            _arrowSprites[0].gameObject.SetActive(true);
        }
    }

    protected virtual Vector3 calculateProjectile3DForce()
    {
        RaycastHit rayHit;
        Vector3 forceArrow;
        // Unlike the base version, this one returns a vector whose length equals the full force,
        // not just a direction.
        float force = _shoot3DForce == 0 ? 150000f : _shoot3DForce;
        // The ray runs from the camera along its view for up to 4000 units, against
        // _projectileLayer.
        if (Physics.Raycast(_camera.position, _camera.forward, out rayHit, 4000f, _projectileLayer) == true)
        {
            Debug.Log("<color=green>SI PEGO: </color>" + rayHit.collider.name);
            // On a hit, the direction runs from the 3D launch point to the hit point.
            forceArrow = rayHit.point - _effector[1].transform.position;
            forceArrow.Normalize();
            return force * forceArrow;
        }

        Debug.Log("<color=red>NO PEGO</color>");
        // On a miss, the code aims at the point 3000 units ahead of the camera. The formula is
        // camera.forward × 3000 − (effector − camera), which equals (camera + forward × 3000) −
        // effector.
        forceArrow = _camera.forward * 3000f - (_effector[1].transform.position - _camera.position);
        forceArrow.Normalize();
        return force * forceArrow;
    }
}
