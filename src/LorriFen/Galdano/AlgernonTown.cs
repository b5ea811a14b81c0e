/*
 * Plays the Algernon book animation on a child Animator, then has the main camera's Fade run a 2.5
 * s fade with changeScene as its callback, which shows tempMsg and starts loading the dragon stage
 * scene asynchronously.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
	public class AlgernonTown : MonoBehaviour
	{

		private Animator _anim;
		private Player _playerComponet;
		private Fade _fadeComponent;
		public GameObject tempMsg;

		void Start ()
		{
			_playerComponet=FindObjectOfType<Player>();
			_fadeComponent = Camera.main.GetComponent<Fade>();
			_anim=GetComponentInChildren<Animator>();

		}

		public void finalTown ()
		{
			_anim.Play("Algernon_book");
			_fadeComponent.startFade (false, 2.5f, 2f, changeScene);
		}

		void finalFade(){
			_fadeComponent.startFade (false, 5f, 0.1f, changeScene);
		}

		void changeScene ()
		{
			tempMsg.SetActive(true);
            SceneManager.LoadSceneAsync ("WordStage_4_Algernon_Dragon");
		}




	}
}
