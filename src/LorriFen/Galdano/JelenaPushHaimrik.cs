/*
 * Pushes the player back when they enter this trigger while free to move and while the
 * conversation's image panel is hidden. The force is applied 0.15 seconds after entry, the pushed
 * animation's end callback decides whether movement returns, and after 0.5 seconds Jelena's idle
 * resumes and every pending Invoke on this component is cancelled.
 */
namespace LorriFen.Galdano
{
	using UnityEngine;

	public class JelenaPushHaimrik : MonoBehaviour
	{
		private bool _stopCorrutine;

		private GameController _gameController;

		private Player _playerComponet;

		private Animator _jelenaAnim;

		public bool blockJump;

		public GameObject colConv;

		private GameObject panelImage;

		private void Start()
		{
			this._gameController = GameController.instance;
			this._playerComponet = this._gameController.player.GetComponent<Player>();
			this._jelenaAnim = this.transform.parent.transform.parent.GetComponentInChildren<Animator>();

			// Taken from the grandparent's ConversationController UI; each trigger, push and
			// callback checks whether it is active in the hierarchy.
			this.panelImage = this.transform.parent.transform.parent.GetComponent<ConversationController>().conversationUI.imagenText;
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if (col.tag == "Player" && this._playerComponet.canMove && !this.panelImage.activeInHierarchy)
			{
				this.Invoke("pushPlayerForce", 0.15f);
				this._stopCorrutine = true;
				this._playerComponet.setCanMove(false);
				this._playerComponet.animationManager.play("Haimrik__pushed", this.afterPushHaimrik);
				this._jelenaAnim.Play("JalennaPushing");
				this.Invoke("walkAgain", 0.5f);
			}
		}

		private void pushPlayerForce()
		{
			if (this.panelImage.activeInHierarchy)
			{
				return;
			}

			// Both branches push toward negative x; a player facing left is flipped first and
			// pushed harder, -400 instead of -300.
			if (this._playerComponet.isLeft)
			{
				this._playerComponet.setFlip();

				this._playerComponet.rigibody.AddForce(new Vector2(-400, 0), ForceMode2D.Impulse);
			}
			else
			{
				this._playerComponet.rigibody.AddForce(new Vector2(-300, 0), ForceMode2D.Impulse);
			}
		}

		private void afterPushHaimrik(string msg)
		{
			Debug.Log("Entro a finalizar la aniacion de pushed de haimrik");

			this._playerComponet.animationManager.play("Idle", null);

			// Movement comes back only if the panel is hidden; with blockJump set, jumping also
			// stays off after the push.
			if (!this.panelImage.activeInHierarchy)
			{
				this._playerComponet.setCanMove(true);
			}
			else
			{
				this._playerComponet.setCanMove(false);
			}

			if (this.blockJump)
			{
				this._playerComponet.canJump = false;
			}
		}

		private void walkAgain()
		{
			this._stopCorrutine = false;
			this._jelenaAnim.Play("Jelena_hurryIdle2");
			this.CancelInvoke();
		}

		private void Update()
		{
		}
	}
}
