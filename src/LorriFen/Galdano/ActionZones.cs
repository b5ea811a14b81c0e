/*
 * Kinds of action zone reported by IActionZone implementers; NONE is zero, so it is the default.
 */
namespace LorriFen.Galdano
{
    public enum ActionZones
    {
        NONE = 0,
        WINCH = 1,
        CART = 2,
        ENTITY_PICKER_COLLECTOR = 3,
        CHAINS = 4
    }
}
