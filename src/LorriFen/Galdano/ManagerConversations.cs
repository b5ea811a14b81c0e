/*
 * Loads every conversation from the JSON/conversations text resource into a dictionary keyed by
 * conversation id. It connects to the single ConversationInterface, reusing a scene object with
 * the clone name or instantiating the prefab. FindConversation selects the current conversation,
 * and changeIdNextDialog writes the next dialog id into whichever was selected last, so
 * FindConversation must come first. callInterfaz hands a dialog, or null, to the interface.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ManagerConversations
	{
		private JSONNode _node;
		private TextAsset _file;
		private ConversationInterface _componetInterface;
		private Conversation _currentConversation;
		private GameObject _prefabInterfazConversation;
		private GameObject _conversationInterfaz;
		private Camera _camera;
		private Camera _secondCamera;
		private bool _wasInit;
		private Dictionary<string, Conversation> _conversationDictionary = new Dictionary<string, Conversation>();

		public void init()
		{
			_file = Resources.Load("JSON/conversations") as TextAsset;
			// A missing resource leaves _file null, so reading its text throws before anything
			// else runs.
			_node = JSON.Parse(_file.text);
			_conversationInterfaz = GameObject.Find("ConversationInterfaz(Clone)");
			if (_conversationInterfaz == null)
			{
				_prefabInterfazConversation = Resources.Load("Prefabs/Conversations/ConversationInterfaz") as GameObject;
				_conversationInterfaz = GameObject.Instantiate(_prefabInterfazConversation);
				// Both branches set local z to -50 and call the interface's init, so the interface
				// is ready even when the JSON fails to parse.
				_conversationInterfaz.transform.localPosition = new Vector3(0f, 0f, -50);
				_componetInterface = _conversationInterfaz.GetComponent<ConversationInterface>();
				Debug.Log("<color=yellow> Entro al conversation interfaz con position de </color>" + _componetInterface.transform.position);
				_componetInterface.init(this, false);
			} else
			{
				Debug.Log("<color=yellow> Entro al conversation interfaz con position de </color>" + _conversationInterfaz.transform.position);
				_conversationInterfaz.transform.localPosition = new Vector3(0f, 0f, -50);
				_componetInterface = _conversationInterfaz.GetComponent<ConversationInterface>();
				_componetInterface.init(this, false);
			}

			if (_node == null)
			{
				Debug.Log("es nulo el JSON");
				return;
			}

			// Expected shape: convert is an array of conversations with id and dialogos. Each
			// dialog has type, receptor, message, idDialog, award and an emisor with type, URL,
			// option1 and option2, and each option holds RTA, msg and idSigDialog.
			for (int i = 0; i < _node["convert"].Count; i++)
			{
				Conversation conversation = new Conversation();
				string idConversation = (string)_node["convert"][i]["id"];

				// Dictionary.Add throws on a repeated conversation id, stopping the load.
				_conversationDictionary.Add(idConversation, conversation);
				List<Dialog> dialogList = new List<Dialog>();

				for (int j = 0; j < _node["convert"][i]["dialogos"].Count; j++)
				{
					Dialog dialog = new Dialog();

					// Dialogs keep their JSON order, which Conversation relies on to show index 0
					// first.
					dialogList.Add(dialog);
					dialog.type = (string)_node["convert"][i]["dialogos"][j]["type"];
					dialog.urlReceptor = (string)_node["convert"][i]["dialogos"][j]["receptor"];
					dialog.message = (string)_node["convert"][i]["dialogos"][j]["message"];
					dialog.idDialog = (string)_node["convert"][i]["dialogos"][j]["idDialog"];
					dialog.award = (string)_node["convert"][i]["dialogos"][j]["award"];
					Emisor emisor = new Emisor();
					emisor.typeOfEmisor = (string)_node["convert"][i]["dialogos"][j]["emisor"]["type"];
					emisor.urlEmisor = (string)_node["convert"][i]["dialogos"][j]["emisor"]["URL"];
					Options option = new Options();
					option.RTA = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option1"]["RTA"];
					option.menssage = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option1"]["msg"];
					option.idNextDialog = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option1"]["idSigDialog"];
					emisor.OptionNumber1 = option;
					Options option2 = new Options();
					option2.RTA = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option2"]["RTA"];
					option2.menssage = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option2"]["msg"];
					option2.idNextDialog = (string)_node["convert"][i]["dialogos"][j]["emisor"]["option2"]["idSigDialog"];
					emisor.OptionNumber2 = option2;
					// Called last so urlReceptor is already set when init loads the receptor
					// sprite.
					dialog.init(emisor);
				}
				conversation.dialogList = dialogList;
			}
		}

		public void getComponetInterface()
		{
			_componetInterface = _conversationInterfaz.GetComponent<ConversationInterface>();
			_componetInterface.init(this, false);
		}

		public void changeIdNextDialog(string idNextDialog)
		{
			_currentConversation.idTempDialog = idNextDialog;
		}

		public Conversation FindConversation(string idConversation)
		{
			// An unknown id throws KeyNotFoundException; the found conversation also becomes the
			// one changeIdNextDialog writes to.
			_currentConversation = _conversationDictionary[idConversation];
			return _conversationDictionary[idConversation];
		}

		public void callInterfaz(Dialog dialog)
		{
			if (dialog != null)
			{
				// A real dialog hides any open choice and activates the interface before handing
				// it over.
				_componetInterface.deactiveOptionUI();
				_componetInterface.gameObject.SetActive(true);
				_componetInterface.showMessage(dialog);
			} else
			{
				_componetInterface.showMessage(null);
			}
		}

		public void callAward(string nameAward)
		{
		}
	}
}
