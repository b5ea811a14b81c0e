/*
 * Repeats a lightning flash on the attached Light: wait two seconds, flicker intensity between 1
 * and 0, lower it below 0.1, stay dark two seconds, then start again. OnEnable starts or restarts
 * the cycle, but only from the second enable on.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano
{

    public class TunderEffectLigth : MonoBehaviour 
    {
        private Light _ligthThunder;
        private Color _initColor;
        /// <summary>
        /// Counts enables; the first enable comes before Start has fetched the Light, and no cycle
        /// starts then.
        /// </summary>
        private int countStart;

        // Use this for initialization
        void Start() 
        {
            _ligthThunder = GetComponent<Light>();
            _initColor = _ligthThunder.color;
        }

        private void OnEnable()
        {
            countStart++;
            if (countStart >= 2)
            {
                afterThunder();
            }
        }

        IEnumerator invokeThunder()
        {
            yield return new WaitForSeconds(2f);
            float tempAlpha = 0;
            _ligthThunder.intensity = 1f;
            yield return new WaitForSeconds(0.05f);
            _ligthThunder.intensity = 0f;
            yield return new WaitForSeconds(0.05f);
            _ligthThunder.intensity = 1f;
            yield return new WaitForSeconds(0.05f);
            _ligthThunder.intensity = 0f;
            yield return new WaitForSeconds(0.15f);
            _ligthThunder.intensity = 1f;
            yield return new WaitForSeconds(0.15f);

            // Sets intensity from tempAlpha, which starts at 0 and only decreases, until intensity
            // reads below 0.1.
            while (_ligthThunder.intensity >= 0.1f)
            {
                tempAlpha -= 0.001f  * Time.deltaTime;
                _ligthThunder.intensity = tempAlpha;
                yield return new WaitForEndOfFrame();
            }

            _ligthThunder.intensity = 0;
            yield return new WaitForSeconds(2f);
            afterThunder();
        }

        /// <summary>
        /// Stops any running cycle first, so at most one cycle runs.
        /// </summary>
        private void afterThunder()
        {
            StopAllCoroutines();
            StartCoroutine(invokeThunder());
        }
    }
}
