/*
 * A door variant whose qualifying word entity must be a CART artifact holding a MinecartBottom
 * with a ruby inside. Any other entity is rejected, so it neither opens nor closes the door.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MineLevel1DoorController : GenericDoorController
{
    protected override bool validateEntityInternalRequirement(WordEntity entity)
    {
        if (entity.isArtifact() == true && entity.ToArtifact().actionZone == ActionZones.CART)
        {
            MinecartBottom bottom = entity.GetComponentInChildren<MinecartBottom>();
            if (bottom != null)
            {
                return bottom.isRubyInside;
            }
        }

        return false;
    }
}
