/*
 * Keeps axis navigation working on a menu. The default object is selected on start, and again on
 * the first axis input after the menu was disabled. Axis input also turns the selected button's
 * first child Text yellow.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class SelectOnInput : MonoBehaviour
{
	public EventSystem eventSystem;
    public GameObject selectedObject; // Default selected game object

	LorriFen.Galdano.Control _control;
	bool buttonSelected;
	private void Start()
	{
		_control = new LorriFen.Galdano.Control();
		EventSystem.current.SetSelectedGameObject(selectedObject);
		buttonSelected = true;
	}

	public void selectFirstButton()
	{
		EventSystem.current.SetSelectedGameObject(selectedObject);
		buttonSelected = true;
	}

	private void Update()
	{
		if (_control.detectAxis(40, false) != 0 && !buttonSelected)
		{
			Debug.Log("Axis Vertical: " + (EventSystem.current.currentSelectedGameObject != null ? EventSystem.current.currentSelectedGameObject.name : "none"));
			EventSystem.current.SetSelectedGameObject(selectedObject);
			buttonSelected = true;
		}

        if (_control.detectAxis(40, false) != 0 && EventSystem.current.currentSelectedGameObject != null)
        {
            // The selected object's first child must carry a Text component.
            EventSystem.current.currentSelectedGameObject.transform.GetChild(0).GetComponent<Text>().color = Color.yellow;
        }
	}

	private void OnDisable()
	{
		// Clearing the flag makes the next axis input after re-enabling restore the default
		// selection.
		buttonSelected = false;
	}
}
