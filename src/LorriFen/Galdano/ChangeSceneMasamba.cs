/*
 * Shows seated Masamba eating and moves the player to another scene. activeObject hides the
 * pushing and moving objects and shows the seated Masamba and the door. Any Player-tagged collider
 * entering the trigger starts the fade to nextScene. The seated Animator replays "Masamba_eating"
 * at Start and on each later enable.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
    public class ChangeSceneMasamba : MonoBehaviour {

		private Animator _animMasamba;

		public GameObject jelenaPush;
		public GameObject masambaMove;
		public GameObject masambaSit;
		public GameObject door;
		public FadePlaceHolder fadePlaceHolder;

		public string nextScene;

		// Use this for initialization
		void Start () {
			// The Animator is cached only when masambaSit is assigned; OnEnable's null check
			// covers both that case and the first enable before Start.
			if(masambaSit != null){

				_animMasamba = masambaSit.GetComponentInChildren<Animator>();

				_animMasamba.Play("Masamba_eating");

			}
		}
		
		public void activeObject(){

			jelenaPush.SetActive(false);
			masambaMove.SetActive(false);
			masambaSit.SetActive(true);
			door.SetActive(true);


		}

		void OnTriggerEnter2D(Collider2D collider){
			if(collider.tag == "Player"){
				fadePlaceHolder.showChangeSceneFade(nextScene);
			}
		}

		void OnEnable () {
		
			if(_animMasamba != null){

				_animMasamba.Play("Masamba_eating");

			}
			
		}

	
	}
}
