/*
 * Plays the drunk animation chosen in startAnimation on a child Animator every time the object is
 * enabled.
 */
using UnityEngine;

public class DrunkNPCAnimations : MonoBehaviour
{

    public enum NPCAnimation
    {
        VOMITING, HANGING, FALLING
    }

    public NPCAnimation startAnimation;
    private Animator _animator;

    // Use this for initialization
    void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    /// <summary>
    /// Awake runs before OnEnable, so the Animator is already cached; each re-enable restarts the
    /// chosen state.
    /// </summary>
    void OnEnable()
    {
        showAnimation(startAnimation);
    }

    private void showAnimation(NPCAnimation animation)
    {
        switch (animation)
        {
            case NPCAnimation.VOMITING:
                _animator.Play("Vomiting");
                break;
            case NPCAnimation.HANGING:
                _animator.Play("DrunkHanging");
                break;
            case NPCAnimation.FALLING:
                _animator.Play("DrunkFalling");
                break;
        }
    }
}
