/*
 * A singleton that survives scene loads, builds the quest list under the main camera, hooks it to
 * QuestController, and moves the selected row with vertical input.
 */
namespace LorriFen.Galdano
{    
    using UnityEngine;
	using Rewired;

    public class QuestUI : MonoBehaviour
    {
        public GameObject questList;

        private QuestUIList _questList;

		private bool _show;
		private Control _control;
		private float _inputY;
		private int _pos;
 		private bool _canMove;
        private bool _canShow = true;

        private static volatile QuestUI _singleton = null;

		private float _speed = 500f;


        public static QuestUI instance
        {
            get
            {
                return _singleton;
            }
        }

		private void Start () 
		{
            // The first QuestUI is kept across scene loads and later copies destroy their object.
            // init still runs on the kept one each time, so every such load builds another list
            // under the current main camera.
            if (_singleton == null)
            {
                _singleton = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                if (this != _singleton)
                {
                    Destroy(this.gameObject);
                }
            }
            _singleton.init();
		}

		 
		public void init () 
		{         
			GameObject go = Instantiate(questList) as GameObject;
			go.transform.parent = Camera.main.transform;

			_questList = go.GetComponent<QuestUIList>();
            _questList.init(gameObject);
            _control = new Control();
            QuestController.instance().setQuestUI();
		}


 		/// <summary>
 		/// Moves one row per push: input past ±0.2 steps the selection and locks it, and only input
 		/// of exactly 0 unlocks it. With 3 rows, the position stays between 0 and 2, so a downward
 		/// push at row 2 does nothing.
 		/// </summary>
 		private void moveY()
		{
			if(_inputY< -0.2f && _canMove && _pos < _questList.getChilds() -1)
            {
                _canMove = false;
				_questList.unSelectQuest(_pos);
				_pos += 1;
                _questList.selectQuest(_pos);
            }
 
            if(_inputY > 0.2f && _canMove && _pos > 0)
            {
                _canMove = false;
				_questList.unSelectQuest(_pos);
				_pos -= 1;
                _questList.selectQuest(_pos);
            }

            if(_inputY == 0)
            {
                _canMove = true;
            }
		}

        /// <summary>
        /// QuestUIList calls this after adding or removing rows, since it reselects row 0.
        /// </summary>
        public void resetPos()
        {
            _pos = 0;
        }

		public QuestUIList getQuestListUI()
		{
			return _questList;
		}


        public bool canShow
        {
            set
            {
                _canShow = value;
                _show = value;
            }
        }
    }
}
