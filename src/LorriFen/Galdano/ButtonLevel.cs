/*
 * Backs one level-select button. `init` stores a build index, writes that index into the first
 * child's `Text` and sets whether the button is interactable. While the button is interactable and
 * is the EventSystem's selected object, `Update` passes `OnSubmit` as the callback for the Start
 * action, and `OnSubmit` loads the scene with the stored build index.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using UnityEngine.EventSystems;

namespace LorriFen.Galdano
{
	public class ButtonLevel : MonoBehaviour {

		private int _sceneId;

		private Control _control;

		private Button _button;

		private string _sceneName;

		void Start () {
			_control = new Control ();
		}

		public void init(int idTemp, string name, bool isInteractable) {
			_sceneId = idTemp;
			_sceneName = name;
			_button = GetComponent<Button> ();
			_button.transform.GetChild (0).GetComponent<Text> ().text = _sceneId.ToString ();
			_button.interactable = isInteractable;
		}

		void Update () {
			// `_button` is only assigned in `init`, so `init` has to run before this object's
			// first `Update`.
			if (_button.interactable && EventSystem.current.currentSelectedGameObject == this.gameObject) {
				_control.detectButtonDown (RewiredActions.Start, (name) => OnSubmit (name), false);
			}
		}

		public void OnSelectButton(){

		}

		public void OnSubmit(string name){
			GameController.skipStartTown = false;
			GlobalValues.set (ConstValues.USE_INFO_SAVED, false);
			SceneManager.LoadScene (_sceneId);
		}
	}
}
