/*
 * Swaps a plants-and-trees scenery object for a summoned entity: transformToNatureGuardian hides
 * it and has the assigned word summon its entity at index 0, while initialize shows it again
 * playing Idle_3.
 */
using UnityEngine;

public class MadeleinePlantsAndTrees : MonoBehaviour
{
    [SerializeField]
    private LorriFen.Galdano.Word _plantsAndTreesWord;

    private Animator _animator;

    // Unity's methods ----------------------------------------------------------------------------

    private void Awake()
    {
        _animator = GetComponent<Animator>();
    }

    // Public functions ---------------------------------------------------------------------------

    public void initialize()
    {
        gameObject.SetActive(true);

        // Awake must have run first so that _animator is set.
        _animator.Play("Idle_3");
    }

    public void transformToNatureGuardian()
    {
        gameObject.SetActive(false);

        _plantsAndTreesWord.summonEntity(0);
    }
}
