/*
 * Keeps an on-screen clock of time since start that survives scene loads. Each frame the
 * rounded-up seconds are split into hours, minutes and seconds, and OnGUI draws them.
 */
using UnityEngine;

public class TestingConsole : MonoBehaviour {

    Rect _boxRect;
    int _hours = 0;
    int _minutes = 0;
    int _seconds = 0;
    int _totalSeconds = 0;

    private void Awake()
    {
        DontDestroyOnLoad(gameObject);

        _boxRect= new Rect(0,0,100,100);

    }
	
	void Update()
	{
		// Example: Time.time 3725.2 rounds up to 3726, giving 1 hour, 2 minutes and 6 seconds,
		// shown unpadded as 1:2:6.
		_totalSeconds = Mathf.CeilToInt( Time.time);
		_seconds = ((Mathf.RoundToInt((float)_totalSeconds) % 60));
		_minutes = Mathf.FloorToInt( (_totalSeconds/60)%60);


		_hours = Mathf.FloorToInt( _totalSeconds / 3600);
	}
	 
	void OnGUI()
	{
        GUI.Box(_boxRect, string.Empty);
		GUILayout.Label("Time:  " + _hours + ":" + _minutes + ":" + _seconds);
		GUILayout.Label("ts:  " + _totalSeconds);

    }
}
