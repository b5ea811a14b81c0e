/*
 * Runs a timed execution cutscene started by startAction. A soldier walks in and pushes the
 * player, knocking the book loose. Masamba bursts from the book and kills the soldier, then a
 * warrior runs in and opens a conversation. The steps are chained through coroutines and Invoke
 * delays, and every step shares the fields cached in Start.
 */
using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SoldiersHitExecution : MonoBehaviour
	{
		private Player _playerComponent;
		Animator _soldierAnim, _masambaAnim, _bookAnim, _animWarrior;
		private ConversationController _covnersation;
		private TownNPC _NpcWarrior;
		private BoxCollider2D _soldierCol;
		private Rigidbody2D _soldierRigi;

		private float _dis, _initPosX, _disWw, _initPosXWw;

		public GameObject bookHaimrik, masambaOutBook;
		public Transform _soldier;
		public Animator executor;
		public GameObject wordWarrior;
		public float vel, velWw;

		void Start()
		{
			_playerComponent = FindObjectOfType<Player>();
			_soldierAnim = _soldier.GetComponentInChildren<Animator>();
			// The walk ends 100 units left of the soldier's start, so moveSoldier only reaches it
			// when vel is negative.
			_initPosX = _soldier.position.x - 100.0f;
			_masambaAnim = masambaOutBook.GetComponentInChildren<Animator>();
			_covnersation = wordWarrior.GetComponent<ConversationController>();
			_NpcWarrior = wordWarrior.GetComponent<TownNPC>();
			// The warrior is initialised and then hidden, so it appears only when wordWarriorWalk
			// activates it.
			_NpcWarrior.init();
			_NpcWarrior.gameObject.SetActive(false);
			_bookAnim = bookHaimrik.GetComponent<Animator>();
			_animWarrior = wordWarrior.GetComponentInChildren<Animator>();
			_soldierCol = GetComponent<BoxCollider2D>();
			_soldierRigi = GetComponent<Rigidbody2D>();
		}

		void OnEnable()
		{
			// On the first enable, OnEnable runs before Start, so the animator is still null then.
			if(_soldierAnim !=null)
				_soldierAnim.Play("Idle");
		}

		public void startAction()
		{
			StartCoroutine(moveSoldier());
			// Disables the collider on the book's second child for the length of the cutscene.
			bookHaimrik.transform.GetChild(1).GetComponent<BoxCollider2D>().enabled = false;
			_playerComponent.enabled = false;
		}

		private IEnumerator moveSoldier()
		{
			_soldierAnim.Play("Soldier_walk");
			while (_soldier.position.x > _initPosX)
			{
				_dis = _soldier.position.x + (vel * 3.5f) * Time.deltaTime;
				_soldier.position = new Vector2(_dis, _soldier.position.y);
				yield return new WaitForEndOfFrame();
			}
			_soldierAnim.Play("Idle");
			hitPlayer();

		}

		private void hitPlayer()
		{
			_soldierAnim.Play("Soldier_push");
			Invoke("haimrikFall",0.32f);
			_bookAnim.Play("Idle");
		}

		private void haimrikFall()
		{
			// Knocks the player up and to the left. The book is then detached at the player's
			// position and thrown with its own smaller impulse.
			_playerComponent.rigibody.AddForce(new Vector2(-600,500),ForceMode2D.Impulse);
			_playerComponent.soundControllerEntity.play(WordEntityState.HURT);
			bookHaimrik.transform.position =  _playerComponent.transform.position;
			bookHaimrik.transform.parent =  null;
			bookHaimrik.GetComponent<Rigidbody2D>().isKinematic = false;
			bookHaimrik.GetComponent<Rigidbody2D>().AddForce(new Vector2(-50,200),ForceMode2D.Impulse);
			bookHaimrik.GetComponent<Animator>().enabled = true;
			bookHaimrik.GetComponent<SpriteRenderer>().sortingOrder = 25;
			_playerComponent.animationManager.play("Haimrik_SoldierDeath");

			Invoke("afterAnim", 3.2f);
		}
		private void afterAnim()
		{
			masambaOutBook.transform.position = new Vector2(bookHaimrik.transform.position.x,bookHaimrik.transform.position.y);
			_playerComponent.animationManager.play("Idle");

			masambaOutBook.SetActive(true);
			_masambaAnim.Play("Idle");
			// Timeline from this point: Masamba attacks at 0.5 s and the soldier dies at 0.67 s.
			// The animator runs at triple speed from 1.5 s to 2.45 s, and masambaAttack fires at
			// 1.4 s.
			StartCoroutine(changeSizeMasamba());
			Invoke("masambaAttack", 1.4f);
		}

		private IEnumerator changeSizeMasamba()
		{
			_bookAnim.Play("BookOpen_OutputShining");
			_masambaAnim.Play("Masamba_leaveBook");
			yield return new WaitForSeconds(0.5f);
			_masambaAnim.Play("Masamba_attackingHaimrik");
			_masambaAnim.GetComponent<WordEntitySounds>().play(WordEntityState.ATTACK);
			Invoke("afterAttackMasamba", 0.17f);
			StartCoroutine(speedUpMasamba());
		}

		private IEnumerator speedUpMasamba()
		{
			yield return new WaitForSeconds(1.0f);
			_masambaAnim.speed = 3.0f;
			yield return new WaitForSeconds(0.95f);
			_masambaAnim.speed = 1.0f;
		}

		private void afterAttackMasamba()
		{
			_soldierAnim.Play("Soldier_dying");
			_soldierAnim.GetComponent<WordEntitySounds>().play(WordEntityState.HURT);
			// Turning off the trigger and raising gravity lets the soldier's body fall and collide
			// after the rightward impulse.
			_soldierCol.isTrigger = false;
			_soldierRigi.gravityScale = 200;
			_soldierRigi.AddForce(new Vector2(600,250),ForceMode2D.Impulse);
		}

		private void masambaAttack()
		{
			executor.Play("Executoner_scared");
			StartCoroutine(wordWarriorWalk());
		}

		private IEnumerator wordWarriorWalk()
		{
			wordWarrior.SetActive(true);
			_initPosXWw =  wordWarrior.transform.position.x;
			_animWarrior.Play("Algernon_runing");
			// Like the soldier, the warrior covers its 1100 units leftward only if velWw is
			// negative.
			while (wordWarrior.transform.position.x >(_initPosXWw- 1100))
			{
				_disWw = wordWarrior.transform.position.x + (velWw* 3.5f) * Time.deltaTime;
				wordWarrior.transform.position = new Vector2(_disWw, wordWarrior.transform.position.y);
				yield return new WaitForEndOfFrame();
			}
			_animWarrior.Play("Algernon_idle");
			_covnersation.canShowConversationEvent = true;
			_covnersation.showConversation(string.Empty);
			// This wait ends only once canMove is true, and nothing follows it.
			while (!_playerComponent.canMove)
			{
				yield return new WaitForEndOfFrame();
			}

		}
	}
}
