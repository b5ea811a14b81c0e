/*
 * Moves the player or a word entity that enters its trigger to a destination, usually a word on
 * another line, and tells the moved actor which line it is now on. The component hooks into its
 * parent WordsLevel's initialize and achieved events during Awake. When enemy detection is
 * enabled, a separate detector tracks whether the player is inside the teleporter and whether an
 * autonomous entity is on the far side. If both are true, the player is sent back onto its own
 * line instead of crossing.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class WordsLevelTeleporter : MonoBehaviour {

		[SerializeField]
		private Transform _destinationPosition; 
		
		[SerializeField]
		private bool _enemyDetectionForPlayer;

		[SerializeField] [HideInInspector]
		private ColliderEventsController _playerEnemyDetector; 

		/// <summary>
		/// Set once in Awake: true when the teleporter sits left of its destination in X. It is
		/// passed to changeLine on each player move.
		/// </summary>
		public bool isLeft { get; private set; }

		[SerializeField] [HideInInspector]
		private Transform _originFloor;
		
		[SerializeField] [HideInInspector]
		private TeleporterDetector _teleporterDetector;

		private BoxCollider2D _collider;
		private WordsLevel _wordsLevel;
		private Wordline _wordline;
		
		private bool _isPlayerInside;
		private bool _comesEnemyInTheOtherSide;

		private const int UNIVERSAL_ATTACK_LAYER_INDEX = 16;
		
		/// <summary>
		/// Adds a trigger BoxCollider2D of the given size, so calling it twice on one object adds a
		/// second collider.
		/// </summary>
		public void setConstructionData (Transform destinationPosition, Vector2 colliderSize, Transform originFloor) {

			_destinationPosition = destinationPosition;

			_collider = gameObject.AddComponent<BoxCollider2D>();
			_collider.size = colliderSize;
			_collider.isTrigger = true;

			_originFloor = originFloor;
		}

		public void setDestinationReferences (Transform destinationPosition, Transform originFloor) {
			_destinationPosition = destinationPosition;
			_originFloor = originFloor;
		}

		/// <summary>
		/// Needs a WordsLevel above it, a Wordline as its direct parent and _destinationPosition
		/// already assigned, because all three are read here.
		/// </summary>
		void Awake () {

			_wordsLevel = GetComponentInParent<WordsLevel>();
			_wordsLevel.initializeEvent += levelInitialized;
			_wordsLevel.levelAchievedEvent += levelAchieved;
			_wordline = transform.parent.GetComponent<Wordline>();

			if (!_wordline) {
				Debug.LogError("WordsLevelTeleporter: no se encontro una Wordline como padre.");
			}

			if (transform.position.x < _destinationPosition.position.x) {
				isLeft = true;
			}

			if (_enemyDetectionForPlayer && _playerEnemyDetector != null) {
				_playerEnemyDetector.triggerEventHandler += teleporterDetectorHandler;
			}
		}

		/// <summary>
		/// Runs on each level initialize, clearing both detector flags so stale state from an
		/// earlier run cannot block crossing.
		/// </summary>
		private void levelInitialized (WordsLevel level) {
			_isPlayerInside = _comesEnemyInTheOtherSide = false;

			if (_teleporterDetector != null) {
				_teleporterDetector.initialize(this, level);
			}
		}

		/// <summary>
		/// Unsubscribes from both events when the level is achieved, so a later initialize of that
		/// level no longer reaches this teleporter.
		/// </summary>
		private void levelAchieved (WordsLevel level) {
			level.initializeEvent -= levelInitialized;
			level.levelAchievedEvent -= levelAchieved;
		}
		
		private void OnTriggerEnter2D (Collider2D collidedObject) {
			
			if (collidedObject.tag != "Player" &&
			    collidedObject.tag != "WordEntity") {
				return;
			}

			activateTeleportation(collidedObject.gameObject);
		}

		/// <summary>
		/// A player is diverted back to its own line when detection is on and an enemy is flagged
		/// on the other side. Otherwise players cross with a facing decision, and entities cross
		/// without a flip.
		/// </summary>
		private void activateTeleportation (GameObject targetGO) {

			if (_enemyDetectionForPlayer && _comesEnemyInTheOtherSide && targetGO.tag == "Player") {
				backToSameLine (targetGO);
				return;
			}
			
			if (targetGO.tag == "Player") {
				goOtherLine(targetGO, _destinationPosition);
			}
			else {
				teleportToLine (targetGO, _destinationPosition, false);
			}
		}
		
		/// <summary>
		/// When the player is above the wordline's origin, it goes to the line's last word.
		/// Otherwise it goes to the destination. The flip flag is chosen from the player's current
		/// facing in each case.
		/// </summary>
		public void backToSameLine (GameObject targetGO) {

			if (!_enemyDetectionForPlayer) {
				return;
			}
			
			Player player = targetGO.GetComponentInParent<Player>();

			if (player.transform.position.y > _wordline.transform.position.y) {
				if (player.isLeft) {
					teleportToLine (targetGO, _wordline.lastWord.transform, false);
				}
				else {
					teleportToLine (targetGO, _wordline.lastWord.transform, true);
				}
			}
			else {
				if (player.isLeft) {
					teleportToLine (targetGO, _destinationPosition, true);
				}
				else {
					teleportToLine (targetGO, _destinationPosition, false);
				}
			}
		}

		/// <summary>
		/// Flips when the teleporter is right of its wordline's origin and the player faces left,
		/// or left of it and the player faces right. In other words, it flips when the player moves
		/// toward the teleporter's outer edge.
		/// </summary>
		private void goOtherLine (GameObject targetGO, Transform destination) {

			if ((transform.position.x > _wordline.transform.position.x && 
			     targetGO.GetComponentInParent<Player>().isLeft) ||
			    (transform.position.x < _wordline.transform.position.x && 
			    !targetGO.GetComponentInParent<Player>().isLeft)) {
				teleportToLine (targetGO, destination, true);
				return;
			}
			teleportToLine (targetGO, destination, false);
		}
		
		/// <summary>
		/// Moves the actor's parent transform, not the collider object itself. On a Word, the
		/// player offsets are added and the actor is told the word's lineIndex. For a player whose
		/// Player component is disabled, PlayerWater handles the line change instead. Any other
		/// destination gets an exact position copy with no notification.
		/// </summary>
		private void teleportToLine (GameObject targetGO, Transform destinationPosition, bool flip) {

			if (destinationPosition.GetComponent<Word>() != null) {
				float offsetY = _wordsLevel.playerSetup.offsetY;
				float targetZ = destinationPosition.position.z + _wordsLevel.playerSetup.offsetZ;
				Vector3 newPosition = destinationPosition.position + new Vector3(0, _wordsLevel.playerSetup.offsetY, _wordsLevel.playerSetup.offsetZ);

				targetGO.transform.parent.position = newPosition;

				if (targetGO.tag == "Player") {

                    if (targetGO.GetComponentInParent<Player>().enabled)
                    {
                        targetGO.GetComponentInParent<Player>().changeLine(destinationPosition.GetComponent<Word>().lineIndex, isLeft, flip);
                    }
                    else
                    {
                        targetGO.GetComponentInParent<PlayerWater>().changeLine(destinationPosition.GetComponent<Word>().lineIndex, isLeft, flip);
                    }
                }
				else if (targetGO.tag == "WordEntity") {

					targetGO.GetComponentInParent<WordEntity>().teleported(destinationPosition.GetComponent<Word>().lineIndex);
				}
			}
			else {

				targetGO.transform.parent.position = destinationPosition.position;
			}
		}

		/// <summary>
		/// Only autonomous entities set the enemy flag. Each enter or exit overwrites that flag,
		/// and then the combined state is checked.
		/// </summary>
		private void teleporterDetectorHandler (bool isTrigger, bool onEnter, GameObject hitObject, int colliderId) {

			if (hitObject.tag == "Player") {

				Player player = hitObject.GetComponentInParent<Player>();

				if (player) {
					_isPlayerInside = onEnter;
				}
			}
			else if (hitObject.tag == "WordEntity") {

				WordEntity wordEntity = hitObject.GetComponentInParent<WordEntity>();

				if (wordEntity && wordEntity.isAutonomousEntity()) {
					_comesEnemyInTheOtherSide = onEnter;
				}
			}

			resolveDetectorRelation();
		}

		/// <summary>
		/// Locates the player's collider through the manager's player rather than the hit object,
		/// so it also works when the triggering event came from the enemy.
		/// </summary>
		private void resolveDetectorRelation () {

			if (_isPlayerInside && _comesEnemyInTheOtherSide) {

				DetectCollision detectCollision = _wordsLevel.levelsManager.player.transform.GetComponentInChildren<DetectCollision>();

				backToSameLine(detectCollision.gameObject);
			}
		}
	}
}
