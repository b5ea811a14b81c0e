/*
 * Plays one of a list of configured clips through the attached AudioSource, and pauses or resumes
 * it when the pause menu opens or closes. playSound rejects a null list, an out-of-range index or
 * a missing clip. It applies the clip's settings, scaled by the global effect volume, and
 * remembers the index so the resume handler can reapply that volume.
 */
using LorriFen.Galdano;
using UnityEngine;

[RequireComponent( typeof( AudioSource ))]
    public class GenericAudioController : MonoBehaviour {
    /// <summary>
    /// Fetched in Awake; playSound calls Awake itself if this is still null.
    /// </summary>
    private AudioSource _audioSource;

    public GenericSoundInfo[] soundInfo;
        private int _currentSoundIndex;

        private void Awake() {
            _audioSource = GetComponent<AudioSource>();
        }

        private void OnEnable() {
            MenuActions.PauseEvent += pauseMenuOpen;
        }

        private void OnDisable() {
            MenuActions.PauseEvent -= pauseMenuOpen;
        }

        private void OnDestroy() {
        Debug.Log("<color=red>GenericAudioController OnDestroy </color>");
        // Unsubscribing again is harmless, because removing a handler that is not in the event
        // list leaves the event unchanged.
        MenuActions.PauseEvent -= pauseMenuOpen;
        }

        public void playSound( int soundIndex ) {
            if ( soundInfo == null ) {
                Debug.Log( "Error en GenericAudioController: no hay sonidos agregados a este componente." );
                return;
            }
            // Valid indices run from 0 to Length - 1, so with three entries an index of 3 or -1 is
            // logged and ignored.
            if ( soundIndex < 0 || soundIndex > soundInfo.Length - 1 ) {
                Debug.Log( "Error en GenericAudioController: soundIndex invalido :" + soundIndex);
                return;
            }
            if ( soundInfo[ soundIndex ].clip == null ) {
                Debug.Log( "Error en GenericAudioController: no existe un AudioClip asignado al indice: " + soundIndex );
                return;
            }

            if ( _audioSource == null ) {
                Awake();
            }

            _audioSource.clip = soundInfo[ soundIndex ].clip;
            // Clip volume is scaled by the global effect volume, so a clip at 0.5 with an effect
            // volume of 0.8 plays at 0.4.
            _audioSource.volume = soundInfo[ soundIndex ].volume * SoundController.Instance.volEffect;
            _audioSource.loop = soundInfo[ soundIndex ].loop;
            _audioSource.PlayDelayed( soundInfo[ soundIndex ].startDelay );
            _currentSoundIndex = soundIndex;
        }

        private void pauseMenuOpen( bool isOpen ) {
            if ( isOpen ) {
                _audioSource.Pause();
            } else {
                // Volume is recomputed on resume so that an effect volume changed while paused
                // takes effect.
                _audioSource.volume = soundInfo[ _currentSoundIndex ].volume * SoundController.Instance.volEffect;
                _audioSource.UnPause();
            }
        }

        public void clearAudioSource() {
            if ( _audioSource == null ) {
                _audioSource = GetComponent<AudioSource>();
            }
            if ( _audioSource != null ) {
                _audioSource.clip = null;
            }
        }
    }

    [System.Serializable]
    public class GenericSoundInfo {
        public string soundName;
        public AudioClip clip;
    public float volume;
        public bool loop;
        public float startDelay;

        /// <summary>
        /// Clips play at full volume unless a different value is serialized.
        /// </summary>
        public GenericSoundInfo() {
            volume = 1;
        }
    }
