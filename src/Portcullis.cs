/*
 * A portcullis that activate toggles between open and closed, playing the matching animation and,
 * when a GenericAudioController is present, sound 0 on opening or sound 1 on closing. For two
 * seconds after closing starts, the attack collider hurts what enters it: a player takes 100
 * damage, and a soldier entity is killed by the lever trap, which also unlocks an achievement.
 */
using UnityEngine;
using LorriFen.Galdano;

public class Portcullis : MonoBehaviour
{
    [SerializeField]
    private ColliderEventsController _attackCollider;

    private Animator _animator;
    private GenericAudioController _audio;

    /// <summary>
    /// True from closePortcullis until isClosed runs two seconds later or openPortcullis clears it;
    /// attacks only land while it is set.
    /// </summary>
    private bool _isClosing;

    public bool isOpen { get; private set; }

    // Unity's Methods ----------------------------------------------------------------------------

    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
        _audio = GetComponent<GenericAudioController>();

        _attackCollider.triggerEventHandler = attackActivated;
    }

    // Public functions ---------------------------------------------------------------------------

    public void initialize()
    {
        // Jumps straight to the open animation without playing a sound.
        _animator.Play("Open", 0, 0f);
        isOpen = true;
    }

    public void activate()
    {
        if(isOpen)
        {
            closePortcullis();
            // isOpen flips after the animation starts, so two calls from open close the gate and
            // then reopen it.
            isOpen = false;
        }
        else
        {
            openPortcullis();
            isOpen = true;
        }
    }

    public void openPortcullis()
    {
        _animator.Play("Opening", 0, 0f);

        if(_audio)
            _audio.playSound(0);

        _isClosing = false;
    }

    public void closePortcullis()
    {
        _animator.Play("Closing", 0, 0f);

        if(_audio)
            _audio.playSound(1);

        _isClosing = true;

        // Reopening within two seconds doesn't cancel this call, so isClosed still runs and clears
        // the flag that openPortcullis already cleared.
        Invoke("isClosed", 2);
    }

    private void isClosed()
    {
        _isClosing = false;
    }

    // Private functions --------------------------------------------------------------------------

    private void attackActivated(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        // Only collider entries during the closing window count.
        if(!onEnter)
            return;

        if(!_isClosing)
            return;

        Debug.Log("<color=red>attackActivated</color>");

        if(hitObject.tag == "Player")
        {
            Debug.Log("<color=red>attackActivated on Player</color>");

            PlayerMadeleine player = hitObject.GetComponentInParent<PlayerMadeleine>();

            if(player != null)
                player.registerDamage(100, false);
        }
        else if(hitObject.tag == "WordEntity")
        {
            Debug.Log("<color=red>attackActivated on Entity</color>");

            AutonomousEntity soldier = hitObject.GetComponentInParent<AutonomousEntity>();

            if(soldier != null)
            {
                (soldier.ai as SoldierMadeleineLvl2LeftAI).killWithLeverTrap();

                // Unlocked for every soldier entity killed this way.
                GameController.instance.achievementsManager.unlockAchievement(AchievementsId.MADELEINE_LEVER_TRAP);
            }
        }
    }
}
