/*
 * Moves the object to the right by a fixed 1380 units from where it is when beganCorrutine is
 * called. The movement advances once per frame in a coroutine, and the object deactivates itself
 * on arrival.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
    public class MoveMasambaTavern : MonoBehaviour
    {
        public float vel;
        private float _dis;
        private float _initPosX;
        private bool _isMoving;

        public void beganCorrutine()
        {
            // Stores the end x and starts the movement coroutine.
            _initPosX = transform.position.x + 1380;
            StartCoroutine(moveMasamba());
        }

        private IEnumerator moveMasamba()
        {
            _isMoving = true;
            // vel must be positive for the loop to end. With vel at 100 the step is 270 units per
            // second, so the walk takes about 5.1 seconds.
            while (transform.position.x < _initPosX)
            {
                _dis = transform.position.x + (vel * 2.7f * Time.deltaTime);
                // The Vector2 assignment sets z to 0.
                transform.position = new Vector2(_dis, transform.position.y);
                yield return new WaitForEndOfFrame();
            }
            gameObject.SetActive(false);
        }
        private void OnDisable()
        {
            Debug.Log("Entro a desaparecer a masamba");
            if (_isMoving)
            {
                gameObject.SetActive(false);
            }
        }
        
    }

}
