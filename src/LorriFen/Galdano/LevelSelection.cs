/*
 * Builds the level-select menu. `Start` hides every child `ButtonLevel`, then reuses the first N
 * as buttons for the N scenes in build settings, each loading its own build index, and selects the
 * first button through `SelectOnInput`. Re-enabling the menu reruns this setup. While `_isInit` is
 * set, the BackFromMenu action shows `mainPanel`, hides this menu's parent and destroys
 * `GameController.instance`.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using UnityEngine.EventSystems;

namespace LorriFen.Galdano
{
	public class LevelSelection : MonoBehaviour {

		public List<int> scenes;

		public GameObject levelButton;

		private List<QuestScene> qS;
		private Control _control;

		public GameObject mainPanel;

		private bool _isInit = false;
		private bool _hasStarted = false;

		void Awake () {
			_control = new Control ();
			_control.printCategory ();
		}

		void Start () {
			_isInit = true;
			_hasStarted = true;
			int scenesCount = SceneManager.sceneCountInBuildSettings;
			ButtonLevel[] buttons = GetComponentsInChildren<ButtonLevel> ();

			Debug.Log ("Amount : " + scenesCount);

			foreach (ButtonLevel but in buttons) {
				but.gameObject.SetActive (false);
			
			}

			// Needs at least `sceneCountInBuildSettings` `ButtonLevel` children. Button i loads
			// build index i and receives that scene's file name without its extension.
			for (int i = 0; i < scenesCount; i++) {
				
				GameObject tempButton = buttons[i].gameObject;
				tempButton.transform.parent = transform;
				tempButton.transform.localScale = Vector3.one;
				buttons[i].init (i, System.IO.Path.GetFileNameWithoutExtension (SceneUtility.GetScenePathByBuildIndex (i)), true);

				buttons [i].gameObject.SetActive (true);
			}

			GetComponent<SelectOnInput> ().selectFirstButton ();

			Debug.Log("Selected 1: " + GetComponent<SelectOnInput>().selectedObject.name);
			Debug.Log("Selected 2: " + EventSystem.current.currentSelectedGameObject);
		}

		/// <summary>
		/// The first OnEnable comes before Start while _hasStarted is still false, so the setup does
		/// not run twice.
		/// </summary>
		void OnEnable(){
			if (_hasStarted) {
				Start ();
			}
		}

		void Update(){
			if (_isInit) {
				_control.detectButtonDown (RewiredActions.BackFromMenu, selectButtonMenu, true);
			}
		}

		void selectButtonMenu(string name){
			// Clearing the flag stops the back-action check until `Start` runs again on the next
			// enable.
			_isInit = false;
			
			Debug.Log ("selectButtonMenu: " + name);
			mainPanel.SetActive (true);
			transform.parent.gameObject.SetActive (false);
			Destroy (GameController.instance);
			mainPanel.GetComponentInChildren<SelectOnInput> ().selectFirstButton ();
		}
	}
}
