/*
 * Plays an entity's sounds from an inspector-edited list of EntitySoundData entries, each keyed by
 * an EntitySoundState, a substate number and an event-only flag. play and playSoundByEvent filter
 * that list into _soundTemp, pick one match at random and set up the single AudioSource with its
 * clip, loop flag and delay. The volume is the entry's volume scaled by
 * SoundController.Instance.volEffect. The chosen entry's position is kept so the pause handler can
 * reapply its volume, and the add, remove and sort methods edit the list.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

namespace LorriFen.Galdano
{
    public class SoundControllerSpecialEntity : MonoBehaviour 
    {        
        /// <summary>
        /// One configurable sound: state and substate select it, and playOnEvent decides whether
        /// play or playSoundByEvent may pick it. audioClipData supplies clip, volume, delay and
        /// loop to the play methods.
        /// </summary>
        [Serializable]
        public class EntitySoundData
        {
            public SoundControllerSpecialEntity.EntitySoundState state;
            public int substate;
            public bool playOnEvent;
            public AudioClipData audioClipData;

            /// <summary>
            /// Blank entry, created by addElementToSoundList.
            /// </summary>
            public EntitySoundData()
            {
            }

            public EntitySoundData(SoundControllerSpecialEntity.EntitySoundState st, int sst, bool onEvent, AudioClip clip, bool loop)
            {
                state = st;
                substate = sst;
                playOnEvent = onEvent;
                audioClipData = new AudioClipData(clip, 1, 0, loop);
            }
        }

        protected AudioSource _audioSource;
        /// <summary>
        /// Scratch list of matches, cleared and refilled by each play call.
        /// </summary>
        protected List<EntitySoundData> _soundTemp;
        protected int _tempSoundIndex;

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

        /// <summary>
        /// Entries searched by the play methods; when several share the same key, one is chosen at
        /// random.
        /// </summary>
        [SerializeField]
        private List<EntitySoundData> _soundData;

        /// <summary>
        /// Index into _soundData of the last entry started, or -1 when the last play call found no
        /// match.
        /// </summary>
        private int _currentSoundIndex;

        /// <summary>
        /// sortListElements orders entries by these numeric values.
        /// </summary>
        public enum EntitySoundState
        {
            NONE = 0,
            APPEAR = 1,
            IDLE = 2,
            RUN = 3,
            TURN = 4,
            ATTACK = 5,
            WAIT = 6,
            HURT = 7,
            DYING = 8,
            DEAD = 9,
            JUMPING = 10,
            FALLING = 11,
            LANDING = 12,
            USE_START = 13,
            USE_COMPLETED = 14,
            USE_FAILED = 15,
            TELEPORT = 16
        }

        private void Awake()
        {
            // Fetched once; every play path and the pause handler assume the AudioSource exists.
            _audioSource = GetComponent<AudioSource>();
            _soundTemp = new List<EntitySoundData>();
        }

        private void OnEnable()
        {
            // Drops any clip left over from before the component was disabled.
            _audioSource.clip = null;
            MenuActions.PauseEvent += pauseMenuActions;
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= pauseMenuActions;
        }

        /// <summary>
        /// Considers entries with exactly this state and substate that are not event-only.
        /// Random.Range on ints excludes the upper bound, so with three matches the pick is 0, 1 or
        /// 2. Volume 0.5 with volEffect 0.8 plays at 0.4, after the entry's delay. With no match
        /// the source is left untouched.
        /// </summary>
        public void play(EntitySoundState state, int substate = 0)
        {
            if (_soundData == null)
            {
                return;
            }

            Debug.Log("<color=blue>Entro a play del sonido con estado: </color>" + state);
            _soundTemp.Clear();
            for (int a = 0; a < _soundData.Count; a ++)
            {
                Debug.Log("<color=blue>Entro a play en el for: </color>" + state + "    " + substate);
                if (_soundData[a].state == state && _soundData[a].substate == substate && !_soundData[a].playOnEvent)
                {
                    Debug.Log("<color=blue>Entro a play en el for if: </color>" + state);
                    _soundTemp.Add(_soundData[a]);
                }
            }

            if (_soundTemp.Count > 0)
            {
                Debug.Log("<color=blue>hizo sonar el estado </color>" + state);
                _tempSoundIndex = UnityEngine.Random.Range(0, _soundTemp.Count);
                _audioSource.clip = _soundTemp[_tempSoundIndex].audioClipData.clip;
                _audioSource.volume = _soundTemp[_tempSoundIndex].audioClipData.volume * SoundController.Instance.volEffect;
                _audioSource.loop = _soundTemp[_tempSoundIndex].audioClipData.loop;
                _audioSource.PlayDelayed(_soundTemp[_tempSoundIndex].audioClipData.delay);

                // EntitySoundData defines no Equals, so IndexOf finds this exact object's
                // position.
                _currentSoundIndex = _soundData.IndexOf(_soundTemp[_tempSoundIndex]);
            }
            else
            {
                _currentSoundIndex = -1;
            }
        }

        /// <summary>
        /// Same selection restricted to event-only entries, matching on state alone, so any
        /// substate qualifies.
        /// </summary>
        public void playSoundByEvent(EntitySoundState state)
        {
            if (_soundData == null)
            {
                return;
            }

            Debug.Log("<color=blue>Entro a play del playSoundByEvent</color>");
            _soundTemp.Clear();
            for (int a = 0; a < _soundData.Count; a++)
            {
                if (_soundData[a].state == state && _soundData[a].playOnEvent)
                {
                    _soundTemp.Add(_soundData[a]);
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

        public bool isPlayingSound()
        {
            return _audioSource.isPlaying;
        }

        /// <summary>
        /// Ignored after a play call that found nothing. Closing the menu resumes with the entry
        /// volume multiplied by the current volEffect, so volume changes made in the menu apply.
        /// </summary>
        private void pauseMenuActions(bool pauseWindowOpen)
        {
            if (_currentSoundIndex == -1)
            {
                return;
            }

            if (pauseWindowOpen)
            {
                _audioSource.Pause();
            }
            else
            {
                Debug.Log("nombre----> " + gameObject.name + " current soudn index " + _currentSoundIndex);

                // Guards against the list having shrunk since the index was recorded.
                if (_currentSoundIndex > _soundData.Count - 1)
                {
                    return;
                }
                _audioSource.volume = _soundData[_currentSoundIndex].audioClipData.volume * SoundController.Instance.volEffect;
                _audioSource.UnPause();
            }
        }

        public void addElementToSoundList()
        {
            _soundData.Add(new EntitySoundData());
        }

        /// <summary>
        /// Indices past the end or below zero are logged as errors instead of throwing.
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
        /// Orders by state value, then by substate; ties compare equal, and List.Sort does not keep
        /// their original order.
        /// </summary>
        public void sortListElements()
        {
            _soundData.Sort((EntitySoundData data1, EntitySoundData data2) =>
            {
                if (data1.state > data2.state)
                {
                    return 1;
                }
                if (data1.state < data2.state)
                {
                    return -1;
                }

                if (data1.substate > data2.substate)
                {
                    return 1;
                }
                if (data1.substate < data2.substate)
                {
                    return -1;
                }

                return 0;
            });
        }
    }
}
