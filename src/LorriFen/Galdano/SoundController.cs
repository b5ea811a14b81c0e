/*
 * Holds the shared music and effect volumes, levels and mute text in one lazily created instance,
 * which IndependentSound reads to scale its AudioSource volume.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class SoundController
    {
        static SoundController instance;

        public float volMusic;
        public float volEffect;
        public int musicLevel;
        public int effectLevel;
        public string mute = "OFF";
        
        public static SoundController Instance
        {
            get
            {
                // The first access creates the instance, with volumes left at 0 until something
                // assigns them.
                if (instance == null)
                {
                    instance = new SoundController();
                }
                else
                {

                }
                return instance;
            }
        }
    }
}
