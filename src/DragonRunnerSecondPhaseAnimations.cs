/*
 * Hides the dragon's two Animators behind named play calls. Every call that passes layer 0 and
 * time 0 starts its clip from the beginning; playIdle passes only the state name.
 */
using UnityEngine;

public class DragonRunnerSecondPhaseAnimations : MonoBehaviour {

    [SerializeField] Animator _animator = null;
    [SerializeField] Animator _swoopAnimator = null;

    public void finalize() {
        _animator.Stop();
    }

    public void playIdle() {
        _animator.Play("Dragon_idleFront");
    }
    public void playAttackLeft() {
        _animator.Play("Dragon_leftAttack", 0, 0);
    }
    public void playAttackCenter() {
        _animator.Play("Dragon_frontAttack", 0, 0);
    }
    public void playAttackRight() {
        _animator.Play("Dragon_rightAttack", 0, 0);
    }
    public void playPaneoAttack() {
        _animator.Play("Dragon_paneoAttack", 0, 0);
    }
    public void playDamage() {
        _animator.Play("Dragon_damage", 0, 0);
    }
    public void playDead() {
        _animator.Play("Dragon_dying", 0, 0);
    }
    public void showAttackSwoop() {
        _swoopAnimator.Play("DragonL_attack3", 0, 0);
    }

    /// <summary>
    /// Exposed so the boss can change playback speed and turn the animator's object on and off.
    /// </summary>
    public Animator animator { get { return _animator; } }
}
