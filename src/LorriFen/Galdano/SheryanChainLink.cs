/*
 * When not kinematic and touched by a Player-tagged collider, this link is pushed sideways with
 * the player's horizontal speed, and a PlayerChains toucher is reported to the parent
 * SheryanChainController.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SheryanChainLink : MonoBehaviour 
	{
		[SerializeField] private bool _isEndOfChain;
		public bool isEndOfChain { get { return _isEndOfChain; } }

		[SerializeField] private ChainEnd _endType;
		public ChainEnd endType { get { return _endType; } }

		private Rigidbody2D _selfBody;
		private SheryanChainController _chainController;

		public enum ChainEnd
		{
			TOP = 0,
			DOWN = 1,
		}

		private void Awake()
		{
			_selfBody = GetComponent<Rigidbody2D>();
			_chainController = GetComponentInParent<SheryanChainController>();
		}

		private void OnTriggerEnter2D(Collider2D col)
		{
			if(_selfBody.isKinematic) return;

			if(col.tag == "Player")
			{
				Rigidbody2D playerBody = col.GetComponentInParent<Rigidbody2D>();

				// Clamps to ±15 and then scales by 10: a player vx of -20 gives a push of (-150,
				// 0), and a vx of 8 gives (80, 0).
				float x = Mathf.Abs(playerBody.velocity.x) < 15f ? playerBody.velocity.x : 15f * Mathf.Sign(playerBody.velocity.x);

				Vector2 pushVelocity = new Vector2(x, 0) * 10f;

				_selfBody.velocity = pushVelocity;

				PlayerChains p = col.GetComponent<PlayerChains>();
				if(p != null)
				{
					_chainController.setPlayerReference(p, this);
				}
			}
		}
			
	}
}
