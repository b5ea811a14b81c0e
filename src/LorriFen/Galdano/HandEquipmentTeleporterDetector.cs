/*
 * Ends a hand equipment item that is in flight when its detector collider touches any object with
 * a WordsLevelTeleporter.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class HandEquipmentTeleporterDetector : MonoBehaviour 
    {
        [SerializeField] ColliderEventsController _teleporterDetector;

        HandEquipment _equipment;

        void Start()
        {
            _equipment = GetComponent<HandEquipment>();
            _teleporterDetector.triggerEventHandler = teleporterHit;
        }

        void teleporterHit(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
        {
            // onEnter is not checked, so both enter and exit events can finish the equipment.
            if ( _equipment.isThrow && hitObject.GetComponent<WordsLevelTeleporter>() != null )
            {
                Debug.Log("FINALIZA POR TOCAR UN TELEPORTER");
                _equipment.finalize ();
            }
        }
    }
}
