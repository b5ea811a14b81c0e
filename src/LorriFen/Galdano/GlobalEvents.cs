using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Scene object that holds the pause HUD. GameController calls init at start-up; from then on
	/// the pause action opens the pause menu while pausing is allowed and the application has the
	/// focus, and the menu's close hides the HUD again.
	/// </summary>
	public class GlobalEvents : MonoBehaviour
	{
		public GameObject hudPause;

		private MenuActions _menuActions;
		private Control _control;
		private bool _appOnFocus = true;

		/// <summary>
		/// Set false when the application loses the focus; user events set it back.
		/// </summary>
		public bool appOnFocus
		{
			get { return _appOnFocus; }
			set { _appOnFocus = value; }
		}

		public void init()
		{
			_control = new Control();
			_menuActions = hudPause.GetComponentInChildren<MenuActions>(true);
			_menuActions.init(closePause);
			hudPause.SetActive(false);
		}

		private void Update()
		{
			if(_control == null || !_appOnFocus || hudPause.activeSelf || !GlobalValues.getBool(ConstValues.CAN_PAUSE))
				return;

			if(_control.detectButtonDown(RewiredActions.PauseButton))
				openPause();
		}

		private void OnApplicationFocus(bool focus)
		{
			_appOnFocus = focus;
		}

		/// <summary>
		/// Input goes to the menu until MenuActions.closeMenu gives the Default category back.
		/// </summary>
		private void openPause()
		{
			hudPause.SetActive(true);
			_control.setCategory(CategoryControl.Category.Menu);
			_menuActions.activePause();
		}

		private void closePause()
		{
			hudPause.SetActive(false);
		}
	}
}
