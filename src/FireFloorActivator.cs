/*
 * Drives one fire floor strip: its child particle systems start either together or one after
 * another, and once moving it scrolls sideways every frame and wraps around. initialize restores
 * its scene position and shows it. playEffect ignites it and may call a handler once every system
 * has started. startMovement begins the scrolling that Update applies until finalize stops it,
 * halts the particles and hides the object.
 */
using UnityEngine;
using LorriFen.Galdano;
using System;
using System.Collections;

public class FireFloorActivator : MonoBehaviour {

    ParticleSystem[] _particleSystem = null;
    float _deltaTime;
    Action _completedEffectHandler;

    RunnerLevelController _level;
    float _leftLimit;
    float _loopDisplacement;
    bool _isMoving = false;

    Vector3 _initialPosition;


    void Awake() {
        _particleSystem = GetComponentsInChildren<ParticleSystem>();
        _initialPosition = transform.position;
    }

    public void initialize(RunnerLevelController level) {
        _level = level;
        transform.position = _initialPosition;
            
        gameObject.SetActive(true);
    }

    /// <summary>
    /// A delay of 0 starts every system at once; a positive delay staggers them; a negative delay
    /// starts nothing and never calls the handler.
    /// </summary>
    public void playEffect(float deltaTime = 0, Action completedEffectHandler = null) {
        _deltaTime = deltaTime;
        _completedEffectHandler = completedEffectHandler;
        if (deltaTime == 0) {
            playParticleSystems();
        } else if (deltaTime > 0) {
            StartCoroutine("playParticleSystemsDelayed");
        }
    }

    private void playParticleSystems() {
        for (int i = 0; i < _particleSystem.Length; i++) {
            _particleSystem[i].Play();
        }
        executeCompletedHandler();
    }

    IEnumerator playParticleSystemsDelayed() {
        for (int i = 0; i < _particleSystem.Length; i++) {
            _particleSystem[i].Play();
            // The wait follows every system, the last included, so with n systems the handler runs
            // about n × delay seconds after the start.
            yield return new WaitForSeconds(_deltaTime);
        }
        executeCompletedHandler();
    }

    private void executeCompletedHandler() {
        if (_completedEffectHandler != null) {
            _completedEffectHandler();
        }
    }

    public void finalize() {
        _isMoving = false;
        StopAllCoroutines();
        for (int i = 0; i < _particleSystem.Length; i++) {
            _particleSystem[i].Stop();
        }
        gameObject.SetActive(false);
    }

    public void startMovement(float leftLimit, float loopDisplacement) {
        _leftLimit = leftLimit;
        _loopDisplacement = loopDisplacement;
        _isMoving = true;
    }

    /// <summary>
    /// Moves along local x by floorSpeed × timeSpeed per second. Once local x falls below the left
    /// limit it jumps right by the loop displacement; with -192 and 511, a strip at -193 moves to
    /// 318.
    /// </summary>
    void Update() {
        if (!_isMoving) {
            return;
        }

        transform.Translate(_level.floorSpeed * _level.timeSpeed * Time.deltaTime, 0, 0);
        if (transform.localPosition.x < _leftLimit) {
            transform.localPosition += Vector3.right * _loopDisplacement;
        }
    }

}
