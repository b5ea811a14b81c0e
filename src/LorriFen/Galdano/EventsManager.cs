/*
 * Callback signatures for game events. The parameterless ones carry no data, while word, level and
 * entity handlers receive the affected object.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public delegate void detectPlayerEventDelegate();

    public delegate void shielSummonEventDelegate();

    public delegate void dragonboss();
    
    public delegate void playerEventDelegate();

    //palabras
    public delegate void wordEventDelegate(Word word);

    public delegate void wordsLevelEventDelegate(WordsLevel level);

    public delegate void entityEventDelegate(WordEntity entity);
}
