/// <summary>
/// Two display modes: ORIGINAL, which is zero and the default, and TRANSLATED.
/// </summary>
public enum ShowLevelOption
{
    ORIGINAL,
    TRANSLATED
}
