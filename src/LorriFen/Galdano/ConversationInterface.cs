/*
 * Scene-wide dialog box that steps through a Conversation one dialog at a time. showMessage2
 * selects the conversation and calls showNextMessage, which pulls the next dialog, word-wraps its
 * text and places the emitter and receptor portraits from a sprite atlas. It then either opens the
 * two-choice OptionUi or sets the next dialog id from the first option. When the conversation
 * returns no dialog, the box is hidden, the player's conversation ends unless changeAnim is set,
 * and the completion callback runs. init must run before any message so the measuring text, sound
 * and atlas sprites exist.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ConversationInterface : MonoBehaviour
	{
		/// <summary>
		/// Set by the first instance to wake; later instances destroy their game object, so
		/// instance keeps pointing to one box.
		/// </summary>
		private static volatile ConversationInterface _singleton = null;

		public int maxWidthMessage = 8;
		public bool _isShowing;
		private Dialog _tempDialog;
		private ManagerConversations _componetManagerConversation;
		public OptionUi optionUi;
		private Options _componetOption;
		private Options _componetOption2;
		private TextMesh _componetTextMesh;
		private TextMesh _tempComponetTextMesh;
		private MeshRenderer _tempComponentMeshRenderer;
		private Sprite sprite;
		private Sprite tempSpriteEmisor;
		private Sprite tempSpriteReceptor;
		public GameObject _prefabEmiter;
		public GameObject _prefabReceptor;
		private GameObject _tempText;
		public GameObject posReceptor;
		public GameObject posEmiter;
		public GameObject principalText;
		public GameObject imagenText;
		public GameObject imagenEnter;
		private string _typoOfEmisor;
		private string[] _tempMessage;
		private Sprite[] tempEmisorSprite;
		private Player _componetPlayerTown;
		private Conversation _currentConversation;
		private Action<string> _completed;
		private ConversationInfo _conversationInfo;
		private AtlasController _atlasController;
		private bool isSecondTown;
		private WordEntitySounds _audioSource;

		private ConversationInterface()
		{
		}

		public static ConversationInterface instance
		{
			get
			{
				return _singleton;
			}
		}

		private void Awake()
		{
			if (_singleton == null)
			{
				_singleton = this;
				_componetPlayerTown = FindObjectOfType<Player>();
				_atlasController = AtlasController.instance;
				_audioSource = GetComponent<WordEntitySounds>();
			} else if (this != _singleton)
			{
				Destroy(gameObject);
			}
		}

		public void init(ManagerConversations manager, bool isTownSecond)
		{
			_componetTextMesh = principalText.GetComponent<TextMesh>();
			// A hidden copy of the main text, parented here, is used only to measure how wide a
			// line grows before wrapping.
			_tempText = Instantiate(principalText);
			_tempText.transform.parent = transform;
			_tempComponetTextMesh = _tempText.GetComponent<TextMesh>();
			_tempComponentMeshRenderer = _tempText.GetComponent<MeshRenderer>();
			_audioSource.GetComponent<IndependentSound>().initSound();	// Initialize sound
			// Every portrait lookup in showEmiter and showReceptor searches this array by sprite
			// name.
			tempEmisorSprite = Resources.LoadAll<Sprite>("Prefabs/Conversations/AtlasConversation");
			optionUi.init(this);
		}

		/// <summary>
		/// Replaces any earlier callback; passing nothing clears it, so no completion call is made.
		/// </summary>
		public void setComplete(Action<string> completed = null)
		{
			_completed = completed;
		}

		public void showMessage(Dialog dialog)
		{
			Debug.Log("<color=red>Ya nose usa con ese parametro</color>");
		}

		public void showNextMessage(bool changeAnim)	// Shows the next dialog
		{
			// The conversation hands on the dialog whose id the shown one (or the chosen option) named.
			_tempDialog = _currentConversation.getNextDialog();	// Gets the next dialog from the actual conversation

			if (_tempDialog != null)
			{
				_audioSource.play(WordEntityState.TURN, 0);	// audio for next message
				_typoOfEmisor = _tempDialog.componentEmisor.typeOfEmisor;
				_componetOption = _tempDialog.componentEmisor.OptionNumber1;
				_componetOption2 = _tempDialog.componentEmisor.OptionNumber2;
				processingText();
				showEmiter();
				showReceptor();
				// Quest display stays off while a dialog is open and is turned back on when the
				// conversation runs out.
				GlobalValues.set(ConstValues.CAN_SHOW_QUEST, false);
				// For an especial emitter the choice is left to OptionUi, which keeps rewriting
				// the next id while open; otherwise the first option's id decides what follows.
				if (_typoOfEmisor == "especial")
				{
					optionUi.gameObject.SetActive(true);
					optionUi.callOpctions(_componetOption, _componetOption2);
				} else
				{
					deactiveOptionUI();
					changeIdNextDialog(_componetOption.idNextDialog);
				}
			} else
			{
				if (_prefabEmiter != null)
				{
					_prefabEmiter.SetActive(false);
				}
				if (_prefabReceptor != null)
				{
					_prefabReceptor.SetActive(false);
				}
				_componetTextMesh.text = null;
				Debug.Log("<color=blue> Va a cambiar la animacion??????? </color>" + changeAnim);
				// showMessage2 passes its changeConversation flag here; when it is true, the
				// player's endConversation call is skipped.
				if (!changeAnim)
				{
					_componetPlayerTown.endConversation(false);
				}
				_componetPlayerTown.tutorialDetector.tutorial.SetActive(false);
				imagenText.SetActive(false);
				imagenEnter.SetActive(false);
				GlobalValues.set(ConstValues.CAN_SHOW_QUEST, true);
				_audioSource.play(WordEntityState.TURN, 0);	// audio for next message
				if (_completed != null)
				{
					// The callback always receives an empty string.
					_completed(string.Empty);
				}
			}
		}

		public void showMessage2(ConversationInfo conversationInfo, bool changeConversation)
		{
			_currentConversation = conversationInfo.conversation;
			_conversationInfo = conversationInfo;
			showNextMessage(changeConversation);
		}

		private void processingText()	// Prints the actual dialog to the user
		{
			_componetTextMesh.text = string.Empty;
			_tempComponetTextMesh.text = string.Empty;
			_tempComponetTextMesh.gameObject.SetActive(true);
			// Splits on single spaces, so repeated spaces yield empty words that still add a
			// space.
			_tempMessage = _tempDialog.message.Split(" "[0]);
			for (int i = 0; i < _tempMessage.Length; i++)
			{
				_tempComponetTextMesh.text = _tempComponetTextMesh.text + " " + _tempMessage[i];
				if (_tempComponentMeshRenderer.bounds.size.x > maxWidthMessage)
				{
					_componetTextMesh.text = _componetTextMesh.text + "\n";
					_tempComponetTextMesh.text = string.Empty;

					Vector2 newPosition = _componetTextMesh.transform.localPosition;
					_componetTextMesh.transform.localPosition = newPosition;
				}
				_componetTextMesh.text = _componetTextMesh.text + " " + _tempMessage[i];
			}
			_tempComponetTextMesh.gameObject.SetActive(false);
			imagenEnter.GetComponent<SpriteRenderer>().sprite = _atlasController.getKeySprite("Actions");
			imagenEnter.SetActive(true);
			imagenText.SetActive(true);
			// Each shown dialog tells the player a conversation is running.
			_componetPlayerTown.startConversation();
		}

		private void showEmiter()	// Show the image of the emisor (the NPC)
		{
			if (_prefabEmiter != null)
			{
				_prefabEmiter.SetActive(false);
			}
			// With a non-empty atlas, a name mismatch clears the result and a match stops the
			// search, so an unknown urlEmisor leaves the portrait without a sprite.
			for (int i = 0; i < tempEmisorSprite.Length; i++)
			{
				if (tempEmisorSprite[i].name == _tempDialog.urlEmisor)
				{
					tempSpriteEmisor = tempEmisorSprite[i];
					break;
				}
				tempSpriteEmisor = null;
			}
			_prefabEmiter.GetComponent<SpriteRenderer>().sprite = tempSpriteEmisor;
			_prefabEmiter.SetActive(true);
			// The emitter portrait takes posReceptor's position, and the receptor takes
			// posEmiter's.
			_prefabEmiter.transform.localPosition = posReceptor.transform.localPosition;
			Vector2 imagenScale = imagenText.transform.localScale;
			// The text bubble's x scale is 1.3 without an emitter sprite and -1.3 with one,
			// mirroring it horizontally.
			if (tempSpriteEmisor == null)
			{
				imagenScale.x = 1.3f;
			} else
			{
				imagenScale.x = -1.3f;
			}
			imagenText.transform.localScale = imagenScale;
		}

		private void showReceptor()
		{
			if (_prefabReceptor != null)
			{
				_prefabReceptor.SetActive(false);
			}
			for (int i = 0; i < tempEmisorSprite.Length; i++)
			{
				if (tempEmisorSprite[i].name == _tempDialog.urlReceptor)
				{
					tempSpriteReceptor = tempEmisorSprite[i];
					break;
				}
				tempSpriteReceptor = null;
			}
			_prefabReceptor.GetComponent<SpriteRenderer>().sprite = tempSpriteReceptor;
			_prefabReceptor.SetActive(true);
			_prefabReceptor.transform.localPosition = posEmiter.transform.localPosition;
		}

		/// <summary>
		/// Writes to the conversation set by the latest showMessage2; OptionUi calls this every
		/// frame while a choice is open.
		/// </summary>
		public void changeIdNextDialog(string nextId)
		{
			_currentConversation.idTempDialog = nextId;
		}

		public void deactiveOptionUI()
		{
			optionUi.gameObject.SetActive(false);
		}

		public Player componetPlayerTown
		{
			get
			{
				return _componetPlayerTown;
			}
		}

		public Dialog tempDialog
		{
			get
			{
				return _tempDialog;
			}

			set
			{
				_tempDialog = value;
			}
		}

		public Conversation currentConversation
		{
			get
			{
				return _currentConversation;
			}
		}
	}
}
