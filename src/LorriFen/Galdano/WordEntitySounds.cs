/*
 * Plays state-driven sounds on the entity's AudioSource from a configured list of
 * WordEntitySoundData entries. play picks entries that match the state and substate and are not
 * event-only, while playSoundByEvent picks the event-only entries for a state with any substate.
 * Both choose one candidate at random, scale its volume by the global effects volume, start it
 * after its delay and remember its list index. That index lets the pause handler, subscribed to
 * MenuActions.PauseEvent while the component is enabled, pause the sound and later restore its
 * volume. Helper methods add, remove, sort and read the entries.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
    [RequireComponent(typeof(AudioSource))]
    public class WordEntitySounds : MonoBehaviour
    {
        public const string SOUND_APPEAR = "soundAppear";
        public const string SOUND_IDLE = "soundIdle";
        public const string SOUND_HURT = "soundHurt";
        public const string SOUND_ATTACK = "soundAttack";
        public const string SOUND_DYING = "soundDying";
        public const string SOUND_DEAD = "soundDead";
        public const string SOUND_RUN = "soundRun";
        public const string SOUND_USE_START = "soundUseStart";
        public const string SOUND_USE_COMPLETED = "soundUseCompleted";
        public const string SOUND_USE_FAILED = "soundUseFailed";
        public const string SOUND_TELEPORT = "soundTeleport";

        protected AudioSource _audioSource;

        public AudioClip audioAppear;
        public AudioClip audioIdle;
        public AudioClip audioDying;
        public AudioClip audioDead;
        public AudioClip audioRun;
        public AudioClip audioHurt;
        public AudioClip audioAttack;
        public AudioClip audioUseStart;
        public AudioClip audioUseCompleted;
        public AudioClip audioUseFailed;
        public AudioClip audioTeleport;

        [SerializeField]
        private AudioClipData[] _appearSound;

        [SerializeField]
        private AudioClipData[] _idleSound;

        [SerializeField]
        private AudioClipData[] _runSound;

        [SerializeField]
        private AudioClipData[] _hurtSound;

        [SerializeField]
        private AudioClipData[] _dyingSound;

        [SerializeField]
        private AudioClipData[] _deadSound;

        [SerializeField]
        private AudioClipData[] _attackSound;

        [SerializeField]
        private AudioClipData[] _teleportSound;

        [SerializeField]
        private AudioClipData[] _useStartSound;

        [SerializeField]
        private AudioClipData[] _useCompletedSound;

        [SerializeField]
        private AudioClipData[] _useFailedSound;

        [SerializeField]
        private List<WordEntitySoundData> _soundData;

        /// <summary>
        /// When false, pause-menu events leave the sound untouched.
        /// </summary>
        private bool _stopSoundPause = true;
        protected List<WordEntitySoundData> _soundTemp;
        protected int _tempSoundIndex;
        /// <summary>
        /// Holds the index in _soundData of the last chosen entry, or -1 when the last request
        /// found no candidate. While it is -1, pause handling is skipped.
        /// </summary>
        private int _currentSoundIndex = 0;
        private bool _isMute;

        /// <summary>
        /// The early return makes this safe to call again. play calls it so that _audioSource and
        /// _soundTemp exist even if Unity has not run Awake yet.
        /// </summary>
        private void Awake()
        {
            if (_audioSource != null)
                return;

            _audioSource = GetComponent<AudioSource>();
            _soundTemp = new List<WordEntitySoundData>();
        }

        private void OnEnable()
        {
            _audioSource.clip = null;
            MenuActions.PauseEvent += pauseMenuActions;
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= pauseMenuActions;
        }

        public void initialize()
        {

        }

        public void finalize()
        {

        }

        /// <summary>
        /// Skips everything when muted or when there is no list. For example, with entries Idle/0,
        /// Idle/0 and an event-only Idle/0, play(Idle) chooses between the first two only.
        /// </summary>
        public void play(WordEntityState state, int substate = 0)
        {
            if (_soundData == null || _isMute)
                return;

            Awake();
            _soundTemp.Clear();

            for(int i = 0; i < _soundData.Count; i++)
            {
                if (_soundData[i].state == state && _soundData[i].substate == substate && _soundData[i].playOnEvent == false)
                {
                    _soundTemp.Add(_soundData[i]);
                }
            }

            if(_soundTemp.Count > 0)
            {
                // The integer overload of Random.Range excludes the maximum, so the index always
                // falls inside the list.
                _tempSoundIndex = UnityEngine.Random.Range(0, _soundTemp.Count);
                _audioSource.clip = _soundTemp[_tempSoundIndex].audioClipData.clip;
                // Multiplies the clip's own volume by the global effects volume, so 0.8 with an
                // effects volume of 0.5 plays at 0.4.
                _audioSource.volume = _soundTemp[_tempSoundIndex].audioClipData.volume * SoundController.Instance.volEffect;
                _audioSource.loop = _soundTemp[_tempSoundIndex].audioClipData.loop;
                _audioSource.PlayDelayed(_soundTemp[_tempSoundIndex].audioClipData.delay);
                // IndexOf compares references, so it finds the chosen entry's position in the full
                // list, or the first position if the same instance appears more than once.
                _currentSoundIndex = _soundData.IndexOf(_soundTemp[_tempSoundIndex]);
            }
            else
            {
                _currentSoundIndex = -1;
            }
        }

        /// <summary>
        /// Unlike play, this ignores the substate and does not call Awake, so the component must
        /// already be awake.
        /// </summary>
        public void playSoundByEvent(WordEntityState state)
        {
            if (_soundData == null || _isMute)
                return;

            _soundTemp.Clear();

            for (int i = 0; i < _soundData.Count; i++)
            {
                if (_soundData[i].state == state && _soundData[i].playOnEvent)
                {
                    _soundTemp.Add(_soundData[i]);
                }
            }

            if (_soundTemp.Count > 0)
            {
                _tempSoundIndex = UnityEngine.Random.Range(0, _soundTemp.Count);
                _audioSource.clip = _soundTemp[_tempSoundIndex].audioClipData.clip;
                _audioSource.volume = _soundTemp[_tempSoundIndex].audioClipData.volume * SoundController.Instance.volEffect;
                _audioSource.loop = _soundTemp[_tempSoundIndex].audioClipData.loop;
                _audioSource.PlayDelayed(_soundTemp[_tempSoundIndex].audioClipData.delay);
                _currentSoundIndex = _soundData.IndexOf(_soundTemp[_tempSoundIndex]);
            }
            else
            {
                _currentSoundIndex = -1;
            }
        }

        /// <summary>
        /// Only blocks new requests. A sound that is already playing continues until stopSound is
        /// called.
        /// </summary>
        public void mute(bool isMute)
        {
            _isMute = isMute;
        }

        public void stopSound()
        {
            _audioSource.Stop();
        }

        public bool isPlayingSound()
        {
            return _audioSource.isPlaying;
        }

        /// <summary>
        /// Pauses when the pause window opens. When it closes, the handler re-reads the remembered
        /// entry's volume with the current global effects volume, so changes made while paused
        /// apply, and then unpauses.
        /// </summary>
        private void pauseMenuActions(bool pauseWindowOpen)
        {
            if (_currentSoundIndex == -1)
                return;

            if (!_stopSoundPause)
                return;

            if (pauseWindowOpen)
            {
                _audioSource.Pause();
            }
            else
            {
                // The remembered index can point past the end if entries were removed since it was
                // recorded.
                if (_currentSoundIndex > _soundData.Count - 1 )
                    return ;
                _audioSource.volume = _soundData[_currentSoundIndex].audioClipData.volume * SoundController.Instance.volEffect;
                _audioSource.UnPause();
            }
        }

        [Serializable]
        public class WordEntitySoundData
        {
            public WordEntityState state;
            public int substate;
            public bool playOnEvent;
            public AudioClipData audioClipData;

            public WordEntitySoundData() { }

            /// <summary>
            /// Builds an entry at full volume with no delay.
            /// </summary>
            public WordEntitySoundData(WordEntityState st, int sst, bool onEvent, AudioClip clip, bool loop)
            {
                state = st;
                substate = sst;
                playOnEvent = onEvent;
                audioClipData = new AudioClipData(clip, 1f, 0f, loop);
            }
        }

        public void addElementToSoundList()
        {
            _soundData.Add(new WordEntitySoundData());
        }

        /// <summary>
        /// Rejects an index at or past Count, and any negative index, with a logged error and no
        /// change.
        /// </summary>
        public void removeElementToSoundList(int index)
        {
            if (_soundData.Count <= index)
            {
                Debug.LogError("Error en WordEntitySounds.deleteElementToSoundList: el indice a borrar es mayor al numero de elementos de la lista.");
                return; 
            }
            if (index < 0)
            {
                Debug.LogError("Error en WordEntitySounds.deleteElementToSoundList: el indice no puede ser menor a 0.");
                return;
            }
            _soundData.RemoveAt(index);
        }

        /// <summary>
        /// Orders entries by state, then by substate, both ascending. List.Sort is not stable, so
        /// entries with equal keys may swap places.
        /// </summary>
        public void sortListElements()
        {
            _soundData.Sort((WordEntitySoundData data1, WordEntitySoundData data2) =>
            {
                if (data1.state > data2.state)
                    return 1;
                else if (data1.state < data2.state)
                    return -1;
                else
                {
                    if (data1.substate > data2.substate)
                        return 1;
                    else if (data1.substate < data2.substate)
                        return -1;
                    return 0;
                }
            });
        }

        /// <summary>
        /// Has no bounds check, so an out-of-range index throws.
        /// </summary>
        public WordEntitySoundData getListAudios(int index)
        {
            return _soundData[index];
        }
    
        public bool stopSoundPause { get { return _stopSoundPause; } set { _stopSoundPause = value; } }
    }
}
