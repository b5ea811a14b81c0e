/*
 * Brightens this object's point lights and lens flare as a torch entity comes near, once the
 * level's dark phase has finished. Awake finds the level, its LevelDark and the child lights, then
 * subscribes to the level's entity-creation event. init caches the torch's transform, and after
 * that Update measures the distance each frame. Lights scale inversely with distance inside 500
 * units and go dark when the torch is away. They lock at intensity 2 once LevelDark reports the
 * torch in place, until reset clears that lock.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{

    public class DetectTorch : MonoBehaviour
    {
        /**
         * Variables
         */
        public Word torch;
        public float dif;

        private WordsLevel _level;
        private Transform _torchTranform;
        private float _distTorchRubi;

        private LevelDark _levelDark;
        private bool _startCoroutineDark;

        private Light[] _pointLights;
        private LensFlare _flare;
        private bool _antorchInPlace;

        // Use this for initialization
        void Awake()
        {
            _level = GetComponentInParent<WordsLevel>();
            _levelDark = _level.GetComponent<LevelDark>();

            _pointLights = GetComponentsInChildren<Light>();
            _flare = GetComponentInChildren<LensFlare>();

            _level.entitiesCreatedEvent += init;
        }

        void init(WordsLevel level)
        {
            // Unsubscribing makes this a one-time setup. The torch's first entity must exist when
            // the event fires.
            _level.entitiesCreatedEvent -= init;
            _torchTranform = torch.entitiesData[0].entity.transform;
        }

        public void reset()
        {
            for (int i = 0; i < _pointLights.Length; i++)
            {

                _pointLights[i].intensity = 0;
            }
            _flare.brightness = 0;
            _antorchInPlace = false;
        }

        // Update is called once per frame
        void Update()
        {
            // Nothing happens until init has run, and nothing changes after the in-place state has
            // been latched.
            if (_torchTranform == null || _antorchInPlace)
                return;

            _distTorchRubi = Vector2.Distance(transform.position, _torchTranform.position);

            if (_levelDark.finishDark)
            {
                // A nearby, active torch sets intensity from distance. Otherwise the lights stay
                // off unless LevelDark says the torch is in place.
                if (_distTorchRubi < 500 && _torchTranform.gameObject.activeSelf)
                {
                    _startCoroutineDark = false;
                    updateIntensityAmbient();
                }
                else if (!_levelDark.antorchInPlace)
                {
                    _flare.brightness = 0;

                    for (int i = 0; i < _pointLights.Length; i++)
                    {

                        _pointLights[i].intensity = 0;
                    }
                }
                else
                {
                    for (int i = 0; i < _pointLights.Length; i++)
                    {

                        _pointLights[i].intensity = 2;
                    }
                    // Latching stops further Update work, so the lights hold at 2 until reset.
                    _antorchInPlace = true;
                }
               
            }
        }

        private IEnumerator interpoleteRedLight(float to)
        {
            float interpolate = 0;

            while (interpolate <= 1)
            {
                if (Time.timeScale != 0)
                {
                    for (int i = 0; i < _pointLights.Length; i++)
                    {
                        _pointLights[i].intensity = Mathf.Lerp(_pointLights[i].intensity, to, interpolate);
                    }
                    interpolate += 0.05f * Time.deltaTime;
                }
                yield return new WaitForEndOfFrame();
            }
        }

        private void updateIntensityAmbient()
        {
            // A zero distance is replaced by 0.1 to avoid dividing by zero; with dif 100 this
            // gives 999.7.
            if (_distTorchRubi == 0)
            {
                _distTorchRubi = 0.1f;
            }
            for (int i = 0; i < _pointLights.Length; i++)
            {
                // Example: dif 100 at distance 50 gives 100 / 50 - 0.3 = 1.7, and the flare then
                // gets 0.17. The first light must exist.
                _pointLights[i].intensity = dif / _distTorchRubi - 0.3f;
            }

            _flare.brightness = _pointLights[0].intensity / 10;
        }
    }

}
