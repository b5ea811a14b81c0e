using UnityEngine;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(AudioSource))]
    public class SetVolumeSoundController : MonoBehaviour
    {

        AudioSource _audioSource;
        
        // Use this for initialization
        void Awake()
        {
            _audioSource = GetComponent<AudioSource>();            
        }

        void OnEnable()
        {
            // This multiplies, so each enable scales the volume down again; with volEffect at 0.5,
            // two enables leave a quarter of the volume.
            _audioSource.volume *= SoundController.Instance.volEffect;
        }
    }
}
