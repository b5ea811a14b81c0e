/*
 * Reveals a reward object and plays its appear sound at the shared effects volume, pausing and
 * resuming that sound with the menu pause event. init must run before callRewardWave to cache the
 * AudioSource and the sound controller.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class WaveReward : MonoBehaviour
    {
        //Componentes y variables
        AudioSource _audioSource;
        WordsLevel _level;

        SoundController _soundControllerGeneral;

        //Audio de la recompensa
        public AudioClip soundAppear;
        public GameObject objectToAppear;

        public void init()
        {
            _level = GetComponent<Word>().level;
            _audioSource = GetComponent<AudioSource>();

            _soundControllerGeneral = SoundController.Instance;
        }

        //LLamar a esta función cuando hayan matado a todos los enemigos y aparezcan las rocas (palabra A, B y C)
        public void callRewardWave()
        {
            // The object is shown even if init has not run; in that case the sound is skipped
            // because the cached source is still null.
            objectToAppear.SetActive(true);

            if (_audioSource != null && _audioSource != null) {
                _audioSource.clip = soundAppear;
                _audioSource.volume = _soundControllerGeneral.volEffect;
                _audioSource.Play();
            }
        }

        private void OnEnable()
        {
            MenuActions.PauseEvent += changeVolume;
        }

        private void OnDisable()
        {
            MenuActions.PauseEvent -= changeVolume;
        }

        private void changeVolume(bool enter)
        {
            if (_audioSource == null)
            {
                return;
            }

            if (enter)
            {
                _audioSource.Pause();
            }
            else
            {
                _audioSource.UnPause();
                // The volume is read again on resume, so effect-volume changes made while paused
                // take effect.
                _audioSource.volume = _soundControllerGeneral.volEffect;
            }
        }
    }
}
