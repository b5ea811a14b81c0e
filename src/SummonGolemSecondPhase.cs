/*
 * One-shot trigger that starts the golem's second phase when the player enters. It disables its
 * own collider so it fires once, until enableCollider re-arms it. It needs a GolemLevelController
 * on a parent.
 */
using UnityEngine;
using LorriFen.Galdano;

public class SummonGolemSecondPhase : MonoBehaviour
{
    private BoxCollider2D _boxCollider;
    private GolemLevelController _witterLevel;
    

    private void Start()
    {
        _boxCollider = GetComponent<BoxCollider2D>();
        _witterLevel = GetComponentInParent<GolemLevelController>();
    }

    private void OnTriggerEnter2D(Collider2D col)
    {
        if (col.tag == "Player")
        {
            _boxCollider.enabled = false;
            _witterLevel.activateGolemSecondPhase();
        }
    }

    public void enableCollider()
    {
        _boxCollider.enabled = true;
    }
}
