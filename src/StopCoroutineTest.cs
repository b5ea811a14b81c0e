/*
 * Starts two coroutines that log time and deltaTime in a loop, one resuming at the end of each
 * frame and one after waits of 1/60 s, so their timing can be compared. It logs every frame, and
 * pressing A runs a blocking counter on the calling thread.
 */
using System.Collections;
using System.Collections.Generic;
using System.Threading;
using UnityEngine;
using LorriFen.Galdano;

public class StopCoroutineTest : MonoBehaviour {

    private bool _playing = true;
	// Use this for initialization
	void Start () {
        // Started by name, so StopCoroutine can later be called with the same strings.
        StartCoroutine("eachFramePause");
        StartCoroutine("eachFramePause2");
    }



    IEnumerator eachFramePause()
    {
        while (_playing)
        {
            Debug.Log("<color=green>time: " + Time.time + " - deltaTime: " + Time.deltaTime + "</color>");
            yield return new WaitForEndOfFrame();
        }
    }
    IEnumerator eachFramePause2()
    {
        while (_playing)
        {
            Debug.Log("<color=blue>time2: " + Time.time + " - deltaTime2: " + Time.deltaTime + "</color>");
            // WaitForSeconds resumes no earlier than the next frame, so on frames longer than 1/60
            // s this logs no more often than the per-frame loop.
            yield return new WaitForSeconds(1f/60f);
        }
    }

    /// <summary>
    /// Counts up to the current game time rounded to whole seconds, sleeping one second per count.
    /// Called from Update, it holds that frame for that many seconds; for example, at Time.time 4.6
    /// it waits 5 s.
    /// </summary>
    void threadTest()
    {
        int time = 0;
        int finalTime = Mathf.RoundToInt(Time.time);
        Debug.Log("<color=red>Comienza treadingTest - finalTime: "+finalTime+"</color>");
        while (time < finalTime)
        {
            time++;
            Debug.Log("<color=red>timeCosa: " + time+"</color>");
            Thread.Sleep(1 * 1000); 
        }
        Debug.Log("<color=red>Finaliza treadingTest</color>");
    }

	// Update is called once per frame
	void Update () {

        Debug.Log("update");

        if (Input.GetKeyDown(KeyCode.A))
        {
         threadTest();   
        }
        else if (Input.GetKeyDown(KeyCode.S))
        {
        }

    }
    
}
