/*
 * Word ids named for Cooper; NONE is zero, followed by three named words.
 */
namespace LorriFen.Galdano
{
    public enum WordsCooper
    {
        NONE = 0,
        THREEFOLD = 1,
        DAGGERS = 2,
        MASAMBA = 3
    }
}
