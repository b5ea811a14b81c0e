/*
 * Loads a named scene in a coroutine with activation held back. When loading reaches 0.9 progress
 * it starts a camera fade, and the fade's completion callback releases activation, so the new
 * scene appears only after the fade.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{
    public class LoadingScenes : MonoBehaviour
    {
        AsyncOperation async;
        private bool isEnter;
        public GameObject animationLoad;

        public void activeAnimation()
        {
            animationLoad.SetActive(true);
        }

        public void startLoading(string levelName)
        {
            StartCoroutine(LoadingScene(levelName));
        }

        IEnumerator LoadingScene(string nameLevel)
        {

            Application.backgroundLoadingPriority = ThreadPriority.Low;
            async = Application.LoadLevelAsync(nameLevel);

            if(!isEnter)
            {
                async.allowSceneActivation = false;
            }

            while (!(async.isDone))
            {
                // Progress stops at 0.9 while activation is held, which marks loading as finished;
                // isEnter ensures the fade starts only once.
                if(async.progress == 0.9f && !isEnter)
                {
                    Invoke("fadeIn", 0);
                    isEnter = true;
                }

                yield return new WaitForEndOfFrame();
            }

            yield return async;
        }

        void fadeIn()
        {
            Camera.main.GetComponent<Fade>().startFade(false, 3f, 0.5f, startlevel);
        }

        void startlevel()
        {
            async.allowSceneActivation = true;
        }
    }
}
