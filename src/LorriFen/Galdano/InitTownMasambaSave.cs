/*
 * Plays one cutscene as a coroutine. initTownMasamba caches the player and starts
 * startTownMasambaSave, which plays animations and dialogues in a fixed order and ends by passing
 * a scene-loading callback to the camera's fade. Between dialogues it polls the player's canMove
 * flag once per frame, treats it turning true as the dialogue being done, and relocks the player
 * before the next step.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
	public class InitTownMasambaSave : MonoBehaviour
	{
        public Animator masamba;
        public Animator book;
        public Animator cooper;
        public ConversationController secondConversation;
        public ConversationController thirdConversation;
        public PlayerTownCrawl playerSpecial;

        /// <summary>
        /// Read from this same GameObject, so a ConversationController has to sit beside this
        /// component.
        /// </summary>
        private ConversationController _firstConversation;
        private Player _playerComponent;
        private Transform _playerTransform;
        private GameController _gameController;
        private SkinManager _skin;
        public void initTownMasamba()
        {
            _firstConversation = GetComponent<ConversationController>();
            _gameController = GameController.instance;
            _playerComponent = _gameController.playerComponent;
            _playerTransform = _playerComponent.transform;
            _skin = _playerComponent.GetComponentInChildren<SkinManager>();
            _skin.changeValidate(true);

            StartCoroutine(startTownMasambaSave());
        }

        /// <summary>
        /// Locks the player and sets the opening clips, then waits one frame before opening the
        /// first dialogue.
        /// </summary>
        private IEnumerator startTownMasambaSave()
        {
            _playerComponent.setCanMove(false);
            masamba.Play("Masamba_hurtIdle");
            cooper.Play("Idle");
            book.Play("BookOpen_idle");
            yield return new WaitForEndOfFrame();
            _firstConversation.canShowConversationEvent = true;
            _firstConversation.showConversation(string.Empty);
            // Stays here until canMove turns true, read as the dialogue having closed; if it never
            // does, the cutscene stops at this point.
            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            float distHaimrik =0.0f;
            float initPoint = _playerTransform.position.x;
            _playerComponent.animationManager.play("Walk", null);
            _playerComponent.setFlip();
            // Walks the player 185 units left at 100 units per second, about 1.85 s, writing world
            // position directly.
            while (_playerTransform.position.x > initPoint - 185.0f)
            {
                distHaimrik = _playerTransform.position.x - 100.0f * Time.deltaTime;
                _playerTransform.position = new Vector3(distHaimrik, _playerTransform.position.y, _playerTransform.position.z);

                yield return new WaitForEndOfFrame();
            }

            // Timed clips run for 2 + 1 + 6.5 + 2 = 11.5 s before the second dialogue opens.
            _playerComponent.animationManager.play("Haimrik_cutHand", null);
            yield return new WaitForSeconds(2.0f);
            masamba.Play("Masamba_hurtLick");
            yield return new WaitForSeconds(1.0f);
            _playerComponent.animationManager.play("Haimrik_bleedIdle", null);
            yield return new WaitForSeconds(6.5f);
            _playerComponent.animationManager.play("Haimrik_Unconscious", null);
            yield return new WaitForSeconds(2.0f);

            secondConversation.canShowConversationEvent = true;
            secondConversation.showConversation(string.Empty);

            while (!_playerComponent.canMove)
            {
                yield return new WaitForEndOfFrame();
            }
            _playerComponent.setCanMove(false);

            masamba.Play("Masamba_hangHaimrik");
            yield return new WaitForSeconds(1.0f);
            _playerComponent.animationManager.play("Haimrik_rollingMasamba", null);
            yield return new WaitForSeconds(2.0f);
            cooper.Play("Copper_cutHand");
            yield return new WaitForSeconds(2.0f);
            book.Play("BookOpen_OutputShining");
            yield return new WaitForSeconds(0.5f);

            // Passes changeCs to the main camera Fade's startFade, which is how this cutscene
            // reaches the next scene.
            Camera.main.GetComponent<Fade>().startFade(false, 5.0f, 0.0f, changeCs, null);
        }

        private void changeCs()
        {
            SceneManager.LoadSceneAsync("WordStage_X_CooperBossFight_3");
        }
	}
}
