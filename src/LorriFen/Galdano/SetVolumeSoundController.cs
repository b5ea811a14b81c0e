using UnityEngine;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(AudioSource))]
    public class SetVolumeSoundController : MonoBehaviour
    {

        AudioSource _audioSource;
        float _baseVolume;
        
        // Use this for initialization
        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();            
            _baseVolume = _audioSource.volume;
        }

        void OnEnable()
        {
            // Scale the volume from its initial value, so repeated enables give the same result.
            _audioSource.volume = _baseVolume * SoundController.Instance.volEffect;
        }
    }
}
