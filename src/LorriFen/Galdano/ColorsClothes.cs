/*
 * Clothing colour choices; CUSTOM is zero and the default, and named colours run from 1 to 8.
 */
namespace LorriFen.Galdano
{
    public enum ColorsClothes
    {
        CUSTOM = 0,
        WHITE = 1,
        RED = 2,
        BLUE = 3,
        YELLOW = 4,
        PURPLE = 5,
        ORANGE = 6,
        GREEN = 7,
        BLACK = 8,
    }
}
