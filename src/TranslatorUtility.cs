using UnityEngine;

/// <summary>
/// Base of the translator tools: the WordSelectorInTranslator on each word reports here when a
/// click selects or deselects it.
/// </summary>
public abstract class TranslatorUtility : MonoBehaviour
{
    public abstract void registerSelectedWord(WordSelectorInTranslator wordSelected);

    public abstract void unregisterSelectedWord(WordSelectorInTranslator wordSelected);
}
