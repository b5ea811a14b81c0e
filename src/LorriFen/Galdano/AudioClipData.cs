/*
 * Holds serializable settings for playing one clip: the clip, a volume, a start delay and a loop
 * flag, which WordEntitySounds copies onto its AudioSource. The parameterless constructor defaults
 * to full volume, no delay and no loop. The Range attribute only limits the Inspector slider, so
 * the four-argument constructor and the volume setter accept any value. Volume is the only setting
 * that can change after construction.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
    [Serializable]
    public class AudioClipData
    {
        [SerializeField]
        private AudioClip _audioClip;

        [SerializeField]
        [Range(0f, 1f)]
        private float _volume;

        [SerializeField]
        private float _delay;

        [SerializeField]
        private bool _loop;

        public AudioClipData()
        {
            _volume = 1f;
            _delay = 0f;
            _loop = false;
        }

        public AudioClipData(AudioClip musicClip, float volume, float delay, bool loop)
        {
            _audioClip = musicClip;
            _volume = volume;
            _delay = delay;
            _loop = loop;
        }

        /// <summary>
        /// Writes each setting to the Unity console on its own line.
        /// </summary>
        public void printInfo()
        {
            Debug.Log("----- Audio Setup -----");
            Debug.Log("audioClip: " + _audioClip);
            Debug.Log("volume: " + _volume);
            Debug.Log("delay: " + _delay);
            Debug.Log("loop: " + _loop);
        }

        public AudioClip clip
        {
            get { return _audioClip; }
        }

        public float volume
        {
            get { return _volume; }
            set { _volume = value; }
        }

        public float delay
        {
            get { return _delay; }
        }

        public bool loop
        {
            get { return _loop; }
        }
    }
}
