/*
 * Runs Jalena toward a point 900 units left of where she starts, keeping the player idle and
 * locked meanwhile, then plays her idle, switches the music and opens her conversation.
 */
namespace LorriFen.Galdano
{
	using System.Collections;
	using UnityEngine;

	public class JalenaSaveFat : MonoBehaviour
	{
		private Animator _animJalena;

		private TownNPC _npcJalena;

		private ConversationController _conversationJalena;

		private Player _player;

		private float _dis;

		private float _initPosX;

		public float vel;

		public MusicEventController musicEvent;

		private void Start()
		{
			this._animJalena = this.GetComponentInChildren<Animator>();
			this._npcJalena = this.GetComponentInChildren<TownNPC>();
			this._conversationJalena = this.GetComponentInChildren<ConversationController>();
			// The stopping x is fixed here in Start, 900 units left of the starting position.
			this._initPosX = this.transform.position.x - 900;

			this._player = FindObjectOfType<Player>();
		}

		public void startMove()
		{
			this.StartCoroutine(this.moveJalena());
		}

		private IEnumerator moveJalena()
		{
			this._animJalena.Play("JalennaHurryRun");
			this._player.animationManager.play("Idle", null);

			// The loop ends only once x drops to _initPosX, so vel must be negative; with vel of
			// -100 she moves 270 units left per second and arrives in about 3.3 seconds. Whenever
			// the player regains movement mid-run it is taken away again.
			while (transform.position.x > this._initPosX)
			{
				if (this._player.canMove)
				{
					this._player.setCanMove(false);
					this._player.animationManager.play("Idle", null);
				}

				this._dis = this.transform.position.x + (this.vel * 2.7f) * Time.deltaTime;
				this.transform.position = new Vector2(this._dis, this.transform.position.y);

				yield return new WaitForEndOfFrame();
			}

			this._animJalena.Play("JalennaHurryIdle");
			this.musicEvent.changeMusic("AvisoJelena");
			this._conversationJalena.canShowConversationEvent = true;
			this._conversationJalena.showConversation(string.Empty);
		}
	}
}
