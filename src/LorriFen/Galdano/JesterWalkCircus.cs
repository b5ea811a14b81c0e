/*
 * Swaps a walking jester for a juggling one. OnEnable counts enables up to three, initialising
 * references once. From the third enable on, unless the walk has finished, it shows toActiveJester
 * juggling and hides the walking jester's parent. jesterFunction unblocks the room and starts a
 * walk to the right that ends in the same swap. The shared flag finishCorrutine tells OnEnable the
 * walk already did it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
namespace LorriFen.Galdano
{
    public class JesterWalkCircus : MonoBehaviour
    {
        GameController _gamecontroller;
        Player _playerComponet;
        GameObject _jesterParent;
        Animator _jesterAnim;
        Animator _jesterCircusAnim;
        public Room1 actualRoom;
        public GameObject toActiveJester;
        int countEnable;
        bool finishCorrutine;
        /// <summary>
        /// Guards init so references are looked up and the idle clip is played only on the first
        /// call.
        /// </summary>
        bool wasInit;

        void init()
        {
            if (wasInit)
            {
                return;
            }
            _gamecontroller = GameController.instance;
            _playerComponet = _gamecontroller.player.GetComponent<Player>();
            _jesterParent = transform.parent.gameObject;
            _jesterAnim = _jesterParent.GetComponent<Animator>();
            _jesterCircusAnim = toActiveJester.GetComponentInChildren<Animator>();
            _jesterAnim.Play("JesterIdle");
            wasInit = true;
        }
        void OnEnable()
        {
            // countEnable stops growing at 3. On the third enable it increments to 3 and the check
            // below passes in the same call.
            if (countEnable != 3)
            {
                countEnable++;
                init();
            }
            if (countEnable == 3 && !finishCorrutine)
            {
                toActiveJester.SetActive(true);
                // The animator may still be null when this runs. Looking it up again after
                // SetActive(true) finds it once the object is active.
                if (_jesterCircusAnim == null)
                {
                    _jesterCircusAnim = toActiveJester.GetComponentInChildren<Animator>();
                }
                _jesterCircusAnim.Play("JesterJuggler");
                _jesterParent.SetActive(false);
            }
        }



        public void jesterFunction(){
            Debug.Log("Entro a llamar la funcion de jesterFunction");
            actualRoom.blockPlayer = false;
            StartCoroutine(afterJesterConversation());
        }
        IEnumerator afterJesterConversation()
        {
            var waitFixedUpdate = new WaitForFixedUpdate();
            float _initPosX;
            float velJester = 60;           
            _initPosX = _jesterParent.transform.position.x;
            _jesterAnim.Play("JesterWalk");
            _jesterParent.transform.localScale = new Vector3(100, 100, 100);
            // At 60 × 3 = 180 units per second, covering the fixed 12595-unit offset takes about
            // 70 seconds.
            while (_jesterParent.transform.position.x < _initPosX+ 12595)
            {
                float _dis = _jesterParent.transform.position.x + (velJester * 3 * Time.deltaTime);
                _jesterParent.transform.position = new Vector3(_dis, _jesterParent.transform.position.y,_jesterParent.transform.position.z);
                yield return new WaitForEndOfFrame();
            }
            // Set before the swap so later enables skip their own swap in OnEnable.
            finishCorrutine = true;
            toActiveJester.SetActive(true);
            if (_jesterCircusAnim == null)
            {
                _jesterCircusAnim = toActiveJester.GetComponentInChildren<Animator>();
            }
            _jesterParent.SetActive(false);
            _jesterCircusAnim.Play("JesterJuggler");

        }
    }
}
