/*
 * Kills the player when the player and an autonomous enemy are inside this trigger at the same
 * time. Awake hooks the parent WordsLevel: initialization clears both flags, and achieving the
 * level unhooks both handlers. Entering sets the flags and checks the pair, while exiting only
 * clears flags. So the kill happens on the entry that completes the pair.
 */
using UnityEngine;
using LorriFen.Galdano;


public class TeleporterKiller : MonoBehaviour
{
    private bool _isPlayerInside;
    private bool _isEnemyInside;
    private Player _player;

    public TeleporterKiller()
    {
    }

    private void Awake()
    {
        WordsLevel level = GetComponentInParent<WordsLevel>();
        level.initializeEvent += new wordsLevelEventDelegate(levelInitialized);
        level.levelAchievedEvent += new wordsLevelEventDelegate(levelAchieved);
    }

    private void levelInitialized(WordsLevel level) {
        _isPlayerInside = _isEnemyInside = false;
    }
    private void levelAchieved(WordsLevel level) {
        level.initializeEvent -= new wordsLevelEventDelegate(levelInitialized);
        level.levelAchievedEvent -= new wordsLevelEventDelegate(levelAchieved);
    }
    void OnTriggerEnter2D(Collider2D hitObject)
    {
        if (hitObject.tag == "Player") {
            Player player = hitObject.GetComponentInParent<Player>();
            if (player) {
                _isPlayerInside = true;
                // The first player seen is cached and kept. Later entries only update the flag.
                if (!_player)
                    _player = player;
            }
        }
        else if (hitObject.tag == "WordEntity") {
            WordEntity enemy = hitObject.GetComponentInParent<WordEntity>();
            if(enemy && enemy.isAutonomousEntity())
                _isEnemyInside = true; 
        }
        Debug.Log("<color=blue>Player Killer - enter: _isPlayerInside: " + _isPlayerInside + " - _isEnemyInside: " + _isEnemyInside + "</color>");
        resolveDetectorRelation();
    }

    /// <summary>
    /// No check runs on exit, so leaving can never trigger the kill.
    /// </summary>
    void OnTriggerExit2D(Collider2D hitObject)
    {
        if (hitObject.tag == "Player") {
            Player player = hitObject.GetComponentInParent<Player>();
            if (player)
                _isPlayerInside = false;
            Debug.Log("Player Killer: PLAYER out");
        }
        else if (hitObject.tag == "WordEntity") {
            WordEntity enemy = hitObject.GetComponentInParent<WordEntity>();
            if(enemy && enemy.isAutonomousEntity())
                _isEnemyInside = false; 
        }
        Debug.Log("<color=red>Player Killer - enter: _isPlayerInside: " + _isPlayerInside + " - _isEnemyInside: " + _isEnemyInside + "</color>");
    }

    private void resolveDetectorRelation() {

        // Until a player has entered once, an enemy entering alone cannot do anything.
        if (!_player)
            return;

        if (_isPlayerInside && _isEnemyInside)
            _player.showDamage(WordEntity.Element.NEUTRAL, 1000, true);
        
    }
}
