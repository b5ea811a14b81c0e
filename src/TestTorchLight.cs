/*
 * Flickers a child light by setting a random value between minRange and maxRange at most every 0.1
 * s. Spot lights have their spot angle randomized, and other lights their range.
 */
using UnityEngine;



public class TestTorchLight : MonoBehaviour {

    public float maxRange;
    public float minRange;

    Transform _lightTransform;
    Light _light;

    Vector3 _lightPosition;
    float _lastMovement = 0;

    const float MAX_POSITION = 0.01f;
    const float MIN_POSITION = -0.01f;

    bool _initialized = false;


    bool _isSpot;

    void Start()
    {
        _light = GetComponentInChildren<Light>();
        // The light type is read only once, in Start.
        if (_light.type == LightType.Spot) _isSpot = true;
        _lightTransform = _light.transform;
        _lightPosition.z = _light.transform.localPosition.z;
        _initialized = true;
    }

    void Update()
    {
        if (!_initialized) return;
        // Throttles changes to about ten per second regardless of frame rate.
        if (Time.time < _lastMovement + 0.1f)  return;

        if(!_isSpot) _light.range = Random.Range(minRange, maxRange);
        else _light.spotAngle = Random.Range(minRange, maxRange);

        _lastMovement = Time.time;
    }
}
