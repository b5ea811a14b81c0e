/*
 * States of a word entity, numbered explicitly from 0 to 25 with NONE as the zero default. They
 * cover appearing, combat, movement, use outcomes, dying and death; any stored number maps back
 * only through these fixed values.
 */
namespace LorriFen.Galdano
{
    public enum WordEntityState
    {
        NONE = 0,
        APPEAR = 1,
        IDLE = 2,
        CHASE = 3,
        TURN = 4,
        ATTACK = 5,
        WAIT = 6,
        HURT = 7,
        BACK_TO_BASE = 8,
        TAUNT = 9,
        DEFY = 10,
        DYING = 11,
        DEAD = 12,
        JUMPING = 13,
        FALLING = 14,
        LANDING = 15,
        USE_START = 16,
        USE_COMPLETED = 17,
        USE_FAILED = 18,
        TELEPORT = 19,
        CROUCH = 20,
        TRANSFORM = 21,
        THROW = 22,
        DASH = 23,
        CELEBRATE = 24,
        ACTIVATE = 25
    }
}
