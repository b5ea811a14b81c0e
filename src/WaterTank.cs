/*
 * A destructible water tank: the first Projectile-tagged collider to enter plays Dying and, after
 * 0.2 seconds, calls hitWithWaterTank on each soldier-prefab instance the levels manager returns,
 * half a second apart. initialize binds the level and restores Idle, and both it and finalize stop
 * a running sequence.
 */
using LorriFen.Galdano;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class WaterTank : MonoBehaviour
{
    [SerializeField]
    private WordEntity _soldierTargetPrefab;

    private Animator _animator;
    private WordsLevel _level;
    /// <summary>
    /// Once set, later projectiles are ignored; initialize clears it.
    /// </summary>
    public bool _wasDestroyed;

    // Public methods ------------------------------------------------------------------------------

    public void initialize(WordsLevel level)
    {
        _level = level;
        _animator.Play("Idle");
        _wasDestroyed = false;
        StopAllCoroutines();
    }

    public void finalize()
    {
        StopAllCoroutines();
    }

    // Utility methods ------------------------------------------------------------------------------

    private void Awake()
    {
        _animator = GetComponentInChildren<Animator>();
    }

    private void OnTriggerEnter(Collider collider)
    {
        if(_wasDestroyed)
            return;

        if(collider.tag == "Projectile")
        {
            _animator.Play("Dying");
            StartCoroutine("freezeSoldier");
            _wasDestroyed = true;
        }
    }

    private IEnumerator freezeSoldier()
    {
        yield return new WaitForSeconds(0.2f);

        // _level comes from initialize, which has to run before a projectile hits.
        List<WordEntity> listInstances = _level.levelsManager.getEntityReferencesByPrefab(_soldierTargetPrefab);

        if(listInstances != null && listInstances.Count > 0)
        {
            for(int i = 0; i < listInstances.Count; i++)
            {
                // Each instance must carry WaterTankSoldierMadeleineAI; three soldiers, for
                // example, are hit at 0.2, 0.7 and 1.2 seconds after impact.
                listInstances[i].GetComponent<WaterTankSoldierMadeleineAI>().hitWithWaterTank();

                yield return new WaitForSeconds(0.5f);
            }
        }
    }
}
