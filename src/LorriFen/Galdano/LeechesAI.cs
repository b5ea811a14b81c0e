/*
 * Controls one pooled leech that sits either on the player (show with a Player) or on the jester
 * (show with a JesterAI). Its animation name is the state prefix plus the substate number, such as
 * Idle_1. A repeating newSubState timer raises the substate up to 3. After kill flings the leech,
 * the first Floor contact moves it from Idle to Dying, and a finished Dying_ animation moves it on
 * to Dead. finalize returns it to inactive and kinematic under its original parent so the pool can
 * reuse it.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
	public class LeechesAI : ScenaryEntity
	{

		private const string IDLE = "Idle_";
		private const string DYING = "Dying_";
		private const string DEAD = "Dead_";

		public SpriteRenderer sprite;

		private Rigidbody2D _rigi;
		private Transform _parent;
		private ColliderEventsController _eventCollider;
		private Action<LeechesAI> _cb;

		private string _state;
		private StateManager _animManager;
		private int _subState = 1;

		private JesterAI _jester;
		private bool _collided;

		public Animator _animEffect;
		public WordEntity.Element elementAttack;

		public override void initialize(WordsLevel level)
		{
			base.initialize(level);
			_collided = false;
			_player = level.levelsManager.player;
			_rigi = GetComponent<Rigidbody2D>();
			// The parent at initialize time is kept so that kill and finalize can move the leech
			// back after it was attached to a body part.
			_parent = transform.parent;

			_eventCollider = GetComponent<ColliderEventsController>();
			_eventCollider.colliderEventHandler = collider;

			_animManager = GetComponentInChildren<StateManager>();
			_animManager.animationCompleted = completeAnim;

			_state = IDLE;
			_subState = 1;
		}

		private void collider(bool isTrigger, bool onEnter, GameObject hitObject, int colliderId)
		{
			// _collided lets only the first Floor contact count, so a bouncing leech advances
			// once. The finished Dying animation then moves it to Dead.
			if(!_collided && onEnter && hitObject.tag == "Floor")
			{
				_collided = true;
				showNextState();
				transform.localEulerAngles = Vector3.zero;
			}
		}

		public void show(Player player, Action<LeechesAI> cb)
		{
			_cb = cb;

			gameObject.SetActive(true);
			gameObject.transform.localScale = Vector3.one;
			transform.localPosition = Vector3.zero;
			// Player leeches start rotated 90 degrees, and the landing handler zeroes the rotation
			// again.
			transform.localEulerAngles = new Vector3(0, 0, 90);

			_animManager.play(_state + _subState);
			sprite.sortingOrder = 20;

			// The player loses 1 point without a hurt animation after 1 s and then every 2 s. The
			// substate rises every 6 s, so Idle_1 becomes Idle_3 after 12 s.
			InvokeRepeating("hurtPlayer", 1, 2);

			InvokeRepeating("newSubState", 6, 6);
		}

		public void show(JesterAI jesterAI, Action<LeechesAI> cb)
		{
			_cb = cb;
			_jester = jesterAI;

			gameObject.SetActive(true);
			_animManager.play(_state + _subState);

			// Jester leeches deal no damage here, because JesterAI runs its own drain. They grow
			// every 12 s.
			InvokeRepeating("newSubState", 12, 12);
			sprite.sortingOrder = -1;
			gameObject.transform.localScale = Vector3.one;
			gameObject.transform.localPosition = Vector3.zero;
		}

		public void kill()
		{
			transform.SetParent(_parent);
			gameObject.transform.localScale = Vector3.one * 4;

			_rigi.isKinematic = false;

			// Both velocity components are positive, so the freed leech flies up and along +x
			// before landing on the floor.
			_rigi.velocity = new Vector2(UnityEngine.Random.Range(150, 300), UnityEngine.Random.Range(100, 200));

			CancelInvoke();
		}

		public void hurtJester()
		{
			if(_jester.isLive())
			{
				_jester.applyDamage();
			}
			else
			{
				CancelInvoke();
			}
		}

		public void hurtPlayer()
		{
			_player.showDamage(elementAttack, 1, false);

			_animEffect.gameObject.SetActive(true);
			_animEffect.Play("HealthBlood", 0, 0);
			

		 	if( _player.isDead)
			{
				CancelInvoke();
				
			}
		}

		public override void finalize()
		{
			CancelInvoke();
			_animEffect.gameObject.SetActive(false);
			transform.SetParent(_parent);
			_rigi.isKinematic = true;
			_rigi.velocity = Vector2.zero;
			_rigi.angularVelocity = 0f;
			gameObject.SetActive(false);
			_subState = 1; 
			_state = IDLE;
			_collided = false;
			base.finalize();
		}

		private void showNextState()
		{
			switch(_state)
			{
				case IDLE:
					_state = DYING;
				break;

				case DYING:
					_state = DEAD;
				break;

				default:
					_state = IDLE;
				break;
			}
			_animManager.play(_state + _subState);
		}

		private void newSubState()
		{
			// Clamped at 3, so starting from 1 the sequence is 2, 3, 3 and so on.
			_subState++;
			if(_subState > 3)
			{
				_subState = 3;
			}

			_animManager.play(_state + _subState);
		}

		private void completeAnim(string name)
		{
			// Only a finished Dying_ animation advances the leech. showNextState then plays Dead_
			// with the same substate.
			if(name.Contains(DYING))
			{
				showNextState();
			}
		}
	}
}
