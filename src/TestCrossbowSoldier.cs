/*
 * Test crossbow enemy that aims arrows at the player and can be shot down. Start wires the
 * animation events: completed animations go to onCompletedAnimation and animation triggers go to
 * shootArrow. It then starts the attack after two seconds. Each "attack" event fires a randomly
 * offset arrow at the player. killWithProjectile drops the soldier with physics, and it is
 * destroyed three seconds after its Dying animation completes.
 */
using LorriFen.Galdano;
using System;
using UnityEngine;


//Crossbow Enemy -- TEST
public class TestCrossbowSoldier : MonoBehaviour
{
    public GameObject arrowPrefab;
    public Transform arrowSpot;
    /// <summary>
    /// Applied as a velocity change when killed, so it is the soldier's initial falling velocity.
    /// </summary>
    public Vector3 fallingForce;
    private AnimationEventsController _animationEvents;
    private Player _player;
    private Animator _animator;
    private CameraWordsLevel _camera;
    private Rigidbody _rigidBody;

    private const float ARROW_STRENGHT = 1500f;
    private const float PLAYER_VERTICAL_OFFSET = 300f;
    private const float MAX_INNACURACY = 75f;

    private bool _isLive = true;

	// Use this for initialization
	void Start () {
        _animationEvents = GetComponentInChildren<AnimationEventsController>();
        _animationEvents.initialize(onCompletedAnimation, shootArrow);
        _animator = GetComponentInChildren<Animator>();
        // Looks up the scene object named "Player", so one must exist when Start runs.
        _player = GameObject.Find("Player").GetComponent<Player>();
        _camera = Camera.main.GetComponent<CameraWordsLevel>();
        _rigidBody = GetComponent<Rigidbody>();
        _animator.Play("Idle");

        Invoke("startAttack", 2f);
    }
    void startAttack()
    {
        // A soldier killed during the two-second delay never starts attacking.
        if (!_isLive)
            return;
        _animator.Play("Attack");
    }
    void shootArrow(string animName, int triggerId) {
        if (animName != "attack")
            return;

        Vector3 playerPosition = _player.transform.position + Vector3.up* PLAYER_VERTICAL_OFFSET;
        // Each axis is offset independently by up to ±75 units around a point 300 units above the
        // player, so arrows scatter inside a 150-unit cube.
        Vector3 randomOffset = new Vector3(UnityEngine.Random.Range(-MAX_INNACURACY, MAX_INNACURACY), UnityEngine.Random.Range(-MAX_INNACURACY, MAX_INNACURACY), UnityEngine.Random.Range(-MAX_INNACURACY, MAX_INNACURACY));
        Vector3 arrowVector = playerPosition + randomOffset - arrowSpot.position;
        arrowVector.Normalize();

        GameObject arrow = Instantiate(arrowPrefab);
        arrow.transform.position = arrowSpot.position;
        arrow.transform.forward = arrowVector;
        arrow.layer = LayerMask.NameToLayer("EntityAttack");

        // VelocityChange ignores mass, so every arrow leaves at 1500 units per second along the
        // aim.
        arrow.GetComponent<Rigidbody>().AddForce(ARROW_STRENGHT * arrowVector, ForceMode.VelocityChange);
      
    }
    public void killWithProjectile()
    {
        _animator.Play("Dying");
        _rigidBody.isKinematic = false;
        _rigidBody.AddForce(fallingForce, ForceMode.VelocityChange);
        _isLive = false;
    }
    void onCompletedAnimation(string animationName)
    {
        switch (animationName)
        {
            case "Dying":
                // The soldier falls for three seconds after Dying completes and is then removed.
                _animator.Play("Falling");
                Invoke("destroySoldier", 3f);
                break;
        }
    }
    void destroySoldier()
    {
        DestroyImmediate(gameObject);
    }
    void Update()
    {
	    // In target mode the model turns to face away from the camera. Otherwise it faces world
	    // forward.
	    if(_camera.onTargetMode)
        {
            _animator.transform.forward = transform.position - _camera.transform.position;
            _animator.transform.forward.Normalize();
        }
        else
        {
            _animator.transform.forward = Vector3.forward;
        }
    }
    void FixedUpdate()
    {
        if (!_rigidBody.isKinematic)
            _rigidBody.AddForce(99f * Physics.gravity);
    }
}
