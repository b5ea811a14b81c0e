/*
 * Plays a vent event the first time any collider enters its trigger, with _enterVentilate latching
 * it so it runs once. With typeVentilate 1, it locks the player, pans the camera and shows a
 * conversation. After the player regains movement it shows catAndMouse and pans again, and through
 * the middleAnimation callback it opens the vent and runs catAndMouse 3100 units left before
 * restoring camera follow and movement. Any other type only plays the vent opening animation.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Rewired;

namespace LorriFen.Galdano
{
    public class VentilateCastleEvent : MonoBehaviour {
        Player _playerComponent;
        MoveCamereTown _cameraTown;
        Animator _catAndMouseAnim;
        Animator _animVentilate;
        bool _enterVentilate;
        public GameObject catAndMouse;
        public ConversationController _conversation;
        public int typeVentilate;
        Transform _cameraTransform;

	    void Start () {
            _playerComponent = FindObjectOfType<Player>();
            _animVentilate = GetComponentInChildren<Animator>();
            _cameraTown = Camera.main.GetComponent<MoveCamereTown>();
            _cameraTransform = _cameraTown.transform;

            if(catAndMouse != null)
            {
                _catAndMouseAnim = catAndMouse.GetComponentInChildren<Animator>();
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {
            if (_enterVentilate)
            {
                return;
            }
            if (typeVentilate == 1)
            {
                _enterVentilate = true;
                _playerComponent.setCanMove(false);
                _conversation.canShowConversationEvent = true;
                // The conversation is only allowed here. showConversation is called inside the
                // coroutine after the camera pan starts.
                StartCoroutine(afterConversation());

            }
            else {
                _enterVentilate = true;
                newCamera();
                _animVentilate.Play("CastleVentilate_Opening");
            }
        }


        IEnumerator afterConversation()
        {

            _cameraTown.isHorizontal = false;
            // Pans to x 27000 and keeps the camera's current y and z. No callbacks are passed, so
            // the coroutine continues at once.
            _cameraTown.zoomToZ(new Vector3(27000, _cameraTown.transform.position.y, _cameraTown.transform.position.z), 2, 3, 2, false, null, null);
            _conversation.showConversation(string.Empty);
            // Waits one frame at a time until the conversation returns movement to the player.
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            _playerComponent.setCanMove(false);
            _cameraTown.isHorizontal = false;
            catAndMouse.SetActive(true);
            // middleAnimation is passed as the zoom's callback and continues the sequence from
            // there.
            _cameraTown.zoomToZ(new Vector3(27600, _cameraTown.transform.position.y, _cameraTown.transform.position.z), 2, 3, 2, true, null, middleAnimation);
            // Hides the current quest objective's UI object during the sequence.
            _conversation.questController.questUI.getQuestListUI().getQuestObjtv().instanceCurrentObjective.SetActive(false);
        }

        void middleAnimation(){
            Debug.Log("Enter to middleAnimation");
            _animVentilate.Play("CastleVentilate_Opening");
            // Cancels the running camera move before starting a 0.5-duration pan to x 26629.
            _cameraTown.cancelAll();
            _cameraTown.zoomToZ(new Vector3(26629, _cameraTown.transform.position.y, _cameraTown.transform.position.z), 0.5f, 3, 2, false, null, null);
            StartCoroutine(afterAnim());
        }

        IEnumerator afterAnim()
        {
            float _initPosX = catAndMouse.transform.position.x;
            float velCatMouse = 200f;
            // catAndMouse moves left at 200 * 3 = 600 units per second until it is 3100 units from
            // its start, which takes about 5.2 seconds.
            while (catAndMouse.transform.position.x > _initPosX - 3100)
            {
                float _dis = catAndMouse.transform.position.x - (velCatMouse * 3f) * Time.deltaTime;
                catAndMouse.transform.position = new Vector3(_dis, catAndMouse.transform.position.y, catAndMouse.transform.position.z);
                yield return new WaitForEndOfFrame();
            }

            _cameraTown.isHorizontal = true;
            catAndMouse.SetActive(false);
            _playerComponent.setCanMove(true);
            // Makes the player's rigidbody non-kinematic again, so physics moves it along with
            // restored input.
            _playerComponent.rigibody.isKinematic = false;
            _cameraTown.cancelAll();
        }

        void newCamera()
        {

        }
	}
}
