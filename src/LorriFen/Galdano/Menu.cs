/*
 * Runs a keyboard or gamepad navigable list built from the Element components under this object.
 * Each frame Update reads button codes through Control and, depending on the menu's orientation,
 * either moves the selection or changes the current element's value. LateUpdate watches horizontal
 * mouse movement: moving the mouse hands control to the buttons, and the next directional press
 * takes it back and reselects from the element whose button reports a selection. Elements 1 and 2
 * mirror the SoundController music and effect levels, and element 3 mirrors mute when special is
 * set. openMenuAndDesableMouse and open rely on Start having run, and the first of them calls
 * Start itself if needed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	public class Menu : MonoBehaviour
	{	
		public enum MenuType{
			HORIZONTAL,
			VERTICAL
		}
		/// <summary>
		/// VERTICAL moves the selection on codes 16 and 30 and changes values on 31 and 20;
		/// HORIZONTAL swaps these roles.
		/// </summary>
		public MenuType type;
		private Control _control;
		private List <Element> _listElement;
		private Element _currentElement;
		private AudioSource _audioMusic;
		private SoundController _soundController;
		private Element _tempElement;
		private GameObject _canvas;
		private int _currentIndex;
		private bool _disabledInput;
		private bool _init;
		public bool special = true;

		private Vector3 lastMouseCoordinate = Vector3.zero;
		private Vector3 mouseDelta = Vector3.zero;

		/// <summary>
		/// True while the mouse drives hover; the first directional press clears it and LateUpdate
		/// sets it again on mouse movement.
		/// </summary>
		private bool _MoveWithMouse = true;

		void Awake()
		{
			Element[] e = GetComponentsInChildren<Element>();
			_listElement = new List<Element>(e);
			_soundController = SoundController.Instance;
		}

		void Start()
		{
			_currentIndex = 0;
			_control = new Control();

			_currentElement = _listElement[_currentIndex];
			_audioMusic =  Camera.main.GetComponent<AudioSource> ();
			_canvas = GameObject.Find ("CanvasPause");
			// mouseDelta changes only in LateUpdate, so before the first LateUpdate it is zero and
			// the hover look is used.
			if (mouseDelta.x == 0)
            {
				_currentElement.showHover();
            }
			else
            {
				_currentElement.showWhite();
			}
			if(special)
			{
				if(_listElement.Count >= 4)
				{
					_listElement[1].updateValue(_soundController.musicLevel);
					_listElement[2].updateValue(_soundController.effectLevel);
					_listElement[3].updateValue(_soundController.mute);
				}
			}

			// Elements are opened only on the first Start; when Start runs a second time after
			// openMenuAndDesableMouse, _init is already true and this is skipped.
			if (!_init) {
				_listElement.ForEach(delegate(Element el) {
					el.open();
				});
			}
			// Unlike the block above, this indexes 1 and 2 (music and effect) without any count
			// check, so a menu with fewer than three elements throws here.
			_listElement[1].currentVal = _soundController.musicLevel;
			_listElement[2].currentVal = _soundController.effectLevel;
			_init = true;
		}

		/// <summary>
		/// Rebuilds the element list if Awake has not yet filled it, so it can be called on an
		/// inactive menu.
		/// </summary>
		public void updateValues()
		{
			if(_listElement == null)
			{
				Element[] e = GetComponentsInChildren<Element>();
				_listElement = new List<Element>(e);
			}
			_soundController = SoundController.Instance;
			_listElement[1].currentVal = _soundController.musicLevel;
			_listElement[2].currentVal = _soundController.effectLevel;
		}

		/// <summary>
		/// In vertical mode an out-of-range index is clamped, so -1 checks element 0 and Count
		/// checks the last one; in horizontal mode the index is used as given.
		/// </summary>
		bool canShowOver(int index, bool isVertical)
		{
			if(isVertical)
			{

				if(index < 0)
				{
					index = 0;
				}
				if(index > _listElement.Count-1)
				{
					index = _listElement.Count-1;
				}
			}

			return _listElement[index].isEnabled;
		}

		public void changeMutedState (int val)
		{
			_listElement[1].currentVal = val;
			_listElement[1].updateValue(_soundController.musicLevel);
			_listElement[2].currentVal = val;
			_listElement[2].updateValue(_soundController.effectLevel);
		}

		void setAllNormal()
		{
			_listElement.ForEach(delegate(Element elem) {
				if(elem.isEnabled)
				{
					elem.showNormal();
				}
			});
		}

		void ButtonInteract(bool isInteract)
		{
			_listElement.ForEach(delegate(Element elem) {
				if(elem.isEnabled)
				{
					elem.isInteractButton(isInteract);
				}
			});
		}

		/// <summary>
		/// Every enabled element whose button reports a selection becomes current in turn, so the
		/// last such element in list order wins. _currentIndex is set to its position by a linear
		/// search.
		/// </summary>
		void selectPreviousButton()
		{
			_listElement.ForEach(delegate(Element elem) {

				if(elem.isEnabled)
				{
					if(elem.getButtonSelect() != null)
					{
						_currentElement = elem;

						int i = 0;

						foreach (Element element in _listElement) 
						{
							if(element == elem)
							{
								_currentIndex = i;
								break;
							}
							i++;
						}
					}
				}
			});
		}

		/// <summary>
		/// Skips disabled elements by recursion and, past the end, settles on the last element even
		/// if it is disabled. For example, with four elements, the index at 2 and element 3
		/// disabled, index 3 is skipped, index 4 is out of range, and element 3 is returned.
		/// </summary>
		private Element getNext()
		{
			_currentIndex ++;
			if(_currentIndex >= 0 && _currentIndex < _listElement.Count)
			{
				if(!_listElement[_currentIndex].isEnabled)
				{
					return getNext();
				}
				return _listElement[_currentIndex];
			}
			else
			{
				_currentIndex = _listElement.Count-1;
				return _listElement[_currentIndex];
			}
		}
		/// <summary>
		/// Mirror of getNext: skips disabled elements downward, and below zero returns element 0
		/// whether or not it is enabled.
		/// </summary>
		private Element getPrevious()
		{
			_currentIndex --;
			if(_currentIndex >= 0 && _currentIndex < _listElement.Count)
			{
				if(!_listElement[_currentIndex].isEnabled)
				{
					return getPrevious();
				}
				return _listElement[_currentIndex];
			}
			else
			{
				_currentIndex = 0;
				return _listElement[_currentIndex];
			}
		}

		/// <summary>
		/// Calling Start here lets the menu be opened before Unity has run Start on it.
		/// </summary>
		public void openMenuAndDesableMouse()
		{
			if(!_init)
			{
				Start();
			}
			_MoveWithMouse = false;
			ButtonInteract(false);
			setAllNormal();
			selectPreviousButton();
			_currentElement.showHover();

			updateValues();
		}

		void Update()
		{
			// Set through disabledInput while a submenu or settings window owns input.
			if(_disabledInput)
			{
				return;
			}
			if (_control.detectButtonDown(19)) {
				Debug.Log("Pause");
				_listElement [_currentIndex].showSeleted();
			}
			if (_control.detectButtonDown (14)) {
				_listElement [_currentIndex].showSeleted();
			}
			if(_control.detectButtonDown(16))
			{
				// The first press after mouse use both switches back to button mode and still
				// performs its move in the same frame.
				if(_MoveWithMouse)
				{
					_MoveWithMouse = false;
					ButtonInteract(false);
					setAllNormal();
					selectPreviousButton();
				}
				if(type == Menu.MenuType.VERTICAL)
				{
					_currentElement = getPrevious();
					showHoverElement();
				}
				else
				{
					_currentElement.removeVal();
				}
			}
			if(_control.detectButtonDown (30))
			{
				if(_MoveWithMouse)
				{
					_MoveWithMouse = false;
					ButtonInteract(false);
					setAllNormal();
					selectPreviousButton();
				}
				if(type == Menu.MenuType.VERTICAL)
				{
					_currentElement = getNext ();
					showHoverElement();
				}
				else
				{
					_currentElement.addVal();
				}
			}
			if(_control.detectButtonDown(31))
			{
				if(_MoveWithMouse)
				{
					_MoveWithMouse = false;
					ButtonInteract(false);
					setAllNormal();
					selectPreviousButton();
				}
				if(type == Menu.MenuType.VERTICAL)
				{
					Debug.Log("MenuRight: " + type);
					_currentElement.addVal();
				}
				else
				{
					_currentElement = getNext();
					showHoverElement();
				}
			}
			if(_control.detectButtonDown (20))
			{
				if(_MoveWithMouse)
				{
					_MoveWithMouse = false;
					ButtonInteract(false);
					setAllNormal();
					selectPreviousButton();
				}
				if(type == Menu.MenuType.VERTICAL)
				{
					_currentElement.removeVal();
				}
				else
				{
					_currentElement = getPrevious();
					showHoverElement();
				}
			}
		}

		private void showHoverElement()
		{
			if(_currentElement != null)
			{	
				setAllNormal();
				if (mouseDelta.x == 0)
				{
					_currentElement.showHover();
				}
				else
				{
					_currentElement.showWhite();
				}
			}
		}

		/// <summary>
		/// Has no effect until Start has run, because the element list and current element are not
		/// set up before then.
		/// </summary>
		public void open()
		{
			if(!_init)
			{
				return;
			}
			_listElement.ForEach(delegate(Element el) {
				el.open();
			});
			openMenuAndDesableMouse();
			setAllNormal();
			_currentElement.showHover();
		}

		/// <summary>
		/// Resets the selection to the first element so the next opening starts at the top.
		/// </summary>
		public void close()
		{
			_currentIndex = 0;
			_currentElement = _listElement[_currentIndex];
		}

		/// <summary>
		/// Only horizontal mouse movement is checked, so purely vertical mouse motion does not
		/// switch back to mouse mode.
		/// </summary>
		void LateUpdate()
		{
			mouseDelta = Input.mousePosition - lastMouseCoordinate;
			if(mouseDelta.x != 0 && !_MoveWithMouse)
			{
				setAllNormal();
				ButtonInteract(true);
				_MoveWithMouse = true;
			}
			lastMouseCoordinate = Input.mousePosition;
		}

		public bool disabledInput
		{
			get
			{
				return _disabledInput;
			}
			set
			{
				_disabledInput = value;
			}
		}

		void OnDisable()
		{
			close ();
		}
		/// <summary>
		/// On the first enable this can run before Start while _currentElement is still null;
		/// showHoverElement skips the hover in that case.
		/// </summary>
		void OnEnable()
		{
			_listElement[0].currentVal = _soundController.musicLevel;
			_listElement[1].currentVal = _soundController.effectLevel;
			showHoverElement();
			_listElement[0].currentVal = _soundController.musicLevel;
			_listElement[1].currentVal = _soundController.effectLevel;
		}
	}
}
