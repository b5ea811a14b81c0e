/*
 * Shows the two answers of an especial dialog and lets the player pick one with the horizontal
 * axis. callOpctions stores each option's text and next dialog id and word-wraps both texts. Each
 * frame, Update enlarges the selected text and writes its next id into the conversation through
 * ConversationInterface, so the choice in place when the next message is requested decides the
 * branch. init must run first to create the measuring copies and record the base font sizes.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class OptionUi : MonoBehaviour
	{
		private ConversationInterface _componentConversationInterface;
		private TextMesh _componentTextMesh1;
		private TextMesh _componentTextMesh2;
		private TextMesh _tempComponetTextMesh1;
		private TextMesh _tempComponetTextMesh2;
		private MeshRenderer _tempComponentMeshRenderer1;
		private MeshRenderer _tempComponentMeshRenderer2;
		private GameObject _tempText1;
		private GameObject _tempText2;
		public GameObject text1;
		public GameObject text2;
		private string[] _tempMessage;
		private string _message1;
		private string _message2;
		private string _nextId1;
		private string _nextId2;
		/// <summary>
		/// 0 selects the first option and 1 the second; OnEnable resets it to 0 each time the
		/// choice opens.
		/// </summary>
		private int selectOption = 0;
		public int maxWidthMessage = 5;
		private int _startFontSize1;
		private int _startFontSize2;
		private float _inputXRaw;
		private bool _canMove;

		public void init(ConversationInterface conversation)
		{
			_componentTextMesh1 = text1.GetComponent<TextMesh>();
			_componentTextMesh2 = text2.GetComponent<TextMesh>();
			_tempText1 = Instantiate(text1);
			_tempText1.transform.parent = transform;
			_tempComponetTextMesh1 = _tempText1.GetComponent<TextMesh>();
			_tempComponentMeshRenderer1 = _tempText1.GetComponent<MeshRenderer>();
			_tempText2 = Instantiate(text2);
			_tempText2.transform.parent = transform;
			_tempComponetTextMesh2 = _tempText2.GetComponent<TextMesh>();
			_tempComponentMeshRenderer2 = _tempText2.GetComponent<MeshRenderer>();
			_startFontSize1 = _componentTextMesh1.fontSize;
			_startFontSize2 = _componentTextMesh2.fontSize;
			_componentConversationInterface = conversation;
		}

		private void OnEnable()
		{
			selectOption = 0;
		}

		public void callOpctions(Options optionNumber1, Options optionNumber2)
		{
			_message1 = optionNumber1.menssage;
			_message2 = optionNumber2.menssage;
			_nextId1 = optionNumber1.idNextDialog;
			_nextId2 = optionNumber2.idNextDialog;
			processingText(_message1, _message2);
		}

		private void processingText(string message1, string message2)
		{
			_componentTextMesh1.text = string.Empty;
			_tempComponetTextMesh1.gameObject.SetActive(true);
			_tempComponetTextMesh1.text = string.Empty;
			_tempMessage = message1.Split(" "[0]);
			for (int i = 0; i < _tempMessage.Length; i++)
			{
				_tempComponetTextMesh1.text = _tempComponetTextMesh1.text + " " + _tempMessage[i];
				if (_tempComponentMeshRenderer1.bounds.size.x > maxWidthMessage)
				{
					_componentTextMesh1.text = _componentTextMesh1.text + "\n";
					_tempComponetTextMesh1.text = string.Empty;
				}
				_componentTextMesh1.text = _componentTextMesh1.text + " " + _tempMessage[i];
			}
			_tempComponetTextMesh1.gameObject.SetActive(false);
			_componentTextMesh2.text = string.Empty;
			_tempComponetTextMesh2.gameObject.SetActive(true);
			_tempComponetTextMesh2.text = string.Empty;
			_tempMessage = message2.Split(" "[0]);
			for (int i = 0; i < _tempMessage.Length; i++)
			{
				_tempComponetTextMesh2.text = _tempComponetTextMesh2.text + " " + _tempMessage[i];
				if (_tempComponentMeshRenderer2.bounds.size.x > maxWidthMessage)
				{
					_componentTextMesh2.text = _componentTextMesh2.text + "\n";
					_tempComponetTextMesh2.text = string.Empty;
				}
				_componentTextMesh2.text = _componentTextMesh2.text + " " + _tempMessage[i];
			}
			_tempComponetTextMesh2.gameObject.SetActive(false);
		}

		private void Update()
		{

			// The previous frame's axis is tested before the new read, so a move is re-armed only
			// after the stick returns within 0.2 of centre.
			if (_inputXRaw > -0.2 && _inputXRaw < 0.2)
			{
				_canMove = true;
			}
			_inputXRaw = Input.GetAxisRaw("Horizontal");
			switch (selectOption)
			{
				// The selected text grows by 5 points over its starting size, and the other
				// returns to its start.
				case 0:
					_componentTextMesh1.fontSize = _startFontSize1 + 5;
					_componentTextMesh2.fontSize = _startFontSize2;
					_componentConversationInterface.changeIdNextDialog(_nextId1);
					break;
				case 1:
					_componentTextMesh2.fontSize = _startFontSize2 + 5;
					_componentTextMesh1.fontSize = _startFontSize1;
					_componentConversationInterface.changeIdNextDialog(_nextId2);
					break;
				default:
					print("esta fuera de rango " + selectOption);
					break;
			}
			// A push beyond 0.5 moves one step, and the selection stays clamped to 0 or 1; holding
			// right at 1.0 moves from 0 to 1 once, then waits for release.
			if (_inputXRaw > 0.5f && _canMove && selectOption < 1)
			{
				selectOption++;
				_canMove = false;
			} else if (_inputXRaw < -0.5f && _canMove && selectOption > 0)
			{
				selectOption--;
				_canMove = false;
			}
		}
	}

	/// <summary>
	/// One answer choice: menssage is the text shown in OptionUi, and idNextDialog is the dialog
	/// that follows it.
	/// </summary>
	public class Options
	{
		public string RTA;
		public string menssage;
		public string idNextDialog;
	}
}
