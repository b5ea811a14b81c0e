/*
 * Shows its GameObject on initialize, then hides it after _timeAfter seconds through Invoke.
 */
using UnityEngine;

public class DisableAfterTime : MonoBehaviour {

    public float _timeAfter;

    public void initialize() {
        gameObject.SetActive(true);

        Invoke("disableAfter", _timeAfter);
    }

    private void disableAfter() {
        gameObject.SetActive(false);
    }

}
