/// <summary>
/// String colour tags compared by WordSelectorInTranslator; white means the word has no link.
/// </summary>
public static class WordTranslatorColor
{
    public const string WHITE = "white";
    public const string GREEN = "green";
    public const string RED = "red";
}
