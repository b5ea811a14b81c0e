/*
 * Stages a resurrection. Murdock shows the dead idle until callAnimation plays the resurrect clip.
 * 0.85 seconds later, callConversation starts a camera quake, shows the particle, turns the player
 * with a reaction animation and opens the conversation. The player returns to idle two seconds
 * later. The quake coroutine alternates the camera around its starting position, flipping y every
 * half period and x about every full period, then puts the camera back.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{

    public class MurdockAlive : MonoBehaviour
    {
        private ConversationController _conversationController;
        private Animator _animator;
        public TownNPC _conversation;
        private Player _playerController;
        public GameObject particle;
        private GameObject _playerObject;
        private MoveCamereTown _moveCamera;
        public float magnitudeHor;
        public float magnitudeVer;
        public float durationTime;
        public float frecuencyQuake;
        private bool _isEarthquateEffect;
        private EarthquakeInfo _earquakeInfo;
        private Vector3 targetPos = new Vector3(100, -83, 0);

        // Use this for initialization
        void Start()
        {
            _animator = GetComponentInChildren<Animator>();
            _animator.Play("BossIceWitcher_deadIdle");
            _conversation.init(null);
            _conversationController = _conversation.GetComponent<ConversationController>();
            _playerObject = FindObjectOfType<Player>().gameObject;
            _playerController = _playerObject.GetComponent<Player>();
            _moveCamera = Camera.main.GetComponent<MoveCamereTown>();
        }

        /// <summary>
        /// On the first enable OnEnable runs before Start, while _animator is still null, so this
        /// branch only acts on later re-enables.
        /// </summary>
        private void OnEnable()
        {
            if (_animator != null)
            {
                _animator.Play("BossIceWitcher_deadIdle");
            }
        }

        public void callAnimation() 
        {
            _playerController.setCanMove(false);
            _animator.Play("BossIceWitcher_resurrect");
            Invoke("callConversation", .85f);
        }

        private void callConversation()
        {
            startEartquakeEffect(magnitudeHor, magnitudeVer, durationTime, frecuencyQuake);
            particle.SetActive(true);
            if (_playerController.isLeft)
            {
                _playerController.setFlip();
            }
            _playerController.animationManager.play("Haimrik_masambaReaction");
            // CancelInvoke clears every pending Invoke on this component before idlePlayer is
            // scheduled, so only one idlePlayer can be pending.
            CancelInvoke();
            Invoke("idlePlayer", 2f);
            _conversationController.canShowConversationEvent = true;
            _conversationController.showConversation(string.Empty);

        }

        private void idlePlayer()
        {
            _playerController.animationManager.play("Idle");
            CancelInvoke();
        }
        public void startEartquakeEffect(float horizontalMagnitude, float verticalMagnitude, float duration, float frecuency)
        {
            // The coroutine sets this flag before its first yield and nothing in this class resets
            // it. As a result, only the first call on this component starts a quake.
            if (_isEarthquateEffect)
            {
                return;
            }
            // One info object is created lazily and overwritten by each call.
            if (_earquakeInfo == null)
            {
                _earquakeInfo = new EarthquakeInfo();
            }
            _earquakeInfo.horizontalMagnitude = horizontalMagnitude;
            _earquakeInfo.verticalMagnitude = verticalMagnitude;
            _earquakeInfo.duration = duration;
            _earquakeInfo.frecuency = frecuency;
            // The coroutine is started by its string name, so the name must match the method
            // exactly.
            StartCoroutine("earthquakeMovement");
        }

        private IEnumerator earthquakeMovement()
        {
            var horizontalMagnitude = _earquakeInfo.horizontalMagnitude;
            var verticalMagnitude = _earquakeInfo.verticalMagnitude;
            var duration = _earquakeInfo.duration;
            var shakePeriod = _earquakeInfo.frecuency;

            // Each loop iteration waits half the period. With frecuency 0.2, y flips every 0.1
            // seconds and x about every 0.2 seconds.
            WaitForSeconds waitForSeconds = new WaitForSeconds(shakePeriod / 2);
            
            // The shake is centred on the camera's own position.
            Vector3 initialPosition = Camera.main.transform.position;        
          
            float endTime = Time.time + duration;
            int directionX = 1;
            int directionY = 1;
            Vector3 translation = Vector3.zero;
            // z is taken from the camera, so the camera keeps its own depth.
            translation.z = initialPosition.z;
            // Starting at 0 guarantees that the first iteration moves x as well.
            float nextHorizontalShakeTime = 0;
            _isEarthquateEffect = true;
            while (Time.time < endTime)
            {               
                // With verticalMagnitude 5, y alternates between start + 5 and start − 5.
                translation.y = initialPosition.y + verticalMagnitude * directionY;
                directionY *= -1;
                if (Time.time > nextHorizontalShakeTime)
                {
                    nextHorizontalShakeTime = Time.time + shakePeriod;
                    translation.x = initialPosition.x + horizontalMagnitude * directionX;
                    directionX *= -1;

                    
                }
                // The camera is put back at its starting position when the quake ends.
                Camera.main.transform.position = translation;
                yield return waitForSeconds;
            }
            // Runs after the duration has passed, so the camera ends exactly where it began.
            Camera.main.transform.position = initialPosition;
        }

        /// <summary>
        /// Holds the quake parameters so the coroutine can read them after startEartquakeEffect
        /// returns.
        /// </summary>
        private class EarthquakeInfo
        {
            public float horizontalMagnitude;
            public float verticalMagnitude;
            public float duration;
            public float frecuency;
        }
    }
}
