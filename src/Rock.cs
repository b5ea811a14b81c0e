/*
 * A rock projectile that damages the player on contact, may play hit animations, and deactivates
 * itself after a lifetime. OnEnable resets the layer, rotation, colliders and visuals, then starts
 * the lifetime timer, so a deactivated rock can be enabled again. setFallingRock configures each
 * use. Player damage is gated by a static flag shared by all rocks. dissaperRock removes the rock
 * from its GolemLevelController and deactivates it.
 */
using System.Collections;
using UnityEngine;

public class Rock : MonoBehaviour
{

    bool _fallingRock = false;

    bool _onlyDamageRight = false;

    Rigidbody2D _rigi;
    Animator _animRock;
    ParticleSystem _particles;
    SpriteRenderer _sprite;
    GolemLevelController _witterLevel;
    float _lifeTime;
    bool _playAnim = true;
    /// <summary>
    /// Static, so one hit blocks damage from every rock for 1.5 s until changeCanDamage runs.
    /// </summary>
    static bool _canDamage = true;

    private void Awake()
    {
        _rigi = GetComponent<Rigidbody2D>();
        // Rocks without a child Animator leave _animRock, _particles and _sprite null. Collision
        // code uses them only when _playAnim is true, so these rocks need playAnim false.
        if (GetComponentInChildren<Animator>() != null)
        {
            _animRock = GetComponentInChildren<Animator>();
            _particles = GetComponentInChildren<ParticleSystem>();
            _sprite = GetComponent<SpriteRenderer>();
            GetComponentInChildren<AnimationEventsController>().initialize(animationCompleted, triggerActivated);
            _animRock.gameObject.SetActive(false);
        }
    }

    private void OnEnable()
    {
        // Collisions switch the layer to EntityPhysic, so it is set back to Projectile on every
        // enable.
        gameObject.layer = LayerMask.NameToLayer("Projectile");
        _onlyDamageRight = false;
        transform.localRotation = Quaternion.identity;
        if (_animRock != null)
        {
            _animRock.gameObject.SetActive(false);
            _sprite.enabled = true;
            GetComponent<PolygonCollider2D>().enabled = true;
            GetComponent<BoxCollider2D>().enabled = true;
        }
        // WaitForSeconds is built at once, so the wait uses the _lifeTime value held at enable
        // time.
        StartCoroutine(startDisappearRock());

    }
    public void animationCompleted(string animationName)
    {
        switch (animationName)
        {
            case "hit_player":
                // After the hit_player clip ends, the rock disappears only if it is linked to a
                // level controller.
                if (_witterLevel != null)
                    dissaperRock();
                break;
        }
    }
    public void triggerActivated(string animationName, int triggerIndex)
    {

    }


    public void setFallingRock(bool isFall, bool playAnim, bool rotation, float lifeTime, GolemLevelController witterLevel = null)
    {
        _fallingRock = isFall;
        _playAnim = playAnim;
        // A true rotation argument freezes the body's rotation.
        _rigi.freezeRotation = rotation;
        _lifeTime = lifeTime;
        _witterLevel = witterLevel;

    }

    private void OnTriggerEnter2D(Collider2D col)
    {

        if (!_playAnim) return;

        if (col.gameObject.name == "EmptyHole")
        {
            // Disables both colliders, so an animated rock stops colliding after touching
            // EmptyHole.
            GetComponent<BoxCollider2D>().enabled = false;
            GetComponent<PolygonCollider2D>().enabled = false;

        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {

        // Collisions with objects named "Rock" are skipped entirely.
        if (col.gameObject.name == "Rock") return;

        if (col.gameObject.tag == "Player")
        {
            if (!_canDamage) return;
            col.gameObject.GetComponent<LorriFen.Galdano.Player>().showDamage(LorriFen.Galdano.WordEntity.Element.NEUTRAL, 1, true);

            gameObject.layer = LayerMask.NameToLayer("EntityPhysic");
            _canDamage = false;
            Invoke(nameof(changeCanDamage), 1.5f);

            if (_playAnim)
            {
                _animRock.gameObject.SetActive(true);
                _particles.Play();
                _sprite.enabled = false;
                _animRock.Play("hit_player");
            }

        }

        if (_fallingRock) gameObject.layer = LayerMask.NameToLayer("EntityPhysic");

        // Hitting the player starts the particles, so that same collision skips destroyAnim; a
        // later ground hit with the particles stopped runs it.
        if (_playAnim)
            if(!_particles.isPlaying)
                destroyAnim();


    }

    void destroyAnim()
    {
        GetComponent<PolygonCollider2D>().enabled = false;

        _animRock.gameObject.SetActive(true);
        _animRock.Play("hit_ground");
        _sprite.enabled = false;
        // Starts a second 3.5 s timer alongside the one from OnEnable, and whichever ends first
        // hides the rock.
        _lifeTime = 3.5f;
        StartCoroutine(startDisappearRock());
    }

    IEnumerator startDisappearRock()
    {
        yield return new WaitForSeconds(_lifeTime);

        dissaperRock();
    }

    public void dissaperRock()
    {
        // This guard makes later calls from the other timer or the animation harmless.
        if (gameObject.activeSelf)
        {
            if (_witterLevel != null)
                _witterLevel.removeObject(transform);
            gameObject.SetActive(false);
        }

    }
    public void setLifeTime(float lifeTime)
    {
        _lifeTime = lifeTime;
    }

    private void changeCanDamage()
    {
        _canDamage = true;
    }




}
