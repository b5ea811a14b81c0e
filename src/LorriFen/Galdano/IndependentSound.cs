/*
 * Scales an AudioSource's volume by a local factor times the shared music or effect level, and
 * pauses or resumes it when the menu pause event fires. Nothing happens until initSound runs,
 * either from Awake when autoInit is set or from another caller. After that, each enable
 * subscribes to the pause event and reapplies the volume, and disable or destroy unsubscribes.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(AudioSource))]
    public class IndependentSound : MonoBehaviour
    {
        /// <summary>
        /// Local multiplier on the shared level; for example 0.5 with volMusic 0.8 gives an
        /// AudioSource volume of 0.4.
        /// </summary>
        public float volume = 1.0f;
        
        AudioSource _audioSource;
        private bool _init;
        public bool _generalVolumeMusic;
        public bool autoInit;

        private void Awake ()
        {
            _audioSource = GetComponent<AudioSource>();
            if (autoInit) initSound();
        }

        public void initSound()
        {
            _init = true;
            // OnEnable returned early while _init was false, so this direct call performs the
            // first subscription and volume update.
            OnEnable();
        }

        void OnEnable()
        {
            // Before initSound, enabling neither subscribes nor touches the volume, so the sound
            // ignores pause events.
            if (!_init) return;
            MenuActions.PauseEvent += pauseMenuActions;
            if (_generalVolumeMusic)
            {
                _audioSource.volume = volume * SoundController.Instance.volMusic;
            }
            else
            {
                _audioSource.volume = volume * SoundController.Instance.volEffect;
            }
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= pauseMenuActions;
        }

        void OnDestroy()
        {
            Debug.Log("<color=red>IndependentSound OnDestroy </color>");
            MenuActions.PauseEvent -= pauseMenuActions;
        }

        void pauseMenuActions(bool pauseWindowOpen)
        {
            if(_audioSource == null) return;
            if (pauseWindowOpen)
            {
                _audioSource.Pause();
            }
            else
            {
                // The volume is recomputed on resume, so level changes made while the pause window
                // was open take effect.
                if (_generalVolumeMusic)
                {
                    _audioSource.volume = volume * SoundController.Instance.volMusic;
                }
                else
                {
                    _audioSource.volume = volume * SoundController.Instance.volEffect;
                }
                _audioSource.UnPause();
            }
        }
    }
}
