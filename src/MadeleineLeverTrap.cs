/*
 * A lever trap that tracks the soldier standing in its detector. activate plays the dissolve
 * animation on every dissolver, and one second later kills that soldier if one is still tracked;
 * initialize returns the dissolvers to Idle, forgets the soldier and cancels a pending kill.
 */
using UnityEngine;

public class MadeleineLeverTrap : MonoBehaviour
{
    [SerializeField]
    private Animator[] _disolvers;
    [SerializeField]
    private LorriFen.Galdano.ColliderEventsController _entityDetector;

    private LorriFen.Galdano.SoldierMadeleineLvl2LeftAI _madeleineSoldier;

    // Unity's methods ----------------------------------------------------------------------------

    private void Awake()
    {
        // Assigned rather than added, so this replaces any handler already set on the detector.
        _entityDetector.triggerEventHandler = entityDetected;
    }

    // Public functions ---------------------------------------------------------------------------

    public void initialize()
    {
        for(int i = 0; i < _disolvers.Length; i++)
            _disolvers[i].Play("Idle", 0, 0);

        _madeleineSoldier = null;

        CancelInvoke();
    }

    // Private functions --------------------------------------------------------------------------

    private void entityDetected(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
    {
        if(hitObject.tag != "WordEntity")
            return;

        LorriFen.Galdano.SoldierMadeleineLvl2LeftAI soldier = hitObject.GetComponentInParent<LorriFen.Galdano.SoldierMadeleineLvl2LeftAI>();

        if(soldier == null)
            return;

        // Only one soldier is held: a new entry replaces the previous one, and any soldier's exit
        // clears it, even while another soldier is still inside.
        if(onEnter)
            _madeleineSoldier = soldier;
        else
            _madeleineSoldier = null;
    }

    public void activate()
    {
        for(int i = 0; i < _disolvers.Length; i++)
            _disolvers[i].Play("Use_Completed_1", 0, 0f);

        // The kill check runs one second later, so a soldier that leaves the detector before then
        // is spared.
        Invoke("killSoldier", 1f);
    }

    private void killSoldier()
    {
        if(_madeleineSoldier != null)
            _madeleineSoldier.killWithLeverTrap();
    }
}
