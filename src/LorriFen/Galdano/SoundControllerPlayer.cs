/*
 * Plays the player's sound effects on one AudioSource, choosing clips by string keys that the
 * public properties hand out to callers of changeSound. Volume comes from
 * SoundController.Instance.volEffect, applied in Awake, on enable and when the pause menu closes,
 * and MenuActions.PauseEvent pauses and resumes the source. Each request replaces the current
 * clip, so only one player sound plays at a time.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class SoundControllerPlayer : MonoBehaviour 
    {
        /// <summary>
        /// Keys accepted by changeSound; the read-only properties at the end return them.
        /// </summary>
        private const string SOUNDRUN = "soundRun";
        private const string SOUNDJUMP = "soundJump";
        private const string SOUNDATTACK = "soundAttack";
        private const string SOUNDATTACK2 = "soundAttack2";
        private const string SOUNDATTACK3 = "soundAttack3";
        private const string SOUNDDOWNSTART = "soundDownStart";
        private const string SOUNDDOWNTAKE = "soundDownTake";
        private const string SOUNDDOWNFAILTAKE = "soundDownFailTake";
        private const string SOUNDUSING = "soundUsing";
        private const string SOUNDTHROW = "soundThrow";
        private const string SOUNDDYING = "soundDying";
        private const string SOUNDAPPEAR = "soundAppear";
        private const string SOUNDDAMAGE = "soundDamage";
        private const string SOUNDIDLE = "soundIdle";
        private const string SOUND_WALK_OVER_WORD = "soundWalkOverWord";

        /// <summary>
        /// Fetched in Awake; changeSound fetches it again if it is still null.
        /// </summary>
        private AudioSource _audioComponet;
        private SoundController _soundController;

        public AudioClip audioRun;
        public AudioClip audioJump;
        public AudioClip audioAttack;
        public AudioClip audioAttack2;
        public AudioClip audioAttack3;
        public AudioClip audioDownStart;
        public AudioClip audioDownTake;
        public AudioClip audioDownFailTake;
        public AudioClip audioUsing;
        public AudioClip audioThrow;
        public AudioClip audioDying;
        public AudioClip audioAppear;
        public AudioClip audioDamage;
        public AudioClip audioIdle;
        public AudioClip audioWalkOverWord;

        /// <summary>
        /// _soundController is assigned before the early return for a missing AudioSource, so it is
        /// set whichever way Awake exits.
        /// </summary>
        private void Awake()
        {
            if (_audioComponet == null)
            {
                _audioComponet = GetComponent<AudioSource>();
            }

            _soundController = SoundController.Instance;

            if (_audioComponet == null)
            {
                return;
            }

            // Resumes a source left paused and applies the current effects volume.
            _audioComponet.UnPause();
            _audioComponet.volume = _soundController.volEffect;
        }

        void Update () 
        {
            
        }

        /// <summary>
        /// Subscribes on each enable and unsubscribes on disable, so a disabled player ignores
        /// pause events; Awake has already set _soundController.
        /// </summary>
        private void OnEnable()
        {
            MenuActions.PauseEvent += changeVolume;

            if (_audioComponet == null)
            {
                return;
            }

            _audioComponet.UnPause();
            _audioComponet.volume = _soundController.volEffect;
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= changeVolume;
        }

        /// <summary>
        /// Removing the handler a second time is harmless, because removing a delegate that is not
        /// subscribed leaves the event unchanged.
        /// </summary>
        private void OnDestroy()
        {
            Debug.Log("<color=red>SoundControllerPlayer OnDestroy </color>");
            MenuActions.PauseEvent -= changeVolume;
        }

        /// <summary>
        /// enter true pauses. false resumes and re-reads volEffect, which picks up menu changes and
        /// replaces any volume set by playAudioClip.
        /// </summary>
        private void changeVolume(bool enter)
        {
            if (_audioComponet == null)
            {
                return;
            }

            if (enter)
            {
                _audioComponet.Pause();
            }
            else
            {
                _audioComponet.UnPause();
                _audioComponet.volume = _soundController.volEffect;
                Debug.Log("Player Sound: " + _audioComponet.volume);
            }
        }

        /// <summary>
        /// Switches the source to the clip for the key and restarts it. Every clip plays once
        /// except idle, which loops.
        /// </summary>
        public void changeSound(string sound)
        {
            if (_audioComponet == null)
            {
                _audioComponet = GetComponent<AudioSource>();
            }

            switch (sound)
            { 
                case SOUNDRUN:
                    // Run and idle are not restarted while their own clip is playing, so callers
                    // can request them every frame without the sound stuttering.
                    if (_audioComponet.isPlaying && _audioComponet.clip == audioRun)
                    {
                        return;
                    }
                    _audioComponet.clip = audioRun;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDJUMP:
                    _audioComponet.clip = audioJump;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDATTACK:
                    _audioComponet.clip = audioAttack;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDATTACK2:
                    _audioComponet.clip = audioAttack2;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDATTACK3:
                    _audioComponet.clip = audioAttack3;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDDOWNSTART:
                    _audioComponet.clip = audioDownStart;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDDOWNTAKE:
                    _audioComponet.clip = audioDownTake;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDDOWNFAILTAKE:
                    _audioComponet.clip = audioDownFailTake;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDUSING:
                    _audioComponet.clip = audioUsing;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDTHROW:
                    _audioComponet.clip = audioThrow;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDDYING:
                    _audioComponet.clip = audioDying;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDAPPEAR:
                    _audioComponet.clip = audioAppear;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDDAMAGE:
                    _audioComponet.clip = audioDamage;
                    _audioComponet.loop = false;
                    _audioComponet.Play();
                    break;
                case SOUNDIDLE:
                    if (_audioComponet.isPlaying && _audioComponet.clip == audioIdle)
                    {
                        return;
                    }
                    Debug.Log("<color=red>sound idle</color>");
                    _audioComponet.clip = audioIdle;
                    _audioComponet.loop = true;
                    _audioComponet.Play();
                    break;
                // Accepted key that plays nothing and leaves the current clip alone.
                case SOUND_WALK_OVER_WORD:

                    break;
                // Any unknown key clears the clip.
                default:
                    _audioComponet.clip = null;
                    break;
            }

        }

        /// <summary>
        /// A null clip is ignored. The volume is used as given, not scaled by volEffect, and stays
        /// until the next enable or pause close. Unlike changeSound, this method does not fetch a
        /// missing AudioSource.
        /// </summary>
        public void playAudioClip(AudioClip clip, float volume)
        {
            if (clip == null)
            {
                return;
            }

            _audioComponet.clip = clip;
            _audioComponet.volume = volume;
            _audioComponet.Play();
        }

        /// <summary>
        /// Exposes the keys so other code can call changeSound without repeating the literals.
        /// </summary>
        public string soundRun
        {
            get { return SOUNDRUN; }
        }

        public string soundJump
        {
            get { return SOUNDJUMP; }
        }

        public string soundAttack
        {
            get { return SOUNDATTACK; }
        }

        public string soundAttack2
        {
            get { return SOUNDATTACK2; }
        }

        public string soundAttack3
        {
            get { return SOUNDATTACK3; }
        }
        public string soundDownStart
        {
            get { return SOUNDDOWNSTART; }
        }
        public string soundDownTake
        {
            get { return SOUNDDOWNTAKE; }
        }
        public string soundDownFailTake
        {
            get { return SOUNDDOWNFAILTAKE; }
        }

        public string soundUsing
        {
            get { return SOUNDUSING; }
        }

        public string soundWalkOverWord
        {
            get { return SOUND_WALK_OVER_WORD; }
        }

        public string soundThrow
        {
            get { return SOUNDTHROW; }
        }

        public string soundDying
        {
            get { return SOUNDDYING; }
        }

        public string soundAppear
        {
            get { return SOUNDAPPEAR; }
        }

        public string soundDamage
        {
            get { return SOUNDDAMAGE; }
        }

        public string soundIdle
        {
            get { return SOUNDIDLE; }
        }
    }
}
