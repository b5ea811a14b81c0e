/*
 * Drives the Masamba creature's scripted beats. While the player is inside its trigger and holding
 * the torch, holding the action button runs a timed square process that ends in showAttack.
 * Releasing the button, or a pause event that passes false, cancels the hold. showAttack runs
 * once, guarded by _wasAttack: it disables every child collider and opens a conversation after 1.5
 * s. Other objects call callAttackMasamba, which schedules a drop, and saveHaimrik, which frees
 * the parent body and walks it right before hiding the soldier.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;

namespace LorriFen.Galdano
{
	public class AnimationsMasamba : MonoBehaviour 
	{
		public ObjectBook book;
		public ObjectTown torch;
		public DropItemsMasamba animationsDrop;
		public GameObject limitJail;
		public Transform soldierTransform;
		public ConversationController _conversationManager;
		private Animator _anim;
		private GameObject _playerObject;
		private Player _playerComponent;
		private ProcessButtons _processButtons;
		private Control _control;
		private Rigidbody2D _rigi;
		private BoxCollider2D[] _boxMasamba;
		public float vel;
		//event triggers
		private bool _isProccess, _isInCollider, _wasAttack;
		private float _initPosX, _dis;
		void Start ()
		{
			_anim = GetComponent<Animator>();
			_playerObject = GameObject.FindObjectOfType<Player>().gameObject;
			_playerComponent = _playerObject.GetComponent<Player>();
			_processButtons = _playerComponent.processButtons;
			_control = new Control();
			_rigi = transform.parent.GetComponent<Rigidbody2D>();
			// The walk target is fixed here at Start, 650 units right of the parent's starting x;
			// moveMasamba stops there.
			_initPosX = transform.parent.transform.position.x + 650;
			_boxMasamba = GetComponentsInChildren<BoxCollider2D>();
			// The subscription is removed in OnDestroy so the static event stops calling this
			// component once it is destroyed.
			MenuActions.PauseEvent += activePause;
		}

		void OnDestroy()
		{
			MenuActions.PauseEvent -= activePause;
		}

		private void activePause(bool value)
		{
			if(!value)
			{
				if(_isProccess)
				{
					cancelButton(string.Empty);
				}
			}
		}

		void OnEnable()
		{
			// Re-enabling after the attack resumes the eating pose instead of the animator's
			// default state.
			if(_wasAttack)
			{
				_anim.Play("Masamba_eating");
			}
		}

		public void callAttackMasamba()
		{
			Invoke("dropObject",0.15f);
			_anim.Play("Masamba_attackingHaimrik");
			_playerComponent.setCanMove(false);
		}

		private void showAttack()
		{
			_isProccess = false;
			_playerComponent.setCanMove(false);
			if(!_wasAttack)
			{
				_playerComponent.animationManager.play("Idle");
				_wasAttack = true;
				_isInCollider = false;
				_playerComponent.setCanMove(false);
				for (int i = 0; i < _boxMasamba.Length; i++)
				{
					_boxMasamba[i].enabled = false;
				}
				_playerComponent.tutorialDetector.tutorial.SetActive(false);
				_anim.Play("Masamba_unfreezing");
				Invoke("callConversation",1.5f);
			}
		}

		private void callConversation()
		{
			_conversationManager.canShowConversationEvent = true;
			_conversationManager.showConversation(string.Empty);
		}
		private void dropObject()
		{
			animationsDrop.eventMasamba();
			// CancelInvoke with no name cancels every pending Invoke on this component, not only
			// dropObject.
			CancelInvoke();
		}
			
		public void saveHaimrik()
		{
			_playerComponent.setCanMove(false);
			GetComponent<BoxCollider2D>().enabled = false;
			_rigi.isKinematic = false;
			limitJail.SetActive(false);
			StartCoroutine(moveMasamba());
			_anim.Play("Masamba_attackingSoldiers");
		}

		private IEnumerator moveMasamba()
		{
			while (transform.parent.transform.position.x < _initPosX)
			{
				_dis = transform.parent.transform.position.x + (vel* 2.7f) * Time.deltaTime;
				transform.parent.transform.position = new Vector2(_dis, transform.parent.transform.position.y);
				yield return new WaitForEndOfFrame();
			}
			book.hideSoldier();
		}
		void OnTriggerEnter2D(Collider2D col)
		{
			if(col.tag =="Player")
			{
				_isInCollider = true;
			}
		}

		void OnTriggerExit2D(Collider2D col)
		{
			if(col.tag =="Player")
			{
				_isInCollider = false;
			}
		}

		private void holdButton(string message)
		{
			_playerComponent.animationManager.play("Haimrik_torchUsing");
			_isProccess = true;
			_playerComponent.setCanMove(false);
			// showAttack is passed as the callback of the 0.45 s square process.
			_processButtons.playSquareProcess(0.45f, showAttack);
		}

		private void cancelButton(string message)
		{
			_isProccess = false;
			_playerComponent.setCanMove(true);
			_playerComponent.animationManager.play("Idle");
			_processButtons.cancelAnimations();
		}
		void Update()
		{
			if(_isInCollider)
			{
				if(torch.wasCatch && !_wasAttack)
				{
					// Both button checks run every frame while these conditions hold; once
					// _wasAttack is set, neither button is read again.
					_control.detectButtonDown(RewiredActions.Actions, holdButton, false);
					_control.detectButtonUp(RewiredActions.Actions, cancelButton);
				}
			}
		}
	}
}
