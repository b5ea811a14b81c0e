/*
 * Plays the door's first sound once, when the enclosing WordsLevel raises its initialize event. It
 * subscribes on enable and unsubscribes on the first call, and disabling clears the audio source.
 */
using UnityEngine;
using LorriFen.Galdano;

public class MedievalDoorBeginning : MonoBehaviour
{
    private GenericAudioController _audioController;

    void Awake()
    {
        _audioController = GetComponent<GenericAudioController>();
    }

    void OnEnable()
    {
        WordsLevel level = GetComponentInParent<WordsLevel>();
        // Unity's object test is false when no WordsLevel is found, so there is then nothing to
        // subscribe to.
        if (level)
        {
            level.initializeEvent += playSound;
        }
    }

    void OnDisable()
    {
        _audioController.clearAudioSource();
    }

    void playSound(WordsLevel level)
    {
        if (level == null)
            return;

        // Unsubscribing keeps it to one sound per enable; re-enabling subscribes again.
        level.initializeEvent -= playSound;

        _audioController.playSound(0);
    }
}
