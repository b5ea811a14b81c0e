/*
 * Controls Jelena in two phases: startRun locks the player, flips them if isLeft is false and runs
 * her 1074 local units right before opening her conversation; afterwards, while followPlayer is
 * set by JelenaStartFollow, Update moves her left along with the player. changeState ends the
 * following and turns off her colliders.
 */
namespace LorriFen.Galdano
{
	using System.Collections;
	using UnityEngine;

	public class JelenaRunTown : MonoBehaviour
	{
		private Player _playerComponent;

		private Transform _playerTransform;

		private Animator _anim;

		private Transform _initParent;

		private ConversationController _conversation;

		private float _initPosX;

		private float _dis;

		private bool _isRun;

		public bool followPlayer;

		private bool _isLeft;

		public float velJelena;

		public GameObject col, colBlock, NpcCol;

		public Transform limitRun;
		private void Start()
		{
			this._playerComponent = FindObjectOfType<Player>();
			this._playerTransform = this._playerComponent.transform;

			this._anim = this.GetComponentInChildren<Animator>();
			this._initParent = this.transform.parent;
			this._conversation = this.GetComponent<ConversationController>();
		}

		public void startRun()
		{
			this._playerComponent.setCanMove(false);
			this.StartCoroutine(this.jelenaRun());
		}

		private IEnumerator jelenaRun()
		{
			this._initPosX = this.transform.localPosition.x;

			this._anim.Play("JalennaHurryRun");

			if (!this._playerComponent.isLeft)
			{
				this._playerComponent.setFlip();
			}

			// Speed is velJelena times 2.7 per second; with velJelena of 100 that is 270 units per
			// second, so the 1074 units take about 4 seconds.
			while (this.transform.localPosition.x < this._initPosX + 1074)
			{
				this._dis = this.transform.localPosition.x + (this.velJelena * 2.7f) * Time.deltaTime;
				this.transform.localPosition = new Vector2(this._dis, this.transform.localPosition.y);

				yield return new WaitForEndOfFrame();
			}

			this._anim.Play("JalennaHurryIdle");

			this._playerComponent.setCanMove(false);

			this._conversation.canShowConversationEvent = true;
			this._conversation.showConversation(string.Empty);
		}

		/// <summary>
		/// Called when the player leaves the start trigger; it disables her own BoxCollider2D and
		/// NpcCol and returns her to idle.
		/// </summary>
		public void changeState()
		{
			this.GetComponent<BoxCollider2D>().enabled = false;
			this.NpcCol.SetActive(false);

			this.followPlayer = false;
			this._isRun = false;
			this._anim.Play("Jelena_hurryIdle2");
		}

		private void Update()
		{
			if (!this.followPlayer)
			{
				return;
			}

			// Passing left of limitRun stops the following until followPlayer is set again.
			if (this.transform.position.x < this.limitRun.position.x)
			{
				this._anim.Play("Jelena_hurryIdle2", 0, 0);
				this.followPlayer = false;
				return;
			}

			// She moves only while the player pushes left and faces left, at velJelena times 5 per
			// second toward negative x; otherwise the idle clip is played each frame.
			if (this._playerComponent.inputX < 0 && this._playerComponent.isLeft && this.followPlayer)
			{
				if (!this._isRun)
				{
					this._anim.Play("JalennaHurryRun");
					this._isRun = true;
				}

				this._dis = this.transform.localPosition.x + (this.velJelena * -5) * Time.deltaTime;
				this.transform.localPosition = new Vector2(this._dis, this.transform.localPosition.y);

				// On the first leftward step only, col moves to local x -200, her scale becomes
				// 1.1 and colBlock is enabled.
				if (!this._isLeft)
				{
					this._isLeft = true;
					this.col.transform.localPosition = new Vector3(-200, this.col.transform.localPosition.y, this.col.transform.localPosition.z);
					this.transform.localScale = new Vector2(1.1f, 1.1f);
					this.colBlock.SetActive(true);
				}
			}
			else
			{
				this._isRun = false;
				this._anim.Play("Jelena_hurryIdle2");
			}
		}
	}
}
