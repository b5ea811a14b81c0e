/*
 * Plays the game's opening sequence. It starts a camera fade, hides every story panel, then fades
 * the panels in and out one after another through iTween completion callbacks. Meanwhile the
 * "Start" scene loads in the background with activation held back. After the panel at index 4 has
 * shown, it waits 10 s, starts a closing fade and 2 s later releases the preloaded scene. Any key
 * press releases it at once. A coroutine raises the global listener volume alongside.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Intro : MonoBehaviour
	{
		public Camera 		cam;
		private int 		_index;
		public Story[] 		stories;
		private Fade 		_fade;
		public float 		transitionTime = 1f;
		private AsyncOperation asyn;
		private Control		_control;
		private List<Vector2> _resolutions;
		private int			_countResolutionTry;
		public GameObject blackWin;
		void Start ()
		{
			init();

			// The intro music volume is forced to 0.8 only when there is no user object; otherwise
			// the AudioSource keeps its current volume.
			if(GameController.instance.userEvent == null || GameController.instance.userEvent.userObj == null)
			{
				Debug.Log("seteo default sonido del intro al no tener un user");
				Camera.main.GetComponent<AudioSource>().volume = 0.8f;
			}

			StartCoroutine("transitionMusic");
		}

		/// <summary>
		/// Mutes the global AudioListener and starts the music one second later. It then raises the
		/// listener volume by 0.25 per second of frame time until it reaches 0.9, which takes about
		/// 3.6 s at around 60 frames per second.
		/// </summary>
		IEnumerator transitionMusic()
		{
			yield return new WaitForSeconds(0.01667f);

			AudioListener.volume = 0;

			Camera.main.GetComponent<AudioSource>().PlayDelayed(1);

			while (AudioListener.volume < 0.9f) 
			{
				AudioListener.volume += 0.25f * Time.deltaTime;
				yield return new WaitForSeconds(0.01677f);
			}
		}

		void init()
		{
			Time.timeScale = 1;
			_fade = cam.GetComponent<Fade>();
			_fade.startFade(true, 0.5f, 0f, completeFade);

			// Every panel starts at zero alpha, so the FadeTo calls animate from invisible.
			foreach (var s in stories) 
			{
				hideStories(s.obj);
			}

			_control = new Control();
			_control.setCategory(CategoryControl.Category.Menu);
			_control.printCategory();

			// Starts the chain: panel 0 fades in after its own delay, then iTween sends
			// completeShowing to this object by name.
			var hashTo = iTween.Hash("alpha", 1, "time", 	transitionTime,  "delay", stories[_index].delay, "oncompletetarget", gameObject, "oncomplete", "completeShowing");
			iTween.FadeTo(stories[_index].obj, hashTo);

			// Start loads during the intro but cannot activate until loadStart sets
			// allowSceneActivation.
			asyn = SceneManager.LoadSceneAsync("Start", LoadSceneMode.Single);
			asyn.allowSceneActivation = false;

			Debug.Log("Intro.init");
		}

		void showstories(GameObject storie)
		{
			foreach (var rend in storie.GetComponentsInChildren<SpriteRenderer>()) 
			{
				changeAlphaOne(rend.material);

			}

			changeAlphaOne(storie.GetComponentInChildren<MeshRenderer>().material);

		}

		/// <summary>
		/// Zeroes alpha on every child SpriteRenderer material and on the first child MeshRenderer,
		/// which must exist.
		/// </summary>
		void hideStories(GameObject storie)
		{
			foreach (var rend in storie.GetComponentsInChildren<SpriteRenderer>()) 
			{
				changeAlphaZero(rend.material);
			}

			changeAlphaZero(storie.GetComponentInChildren<MeshRenderer>().material);
		}

		void changeAlphaZero(Material material)
		{
			var tempColor = material.color;
			tempColor.a = 0f;
			material.color = tempColor;
		}

		void changeAlphaOne(Material material)
		{
			var tempColor = material.color;
			tempColor.a = 1f;
			material.color = tempColor;
		}

		void completeFade()
		{
			Debug.Log("Intro.completeFade");
		}

		/// <summary>
		/// Runs after the current panel has faded out. It advances _index and fades the next panel
		/// in with no extra delay, because that panel's delay was already spent before the
		/// fade-out.
		/// </summary>
		void completeHidding()
		{
			Debug.Log("Intro.completeHidding");
			Debug.Log("_index: " + _index);

			_index += 1;
			var hashTo = iTween.Hash("alpha", 1, "time", transitionTime, "oncompletetarget", gameObject, "oncomplete", "completeShowing");
			iTween.FadeTo(stories[_index].obj, hashTo);
		}

		/// <summary>
		/// Runs when panel _index is fully visible and enables its Animator. Example: with
		/// stories[1].delay = 4, panel 0 stays visible 4 s, fades out over 1 s, then panel 1 fades
		/// in.
		/// </summary>
		void completeShowing()
		{
			Debug.Log("Intro.completeShowing");
			Debug.Log("_index: " + _index);

			stories[_index].obj.GetComponentInChildren<Animator>().enabled = true;

			// Index 4 is treated as the last panel, so stories needs at least five entries.
			if (_index == 4) // 5 history points
			{
				Invoke("completeColor", 10);
			}
			else
			{
				int newIndex = _index + 1;
				var hashTo = iTween.Hash("alpha", 0, "time", 1f, "delay", stories[newIndex].delay, "oncompletetarget", gameObject, "oncomplete", "completeHidding");
				iTween.FadeTo(stories[_index].obj, hashTo);
			}
		}

		/// <summary>
		/// The Start scene is activated by a timed Invoke, not by the fade's callback.
		/// </summary>
		void completeColor()
		{
			_fade.startFade(false, 1f, 0f, completeFade);

			Invoke("loadStart", 2);
		}


		void loadStart()
		{
			loadStart(string.Empty);
		}

		/// <summary>
		/// Releases the held-back load; because it was started in Single mode, the intro scene is
		/// replaced when Start activates.
		/// </summary>
		void loadStart(string msg = "")
		{
			asyn.allowSceneActivation = true;
			Debug.Log("Update");
		}

		void Update()
		{
			// Any key skips the intro, except while GameController reports isLogOutStart.
			if (Input.anyKeyDown && !GameController.instance.isLogOutStart) 
			{
				loadStart(string.Empty);
			}
		}

		void OnApplicationQuit()
		{
			// Clears all stored PlayerPrefs when the application quits from this scene.
			PlayerPrefs.DeleteAll();
		}
	}

	/// <summary>
	/// The delay of panel n is waited before panel n-1 fades out, or for panel 0, before it fades
	/// in.
	/// </summary>
	[System.Serializable]
	public class Story
	{
		public GameObject 	obj;
		public float 		delay;
	}
}
