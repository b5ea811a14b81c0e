using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(AudioSource))]
public class VideoTexture : MonoBehaviour 
{
	private AudioSource _audio;
	private bool 		_canChange;
	private bool 		_changed;

	public Image imageThank;

	// Use this for initialization
	void Start ()
	{
		// The thank-you image is shown at the start, and showVideo runs 3 seconds later.
		imageThank.gameObject.SetActive(true);
		Invoke("showVideo", 3);
	}

	/// <summary>
	/// Plays the video's sound; from then on the scene may change.
	/// </summary>
	void showVideo()
	{
		_audio = GetComponent<AudioSource>();
		_audio.Play();
		canChange();
	}

	void canChange()
	{
		_canChange = true;
	}

	/// <summary>
	/// Once the sound has ended, it is stopped and the fade back to Start runs, only once.
	/// </summary>
	void Update ()
	{
		if (_canChange && !_changed && !_audio.isPlaying)
		{
			_changed = true;
			changeScene();
			fade();
		}
	}

	/// <summary>
	/// When the 3 second fade to black finishes, the "Start" scene is loaded.
	/// </summary>
	void fade()
	{
		Camera.main.GetComponent<LorriFen.Galdano.Fade>().startFade(false, 3, 0, loadLevel);
	}

	void changeScene()
	{
		_audio.Stop();
	}

	void loadLevel()
	{
		Application.LoadLevel("Start");
	}
}
