/*
 * Polls a Control instance every frame for four button numbers. Two of them switch the control
 * category between Default and Menu, and all four log which handler fired.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using LorriFen.Galdano;

public class PauseTest : MonoBehaviour {

    Control _control;
    // Use this for initialization
    void Start () {
        _control = new Control();
    }
	
	// Update is called once per frame
	void Update () {
        // detectButtonDown is called again every frame and is given a handler that receives a
        // string message.
        _control.detectButtonDown(19, changeToIngame);
        _control.detectButtonDown(2, changeToMenu);
        _control.detectButtonDown(8, checkIngame);
        _control.detectButtonDown(14, checkMenu);
    }

    void checkMenu(string message)
    {
        Debug.Log("checkMenu");
    }

    void checkIngame(string message)
    {
        Debug.Log("checkIngame");
    }

    void changeToIngame(string message)
    {
        Debug.Log("changeToIngame");
        // Switching category here affects which buttons the same Control reports on later frames.
        _control.setCategory(CategoryControl.Category.Default);
    }

    void changeToMenu(string message)
    {
        Debug.Log("changeToMenu");
        _control.setCategory(CategoryControl.Category.Menu);
    }
}
