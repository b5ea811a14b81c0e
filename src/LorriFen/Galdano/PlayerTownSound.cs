/*
 * Switches the attached AudioSource between a looping sleep clip and a one-shot get-up clip, keyed
 * by the two strings exposed through the read-only properties; any other string leaves playback
 * unchanged.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class PlayerTownSound : MonoBehaviour {

		private string SOUNDSLEEP = "soundSleep";
		private string SOUNDGETUP = "soundGetUp";
		public AudioClip sleep;
		public AudioClip getUp;
		public string SOUNDSLEEPGET{
			get { return SOUNDSLEEP; }
		}
		public string SOUNDGETUPGET{
			get { return SOUNDGETUP; }
		}
		public void changeSound(string sound){
			if (sound == SOUNDSLEEP) {
				this.GetComponent<AudioSource> ().clip = sleep;
				this.GetComponent<AudioSource> ().loop = true;
				this.GetComponent<AudioSource> ().Play ();
			}else if(sound == SOUNDGETUP){
				this.GetComponent<AudioSource> ().clip = getUp;
				this.GetComponent<AudioSource> ().loop = false;
				this.GetComponent<AudioSource> ().Play ();
			}
		}
	}
}
