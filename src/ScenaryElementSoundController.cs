using UnityEngine;
using System.Collections.Generic;

using LorriFen.Galdano;

/// <summary>
/// All clips share one AudioSource, so a new sound cuts off the one playing.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class ScenaryElementSoundController : MonoBehaviour
{
    // Using sound
    public AudioClip usingSound;
    [Range(0f, 1f)]
    public float usingVolume;
    [Space]

    // Using completed sound
    public AudioClip usingCompletedSound;
    [Range(0f, 1f)]
    public float usingCompletedVolume;
    [Space]

    // Damage sound
    public List<AudioClip> damageSound;
    [Range(0f, 1f)]
    public float damageVolume;

    // Private variables
    private AudioSource _audioSource;

    // Keep track of the default clip's volume
    private float _currentClipVolume;

    /*
    * Plugin Awake - Get the audio source
    */
    void Awake()
    {
        _audioSource = GetComponent<AudioSource>(); 
    }

    /*
	* registers to events
	*/
	void OnEnable()
	{
		MenuActions.PauseEvent += pauseMenuOpen;
	}

	/*
	* unregister to events
	*/
	void OnDisable ()
	{		
		MenuActions.PauseEvent -= pauseMenuOpen;
	}

	/*
	* pausing event callback
	*/
	private void pauseMenuOpen(bool isOpen)
	{
		if (isOpen)
		{
			_audioSource.Pause();
		}
		else
		{
			// The effect volume may have changed while paused, so it is applied again before
			// resuming.
			_audioSource.volume = _currentClipVolume * SoundController.Instance.volEffect;
			_audioSource.UnPause();
		}
	}

	/*
    * Play a using sound
    */
    public void playUsing()
    {
        if (usingSound == null)
        {
            return;
        }

        // Each play multiplies its own inspector volume (0 to 1) by the global effect volume, e.g.
        // 0.5 times 0.8 gives 0.4.
        _currentClipVolume = usingVolume;
        _audioSource.volume = _currentClipVolume * SoundController.Instance.volEffect;
        _audioSource.clip = usingSound;
        _audioSource.Play();
    }

    /*
    * Play a using completed sound
    */
    public void playUsingCompleted()
    {
        if (usingCompletedSound == null)
        {
            return;
        }

        _currentClipVolume = usingCompletedVolume;
        _audioSource.volume = _currentClipVolume * SoundController.Instance.volEffect;
        _audioSource.clip = usingCompletedSound;
        _audioSource.Play();
    }

    /*
    * Play a damage sound
    */
    public void playDamage()
    {
        // We make some sanity checks
        if (damageSound.Count <= 0)
        {
            return;
        }

        // The upper bound of the integer Random.Range is exclusive, so any index into the list can
        // be picked.
        int tempSoundIndex = Random.Range(0, damageSound.Count);

        _currentClipVolume = damageVolume;
        _audioSource.volume = _currentClipVolume * SoundController.Instance.volEffect;
        _audioSource.clip = damageSound[tempSoundIndex];
        _audioSource.Play();
    }
}
