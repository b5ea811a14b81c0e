/*
 * Manages a chain whose links are the children, each with a Rigidbody2D. Link 0 is held kinematic
 * to pin the chain, and startFalling releases it. finalize puts the parent and every link back to
 * the pose recorded in Awake, and the controller keeps the PlayerChains its links report.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class SheryanChainController : MonoBehaviour 
	{
		private TransformBackup _parentBackup;
		private TransformBackup[] _chainLinksBackup;
		private Rigidbody2D[] _chainLinks;

		private PlayerChains _playerChains;
		public PlayerChains playerChains { get { return _playerChains; } }

		private ScenaryEntity _scenaryEntity;
		public ScenaryEntity scenaryEntity { get { return _scenaryEntity; } }

		private void Awake()
		{
			_parentBackup = new TransformBackup(transform, true);
			// Every child must carry a Rigidbody2D, and at least one child must exist, since link
			// 0 is used directly.
			_chainLinksBackup = new TransformBackup[transform.childCount];
			_chainLinks = new Rigidbody2D[transform.childCount];
			_scenaryEntity = GetComponent<ScenaryEntity>();
			for(int i = 0; i < transform.childCount; i ++)
			{
				_chainLinksBackup[i] = new TransformBackup(transform.GetChild(i), true);
				_chainLinks[i] = transform.GetChild(i).GetComponent<Rigidbody2D>();
			}
		}
		
		public void initialize()
		{
			_chainLinks[0].isKinematic = true;
		}
		public void finalize()
		{
			_parentBackup.pasteTransformData(transform);
			_chainLinks[0].isKinematic = true;
			for(int i = 0; i < _chainLinksBackup.Length; i ++)
			{
				_chainLinksBackup[i].pasteTransformData(transform.GetChild(i));
				_chainLinks[i].velocity = Vector3.zero;
			}
		}

		public void startFalling()
		{
			Debug.Log("<color=red>startFalling</color>");
			_chainLinks[0].isKinematic = false;
		}

		/// <summary>
		/// Pins and stills the chain where it is, without restoring positions as finalize does.
		/// </summary>
		public void stopFalling()
		{
			_chainLinks[0].isKinematic = true;
			for(int i = 0; i < _chainLinksBackup.Length; i ++)
			{
				_chainLinks[i].velocity = Vector3.zero;
			}
		}

		public void setPlayerReference(PlayerChains player, SheryanChainLink chainLink)
		{
			_playerChains = player;
		}

		public void unsetPlayerReference(SheryanChainLink chainLink)
		{
			// Only the player's last-touched link may switch off the action zone, so leaving any
			// other link has no effect.
			if(_playerChains != null && _playerChains.lastChainLink != null && _playerChains.lastChainLink == chainLink)
			{
				_playerChains.disableActionZone();
			}
		}
	}
}
