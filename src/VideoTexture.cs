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

	void showVideo()
	{
	}

	void canChange()
	{
		_canChange = true;
	}

	void Update ()
	{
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
