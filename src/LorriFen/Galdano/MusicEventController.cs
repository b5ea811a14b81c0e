/*
 * Maps event names to clips on two channels: music plays on the main camera's AudioSource, and
 * ambience on the assigned audioSourceAmbient. A change looks up the first entry whose name
 * matches. It only logs when the name is missing or the clip is null, and it restarts looping
 * playback only when the clip differs from the one loaded.
 */
using System.Collections.Generic;
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano{
	[System.Serializable]
	public class musicDataTown{
		public string nameEvent;
		public AudioClip clipEvent;
	}

	[System.Serializable]
	public class musicAmbientTown{
		public string nameEvent;
		public AudioClip clipEvent;
	}

	public class MusicEventController : MonoBehaviour {

		public List<musicDataTown>  musicTown;

		public List<musicAmbientTown>  musicAmbient;

		private AudioSource _audioSource;
		/// <summary>
		/// Assigned in the inspector; unlike _audioSource, it is not looked up in Awake.
		/// </summary>
		public AudioSource audioSourceAmbient;


		void Awake () {
			_audioSource = Camera.main.GetComponent<AudioSource> ();
		}

		/// <summary>
		/// For example, if musicTown holds entries named day and night, the event night gives index
		/// 1. If that clip is already on the source, the current playback continues untouched.
		/// </summary>
		public void changeMusic(string nameEvent){
			int index = getIndexClip (nameEvent);
			if (index >= 0) {
				if (musicTown [index].clipEvent != null) {
					if (_audioSource.clip != musicTown [index].clipEvent) {
						_audioSource.clip = musicTown [index].clipEvent;
						_audioSource.loop = true;
						_audioSource.Play ();
					}
				} else {
					Debug.Log ("<color=red>El clip del evento esta nulo </color>");
				}
			} else {
				Debug.Log ("<color=red>Esta llamando un evento que no existe </color>");
			}
		
		}
		/// <summary>
		/// A linear search that returns the first match, or -1 when the name is absent or the list
		/// is empty.
		/// </summary>
		private int getIndexClip(string nameEvent){
			for (int a = 0; a < musicTown.Count ; a++) {
				if (musicTown [a].nameEvent == nameEvent) {
					return a;
				}
			}
			return -1;
		}

		public void changeAmbient(string nameEvent){
			int index = getIndexClipAmbient (nameEvent);
			if (index >= 0) {
				if (musicAmbient [index].clipEvent != null) {
					if (audioSourceAmbient.clip != musicAmbient [index].clipEvent) {
						audioSourceAmbient.clip = musicAmbient [index].clipEvent;
						audioSourceAmbient.loop = true;
						audioSourceAmbient.Play ();
					}
				} else {
					Debug.Log ("<color=red>El clip del evento esta nulo </color>");
				}
			} else {
				Debug.Log ("<color=red>Esta llamando un evento que no existe </color>");
			}

		}
		/// <summary>
		/// Same search as getIndexClip, run over musicAmbient.
		/// </summary>
		private int getIndexClipAmbient(string nameEvent){
			for (int a = 0; a < musicAmbient.Count ; a++) {
				if (musicAmbient [a].nameEvent == nameEvent) {
					return a;
				}
			}
			return -1;
		}


	}
}
