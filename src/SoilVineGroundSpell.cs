/*
 * A ground vine spell driven by its child animator: initialize plays Appear, planted plays
 * Transform, and a WordEntity entering the child trigger becomes the target and starts Attack.
 * When the attack animation reports completion, the spell returns to Idle_3 and hits the target
 * for 1000 with its first elemental weakness.
 */
using UnityEngine;

public class SoilVineGroundSpell : MonoBehaviour
{
    private Animator _animator;
    private LorriFen.Galdano.AutonomousEntity _target;

    // Unity's methods ----------------------------------------------------------------------------

    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        // Completion callbacks from the child animator are routed to animationCompleted, which
        // delivers the hit.
        _animator.GetComponent<AnimationEventsController>().initialize(animationCompleted);
        GetComponentInChildren<LorriFen.Galdano.ColliderEventsController>().triggerEventHandler = triggerEventHandler;
    }

    // Public functions ---------------------------------------------------------------------------

    public void initialize()
    {
        _animator.Play("Appear");
    }

    public void planted()
    {
        _animator.Play("Transform");
    }

    // Private functions --------------------------------------------------------------------------

    private void triggerEventHandler(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(!onEnter)
            return;

        if(hitObject.tag != "WordEntity")
            return;

        // Each new entry replaces the target, so the last entity to enter is the one hit; exits
        // don't clear it.
        _target = hitObject.GetComponentInParent<LorriFen.Galdano.AutonomousEntity>();

        if(_target != null)
            _animator.Play("Attack");
    }

    private void animationCompleted(string animName)
    {
        if(animName == "attack")
        {
            _animator.Play("Idle_3");

            // Reads elementalDefenseWeakness[0], so the target needs at least one weakness listed.
            if(_target != null)
                _target.hitWithElement(1000, _target.elementalDefenseWeakness[0], null);
        }
    }
}
