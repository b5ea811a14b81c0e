/*
 * Drives a crawling player that moves only to the right, and only while canMove is true and the
 * horizontal input is positive. It switches between the crawl walk and crawl idle animations only
 * when the state changes. Update reads _control and _animationManager, which are set only in init,
 * so init must run before the first Update.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public class PlayerLaid : MonoBehaviour {

        private Control _control;
        private StateManager _animationManager;
        private bool _canMove = true;
        private bool _isIdle;
        private float _newSpeed;
        private float _inputX;
        private float _speed = 50;
        private float _dis;

        void Start()
        {
	
        }

        public void init()
        {

           _control = new Control();
            _animationManager = GetComponent<Player>().animationManager;
            _animationManager.play("Haimrik_CrawlingIdle");
     

        }

        private void movementAxisX()
        {
            // Zero or negative input falls to the idle branch, so there is no crawling to the
            // left.
            if (_canMove && _inputX > 0)
            {

                // The step is 50 * 5 = 250 units per second; at a deltaTime of 0.02 the x position
                // grows by 5.
                _dis = transform.position.x + _speed * 5 * Time.deltaTime;

                transform.position = new Vector3(_dis, transform.position.y, transform.position.z);

                // _isIdle starts false, so the walk animation plays only after the idle branch has
                // run at least once.
                if (_isIdle)
                {

                    _animationManager.play("Haimrik_CrawlingWalk");

                }

                _isIdle = false;

            }
            else
            {

                // The check stops idle from restarting every frame while the player stands still.
                if (!_isIdle)
                {
                    _isIdle = true;

                    _animationManager.play("Haimrik_CrawlingIdle");
                }

        
            }


        }


        void Update () {

            _inputX = _control.detectAxisRaw(0);
            movementAxisX();
	
        }

        public bool canMove
        {

            get { return _canMove; }
            set { _canMove = value; }

        }

        public StateManager animationManager
        {

            get { return _animationManager; }


        }


    }
}
