/*
 * Runs the scripted scene that follows picking up the book. Update polls the ObjectTown on the
 * same object, and on the first frame its wasCatch is true it calls catchBook once. catchBook
 * locks and turns the player, moves the book to (1000, 1000) and starts moveSoldier. moveSoldier
 * shows a forced conversation, waits until movement is handed back, runs the soldier right,
 * triggers the jail animations and camera shake, and schedules the final conversation. Start must
 * have cached the player, the conversation controllers and the soldier transform before Update
 * runs.
 */
using UnityEngine;
using System.Collections;
using Rewired;
using System.Collections.Generic;
using LorriFen;
namespace LorriFen.Galdano
{
    public class ObjectBook : MonoBehaviour
    {
        bool _isEnter;
        GameObject _playerObject;
        Player _playerComponent;
        ObjectTown     _objectComponent;
        ConversationController _conversationController;
        AnimationsMasamba _masambaController;
        Transform _soldierTra;
        WordEntitySounds _soundControllerJail;
        public TownNPC _conversation;
        public Animator soldierFroze;
        public Animator jailMasamba;
        public Animator jailMasamba2;
        public AnimationsMasamba masambaAnim;
        public ConversationController conversationForce;
        float _vel = 90f;
        float _initPosX;
        float _dis;

        void Start()
        {
            _playerObject            = FindObjectOfType<Player>().gameObject;
            _playerComponent = _playerObject.GetComponent<Player>();
            _objectComponent = GetComponent<ObjectTown>();
            _conversation.init(null);
            _conversationController = _conversation.GetComponent<ConversationController>();
            soldierFroze.Play("Soldiercold_idle");
            _masambaController = masambaAnim.GetComponent<AnimationsMasamba>();
            _soldierTra = soldierFroze.transform.parent;
            // Reference x for the charge, 260 units right of the soldier's start. The first leg
            // stops at initPosX - 150, which is start + 110. The second leg stops at initPosX +
            // 100, which is start + 360.
            _initPosX = _soldierTra.position.x + 260;
            // The jail sound controller is looked up only when jailMasamba is assigned.
            // animationJail checks _soundControllerJail for null before playing.
            if(jailMasamba != null){
                _soundControllerJail = jailMasamba.GetComponent<WordEntitySounds>();
            } 
        }


        void catchBook()
        {
            _playerComponent.setCanMove(false);
            // setFlip is called only when the player is not already facing left, so the player
            // ends up facing left.
            if (!_playerComponent.isLeft)
            {
                _playerComponent.setFlip();
            }
            // The book is hidden by detaching it and moving it far away rather than deactivating
            // it. The GameObject stays active, which Unity needs for the coroutine started next.
            transform.parent = null;
            transform.position = new Vector2(1000f, 1000f);
            soldierFroze.Play("Soldiercold_dying");
            StartCoroutine(moveSoldier());
        }

        void callConversation()
        {
            _playerComponent.animationManager.play("Idle");
            _conversationController.canShowConversationEvent = true;
            _conversationController.showConversation(string.Empty);
        }

        IEnumerator moveSoldier()
        {
            yield return new WaitForSeconds(2.5f);
            soldierFroze.Play("Idle");

            // Locks movement again because the end of the forced conversation is detected by
            // canMove turning true.
            _playerComponent.setCanMove(false);

            conversationForce.canShowConversationEvent = true;
            conversationForce.showConversation(string.Empty);
            
            // Waits one frame at a time until the conversation hands control back by making
            // canMove true.
            while(!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }

            // Relocks movement right away so the player stays still during the soldier's charge.
            _playerComponent.setCanMove(false);
            soldierFroze.Play("Soldier_runAttack");
            while (_soldierTra.position.x < _initPosX - 150)
            {
                // The soldier moves at 90 * 2.7 = 243 units per second, scaled by frame time.
                _dis = _soldierTra.position.x + (_vel * 2.7f) * Time.deltaTime;
                _soldierTra.position = new Vector2(_dis, _soldierTra.position.y);
                yield return new WaitForEndOfFrame();
            }
            animationJail();
            if (!_playerComponent.isLeft)
            {
                _playerComponent.setFlip();
            }

            // The final conversation starts 5 seconds from now, while this coroutine keeps moving
            // the soldier for the second leg.
            Invoke("callConversation",5f);

            while(_soldierTra.position.x < _initPosX + 100)
            {
                _dis = _soldierTra.position.x + (_vel * 2.7f) * Time.deltaTime;
                _soldierTra.position = new Vector2(_dis, _soldierTra.position.y);
                yield return new WaitForEndOfFrame();
            }
        }


        /// <summary>
        /// Plays the jail sequence when the first leg ends. It calls saveHaimrik on the
        /// AnimationsMasamba controller, plays the player's reaction animation and the APPEAR sound
        /// when available, starts both jail animators, and shakes the main camera by 2.5 units per
        /// axis for 1 second.
        /// </summary>
        void animationJail(){
            _masambaController.saveHaimrik();
            _playerComponent.animationManager.play("Haimrik_masambaReaction");
            if(_soundControllerJail != null){
                _soundControllerJail.play(WordEntityState.APPEAR);
            }
          
            jailMasamba.Play("Default Take");
            jailMasamba2.Play("Default Take");
            iTween.ShakePosition(Camera.main.gameObject, new Vector3(2.5f,2.5f,2.5f),1.0f);
        }

        /// <summary>
        /// Deactivates the soldier's parent, which is the same transform moveSoldier moves.
        /// </summary>
        public void hideSoldier()
        {
            soldierFroze.transform.parent.gameObject.SetActive(false);
        }


        void Update()
        {
            // _isEnter latches, so catchBook runs only once even though wasCatch stays true.
            if (_isEnter)
            {
                return;
            }
            if (_objectComponent.wasCatch)
            {
                _isEnter = true;
                catchBook();
            }
        }
    }
}
