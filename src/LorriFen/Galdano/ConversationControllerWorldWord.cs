/*
 * Variant of ConversationController for the word-puzzle maps. Its init places a newly created UI
 * at a fixed depth and a scale of 120, and it accepts a null NPC by keeping the one already
 * stored. Unlike the base init, it runs the per-entry loop without forcing this object or an NPC
 * room active. It also records through finaliceConversation whether any conversation has
 * completed.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public class ConversationControllerWorldWord : ConversationController
    {
        /// <summary>
        /// Becomes true after the first completed conversation, including a looping one, and is
        /// reset only by init.
        /// </summary>
        private bool _finaliceConversation;

        public override IEnumerator init(TownNPC npc)
        {
            Debug.Log("<color=red> ---->Entro a llamar el init del ConversationControllerWorldWord <---- </color>");
            if (npc != null)
            {
                _npc = npc;
            }

            _finaliceConversation = false;
            _gameController = GameController.instance;
            _control = new Control();
            // The player component is fetched directly here, and _player is not assigned in this
            // override.
            _playerComponent = FindObjectOfType<Player>();
            _processButtons = _playerComponent.processButtons;
            _tutorialPlayer = _playerComponent.tutorialDetector.tutorial;
            _conversationUI = ConversationInterface.instance;

            if (_conversationUI == null)
            {
                GameObject fixeGo = Instantiate((GameObject)PrefabsLoader.getPrefab("ConsersationUI"));
                _conversationUI = fixeGo.GetComponent<ConversationInterface>();
                _conversationUI.transform.parent = Camera.main.transform;

                isSecondTown = _gameController.secondTown;

                // Si es mapa de puzle de palabras se respetan estos valores
                _conversationUI.transform.localPosition = new Vector3(0, -100f, 1500f);
                _conversationUI.transform.localScale = new Vector3(120f, 120f, 120f);

                _initScale = _conversationUI.transform.localScale;
                _initPosUi = _conversationUI.transform.localPosition;
                _initParentUi = _conversationUI.transform.parent;
                _maxWidth = _conversationUI.maxWidthMessage;
            }

            _conversationUI.init (null, isSecondTown);

            foreach (ConversationInfo converInfoTemp in _listConversation)
            {
                converInfoTemp.init();
                yield return new WaitForSeconds(0.01667f);
            }

            if (GameObject.Find("ListQuestUI") != null)
            {
                _questUI = GameObject.Find("ListQuestUI").GetComponent<QuestUIList>();
            }

            foreach (Transform child in transform)
            {
                if (child.tag == "IndicatorConversation")
                {
                    _objectAnimator = child.GetChild(0).gameObject;
                }
            }

            if (_listConversation.Count > _index)
            {
                _currentConverInfo = _listConversation[_index];
            }
            else
            {
                if (detectTutorialF != null)
                {
                    detectTutorialF.SetActive(false);
                }
            }

            // Removing the handler before adding it keeps afterLoad from holding two copies when
            // init runs more than once.
            DataController.afterLoad -= setTextIndex;
            DataController.afterLoad += setTextIndex;
            MenuActions.PauseEvent += activePause;
        }

        /// <summary>
        /// Removes the same handlers that init added.
        /// </summary>
        private void OnDestroy()
        {
            DataController.afterLoad -= setTextIndex;
            MenuActions.PauseEvent -= activePause;
        }

        public override void showConversation(string messsage)
        {

            base.showConversation(messsage);

        }

        /// <summary>
        /// The flag is set after the base logic, so code reading finaliceConversation sees true
        /// only once the player state, quests and index have been updated.
        /// </summary>
        public override void completedConversation(string price)
        {
            base.completedConversation(price);

            _finaliceConversation = true;
        }

        public bool finaliceConversation
        {
            get
            {
                return _finaliceConversation;
            }
        }
    }
}
