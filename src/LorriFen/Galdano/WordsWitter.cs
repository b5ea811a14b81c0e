/*
 * Word ids named for Witter; NONE is zero, followed by nine named words numbered 1 to 9.
 */
namespace LorriFen.Galdano
{
    public enum WordsWitter
    {
        NONE = 0,
        REORDER = 1,
        BOOKSHELVES = 2,
        GRYPHONS = 3,
        SMASH = 4,
        BOOK = 5,
        STEAL = 6,
        BURNING = 7,
        MANUSCRIPTS = 8,
        CAGE = 9
    }
}
