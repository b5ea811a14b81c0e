/*
 * The first boss phase places this above a used portal. When a collider whose parent is Cooper's
 * object stays in this trigger, Cooper is stunned with the portal's collider. That collider is
 * then disabled and this object turns itself off until it is activated again.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TorchPortal : MonoBehaviour
    {
        private LevelCooperBossFirstPhase _levelCooper;
        private GameObject _cooper;
        private BoxCollider2D _portalBoxCol;

        public void init(GameObject cooper, BoxCollider2D portalColider)
        {
            _cooper = cooper;
            _portalBoxCol = portalColider;
        }

        void OnTriggerStay2D(Collider2D col)
        {
            // Cooper's colliders are checked through their parent, so only colliders that are
            // direct children of Cooper's object count.
            if (col.transform.parent != null && col.transform.parent.gameObject == _cooper)
            {
                col.transform.parent.GetComponent<CooperFirstPhaseAI>().stun(_portalBoxCol);
                _portalBoxCol.enabled = false;
                gameObject.SetActive(false);
            }
        }
    }
}
