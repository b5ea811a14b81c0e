using System;
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Holds the dialogs of one conversation and two cursors: _index for the dialog getNextDialog
	/// last returned and _idTempDialog for the id of the dialog that follows it.
	/// </summary>
	public class Conversation
	{
		private List<Dialog> _dialogList;
		private ConversationInterface _componentInterface;
		private ManagerConversations _componetManager;
		private Dialog _lastDialog;
		private Dialog _currentDialog;
		private int _index;
		private string _idTempDialog;

		public Conversation()
		{
			_index = -1;
			_dialogList = new List<Dialog>();
		}

		public void nextDialog()
		{
			// A null id means no branch has been chosen yet, so the conversation starts at its
			// first dialog.
			if (_idTempDialog == null)
			{
				if (0 < _dialogList.Count)
				{
					_currentDialog = _dialogList[0];
					_lastDialog = _dialogList[0];
					_componetManager.callInterfaz(_dialogList[0]);
				} else
				{
					_componetManager.callInterfaz(null);
				}
			} else
			{
				for (int i = 0; i < _dialogList.Count; i++)
				{
					// Only "any" and "prize" dialogs can follow a branch; for any other type every
					// iteration sends null to the interface.
					if (_lastDialog.type == "any" || _lastDialog.type == "prize")
					{
						if (_dialogList[i].idDialog == _idTempDialog)
						{
							_lastDialog = _dialogList[i];
							_currentDialog = _dialogList[i];
							if (0 < _dialogList.Count)
							{
								_componetManager.callInterfaz(_dialogList[i]);
							} else
							{
								_componetManager.callInterfaz(null);
							}
							if (_dialogList[i].type == "last and Award" || _dialogList[i].type == "prize")
							{
								_componetManager.callAward(_dialogList[i].award);
							}
							break;
						}
					} else
					{
						_componetManager.callInterfaz(null);
					}
				}
			}
		}

		public Dialog getNextDialog()
		{
			// The index starts at -1, so the first call returns element 0; after it comes the dialog
			// whose id the shown one (or the chosen option) named, and none ends the conversation.
			// Once past the end every call returns null.
			if (_index < 0 || _index >= _dialogList.Count)
			{
				_index++;
			} else
			{
				int next = _dialogList.Count;
				for (int i = 0; i < _dialogList.Count; i++)
				{
					if (_dialogList[i].idDialog == _idTempDialog)
					{
						next = i;
						break;
					}
				}
				_index = next;
			}
			return _dialogList.Count > _index ? _dialogList[_index] : null;
		}

		public bool hasDialog()
		{
			// With no current dialog yet, the conversation still counts as having dialogs to show.
			if (_currentDialog == null)
			{
				return true;
			}

			if (_currentDialog.type == "any" || _currentDialog.type == "prize")
			{
				return true;
			}

			return false;
		}

		public void deactiveConversation()
		{
			_componetManager.callInterfaz(null);
		}

		public void restart()
		{
			_index = -1;
			// This resets to the empty string rather than null, so a later nextDialog takes the
			// branch-lookup path instead of starting over.
			_idTempDialog = string.Empty;
		}

		public string idTempDialog
		{
			get
			{
				return _idTempDialog;
			}

			set
			{
				_idTempDialog = value;
			}
		}

		public List<Dialog> dialogList
		{
			get
			{
				return _dialogList;
			}

			set
			{
				_dialogList = value;
			}
		}

		public int indexConversation
		{
			get
			{
				return _index;
			}

			set
			{
				_index = value;
			}
		}
	}
}
