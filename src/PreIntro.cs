/*
 * Before the intro, makes the screen use a 16:9 resolution. A native 16:9 size is kept; otherwise
 * the largest listed 16:9 size that fits is applied. After a wait the Intro scene loads, and
 * stopWait skips that wait.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

public class PreIntro : MonoBehaviour
{
    private List<Vector2> _resolutions;
    private int _countResolutionTry;
    private const float WAIT_TIME = 3;
  public TextMesh _text;
  public TextMesh _text2;
  public TextMesh _text3;
  public TextMesh _text0;
  
  // Use this for initialization
  void Start () 
  {
    // Candidate 16:9 sizes, largest first, so the first one that fits is the biggest.
    _resolutions = new List<Vector2>();
    _resolutions.Add(new Vector2(1920,1080));
    _resolutions.Add(new Vector2(1600,900));
    _resolutions.Add(new Vector2(1360,768));
    _resolutions.Add(new Vector2(1280,720));
    _resolutions.Add(new Vector2(1024,576));
    _resolutions.Add(new Vector2(960,540));
    _resolutions.Add(new Vector2(896,504));
    _resolutions.Add(new Vector2(800,450));
    _resolutions.Add(new Vector2(768,432));
    _resolutions.Add(new Vector2(640,360));
    _resolutions.Add(new Vector2(512,288));
    _countResolutionTry = 0;
    //SCALE 16 * 9
    if(Screen.width % 16 == 0 && Screen.height % 9 == 0 && Screen.width / 16 == Screen.height / 9)
    {
      // Example: 1920x1080 gives 1920/16 = 120 and 1080/9 = 120, so the current size is kept.
      Invoke("waitSecond", WAIT_TIME);
    }
    else
    {
      changeResolution(_countResolutionTry);
    }
  }

    /// <summary>
    /// Walks the list recursively from index ind. Example: on 1366x768, 1920 and 1600 are too wide,
    /// while 1360x768 fits and is applied. If nothing fits, 1024x576 is forced and the wait drops
    /// to 1 s.
    /// </summary>
    private void changeResolution(int ind)
    {
        Debug.Log("Width: " + _resolutions[ind].x + " Height: " + _resolutions[ind].y + " Count: " + _countResolutionTry);
      if(_resolutions[ind].x <= Screen.width && _resolutions[ind].y <= Screen.height)
      {
          Screen.SetResolution((int)_resolutions[ind].x, (int)_resolutions[ind].y, Screen.fullScreen);
          Invoke("waitSecond", WAIT_TIME);
      }
      else
      {
          _countResolutionTry++;

          if(_countResolutionTry < _resolutions.Count)
          {
              changeResolution(_countResolutionTry);
          }
          else
          {
              Screen.SetResolution(1024, 576, Screen.fullScreen);
              Invoke("waitSecond", 1);
          }
      }
    }

    private void waitSecond()
    {
        Debug.Log("waitSecond call Intro");
        SceneManager.LoadSceneAsync("Intro");
    }

    public void stopWait()
    {
        Debug.Log("stopWait");
        // Does nothing while logging out, so the scheduled load still runs.
        if (LorriFen.Galdano.GameController.instance.isLogOutStart)
        {
            return;
        }

        Debug.Log("stopWait call Intro");
        // Cancels the pending waitSecond so Intro is not loaded twice.
        CancelInvoke();
        SceneManager.LoadSceneAsync("Intro");
    }

    void OnApplicationQuit()
    {
        

        PlayerPrefs.DeleteAll();
    }
}
