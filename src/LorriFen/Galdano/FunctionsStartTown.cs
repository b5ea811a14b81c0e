/*
 * Plays a short scripted intro: the player is frozen, a walker (the parent of animMasambaWalk)
 * walks right while the screen fades, and then the walker is hidden and control returns. init must
 * run first, because it caches the player, camera components and fade that every later method
 * uses. startAnimMasamba starts the chain, moveMasamba drives the walk, and the fade's completion
 * callback afterMoveMasamba ends it.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class FunctionsStartTown : MonoBehaviour
    {
        private GameController _gameController;
        private Player _playerComponent;
        private GameObject _playerObject;
        private Fade _fade;
        private Transform _masambaTransform;
        private MoveCamereTown _cameraTown;

        private Vector3 _targetPosition;
        private float _dis;
        private float _vel = 40f;
        private float _initPosX;

        public Animator animMasamba;
        public GameObject trapDoor;

        public Animator animMasambaWalk;

        public void init()
        {
            Debug.Log("FunctionsStartTown.init Town_Act1_2");
            DataController.loadData = true;
            DataController.saveData = true;
            _gameController = GameController.instance;
            _playerObject = _gameController.player;
            _playerComponent = _playerObject.GetComponent<Player>();
            _fade = Camera.main.GetComponent<Fade>();
            _masambaTransform = animMasambaWalk.transform.parent.transform;
            _cameraTown = Camera.main.GetComponent<MoveCamereTown>();
            _targetPosition = new Vector3(270, -150, 0);
        }

        private void startFade()
        {
            Debug.Log("FunctionsStartTown.startFade");
            _fade.transform.position = new Vector2(270, -150);
            _cameraTown.GetComponent<Camera>().orthographicSize = 450;
        }

        public void startAnimMasamba()
        {
            afterAnimMasamba();
        }

        private void afterAnimMasamba()
        {
            _playerComponent.setCanMove(false);
            trapDoor.SetActive(true);
            _cameraTown.GetComponent<Camera>().orthographicSize = 575.6684f;
            _fade.transform.position = new Vector2(0, 1480);
            _fade.startFade(true, 5f, 0.1f, null, null);

            animMasambaWalk.Play("Masamba_walkBone");

            StartCoroutine(moveMasamba());
        }

        /// <summary>
        /// At 40*2.7 = 108 units per second, the first 300 units take about 2.8 seconds. The
        /// outgoing fade then starts with afterMoveMasamba as its callback, and the walker keeps
        /// going toward 400.
        /// </summary>
        private IEnumerator moveMasamba()
        {
            _initPosX = _masambaTransform.position.x;
            while (_masambaTransform.position.x < (_initPosX + 300f))
            {
                _dis = _masambaTransform.position.x + _vel * 2.7f * Time.deltaTime;
                _masambaTransform.position = new Vector2(_dis, _masambaTransform.position.y);

                yield return new WaitForEndOfFrame();
            }

            _fade.startFade(false, 5f, 0.1f, afterMoveMasamba, null);

            while (_masambaTransform.position.x < (_initPosX + 400f))
            {
                _dis = _masambaTransform.position.x + _vel * 2.7f * Time.deltaTime;
                _masambaTransform.position = new Vector2(_dis, _masambaTransform.position.y);

                yield return new WaitForEndOfFrame();
            }
        }

        /// <summary>
        /// StopAllCoroutines ends moveMasamba wherever it is, so the walk stops short if the fade
        /// finishes before 400 units. The walker is hidden, the fade resets to the origin, and the
        /// player can move and jump again.
        /// </summary>
        private void afterMoveMasamba()
        {
            StopAllCoroutines();
            _masambaTransform.gameObject.SetActive(false);
            _fade.transform.position = new Vector2(0, 0);
            _fade.startFade(true, 5f, 0.1f, null, null);
            _playerComponent.setCanMove(true);
            _playerComponent.canJump = true;
        }
    }
}
