using UnityEngine;
using UnityEngine.SceneManagement;

using LorriFen.Galdano;

/// <summary>
/// Has no behaviour; attaching it does nothing.
/// </summary>
public class TestEscapeToMainMenu : MonoBehaviour {

	// Update is called once per frame
	void Update () {
    }
}
