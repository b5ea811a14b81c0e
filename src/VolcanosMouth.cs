/*
 * A trigger zone that records whether the carbon object and an iron ore entity have entered. The
 * first entry starts a two-second window. When it ends, the level moves to the next level if both
 * have arrived and restarts otherwise, each after another two seconds. initialize resets the count
 * and flags for a new run.
 */
using UnityEngine;
using LorriFen.Galdano;

public class VolcanosMouth : MonoBehaviour 
{
	[SerializeField] private WordEntity _ironOrePrefab;
	[SerializeField] private GameObject _carbonReference;

	private WordsLevel _level;
	private ScrollableLevelController _scrollableLevel;

	private const float RECEIVING_DELAY_TIME 	= 2.0f;

	private bool 		_carbonReceived;
	private bool 		_ironOreReceived;
	private int 		_receivingCount;



	private void Awake()
	{
		_level = GetComponentInParent<WordsLevel>();
		_scrollableLevel = GetComponentInParent<ScrollableLevelController>();
	}

	public void initialize () 
	{
		_receivingCount = 0;
		_carbonReceived = false;
		_ironOreReceived = false;
	}

	public void finalize()
	{
		CancelInvoke();
	}


	private void OnTriggerEnter2D (Collider2D hitObject)
	{
		if (hitObject.gameObject == _carbonReference)
		{
			_carbonReceived = true;
		}
		else if (hitObject.tag == "WordEntity")
		{
			WordEntity entity = hitObject.GetComponent<WordEntity>();
			
			// Ore is recognized by being one of the level's instances of the ore prefab, not by
			// its tag or name.
			if (entity != null && _level.levelsManager.getEntityReferencesByPrefab(_ironOrePrefab).Contains(entity)) 
			{
				_ironOreReceived = true;
			}			
		}

		// Runs for every entering collider, including ones that set no flag.
		setObjectReception();
	}

	private void setObjectReception()
	{
		_receivingCount++;
		// Only the first entry starts the window. Later entries only add flags and count, and the
		// count is reset only by initialize.
		if (_receivingCount == 1)
		{
			startVolcanosReaction();
		}
	}

	private void startVolcanosReaction()
	{
		Invoke("endVolcanosReaction", RECEIVING_DELAY_TIME);
	}

	private void endVolcanosReaction()
	{
		// Both flags are required. For example, carbon alone leads to a restart.
		if (_ironOreReceived && _carbonReceived)
		{
			Debug.Log("<color=red>PASASTE EL NIVEL</color>");
			Invoke("gotoNextLevel", 2.0f);
		}
		else
		{
			Debug.Log("<color=red>PERDISTE EL NIVEL</color>");
			Invoke("restartLevel", 2);
		}
	}


	void gotoNextLevel()
	{
		_scrollableLevel.activateNextLevel();
	}

	private void restartLevel()
	{
		_scrollableLevel.restartLevel();
	}



	// ACCESSORS
	public bool carbonReceived 		{ get { return _carbonReceived; } }
	public bool ironOreReceived 	{ get { return _ironOreReceived; } }
}
