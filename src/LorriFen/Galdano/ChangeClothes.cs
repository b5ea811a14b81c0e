/*
 * Lets the player change clothes by holding button 4 while inside this trigger. Pressing locks
 * movement, hides the tutorial objects and starts a 0.5 square process whose completion calls
 * changeClothes. Releasing early, or a false pause event during the hold, undoes the press.
 * changeClothes unlocks movement but disables jumping, enables colForce, hides the clothes and
 * switches the player's animation and skin. After that _isChange stays true, so Update and both
 * handlers ignore all further input.
 */
using UnityEngine;
namespace LorriFen.Galdano
{
    public class ChangeClothes : MonoBehaviour
    {

        private Control _control;
        private GameController _gameController;
        private PlayerTown _playerComponent;
        /// <summary>
        /// Set once the change completes and never cleared.
        /// </summary>
        private bool _isChange;
        /// <summary>
        /// True only while the Player-tagged collider is inside the trigger; Update polls the
        /// button only then.
        /// </summary>
        private bool _canPress;
        /// <summary>
        /// True from the press until completion or release, so the pause handler cancels only a
        /// hold that is in progress.
        /// </summary>
        private bool _isProccess;

        public ProcessButtons _processButton;

        public SkinManager _skin;

        public GameObject clothes;

        public GameObject colForce;

        public GameObject colTuto;

        void Start()
        {
            _control = new Control();
            _gameController = GameController.instance;

            _playerComponent = _gameController.player.GetComponent<PlayerTown>();

            // Subscribes to a static event; OnDestroy removes the handler so it is not called on a
            // destroyed object.
            MenuActions.PauseEvent += activePause;
        }

        private void OnDestroy()
        {
            MenuActions.PauseEvent -= activePause;
        }

        void activePause(bool value)
        {
            // A false pause value during a hold is treated exactly like releasing the button.
            if(!value && _isProccess)
            {
                releaseButtonToAction(string.Empty);
            }
        }

        void OnTriggerEnter2D(Collider2D col)
        {

            if (col.tag == "Player")
            {
                _canPress = true;
            }

        }

        void OnTriggerExit2D(Collider2D col)
        {

            if (col.tag == "Player")
            {
                _canPress = false;
            }

        }

        void pressButtonToAction(string message)
        {

            if (!_isChange)
            {

                _isProccess = true;

                _playerComponent.setCanMove(false);
                colTuto.SetActive(false);
                _playerComponent.tutorialDetector.tutorial.SetActive(false);

                // changeClothes runs only if the process finishes; cancelAnimations in
                // releaseButtonToAction stops it.
                _processButton.playSquareProcess(0.5f, changeClothes);

            }
        }


        void changeClothes()
        {
            _isProccess = false;

            _playerComponent.setCanMove(true);

            // Movement is restored but jumping stays off after the change.
            _playerComponent.canJump = false;


            _isChange = true;

            colForce.SetActive(true);

            clothes.SetActive(false);

            _playerComponent.changeAnim(true);
            _playerComponent.showIdle();

            _skin.changeValidate(true);
        }

        void releaseButtonToAction(string message)
        {


            if (!_isChange)
            {

                _isProccess = false;

                _playerComponent.setCanMove(true);

                colTuto.SetActive(true);
                _playerComponent.tutorialDetector.tutorial.SetActive(true);

                _playerComponent.showIdle();

                _processButton.cancelAnimations();

            }

        }

        void Update()
        {
            if (!_isChange)
            {
                if (_canPress)
                {
                    // Press and release of button 4 are both checked every frame.
                    _control.detectButton(4, pressButtonToAction);
                    _control.detectButtonUp(4, releaseButtonToAction);

                }
            }
        }

    }
}
