/*
 * State values named for Masamba; NONE is zero, so it is the default.
 */
namespace LorriFen.Galdano
{
    public enum MasambaStates
    {
        NONE = 0,
        IDLE = 1,
        RUN = 2,
        ATTACK = 3,
        JUMP = 4,
        COVER = 5,
        WAIT = 6,
        WALK = 7
    }
}
