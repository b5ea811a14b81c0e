/*
 * Shows a change-player hint at posTuto when its WordsLevel initializes and registers the hint
 * builder as the AtlasController change-control callback. The hint is kept active every frame.
 * Once the player is waiting, the callback is cleared and the hint fades out over three seconds,
 * once per initialization. Level completion clears the callback and unhooks both level events.
 */
namespace LorriFen.Galdano
{
	using UnityEngine;

	public class TutorialChangePlayer : MonoBehaviour 
	{

		public Transform posTuto;
		
		private WordsLevel _level;
		private TutorialCreator _tutoCreator;
		private GameObject _tutorial;
		private PlayerBase _player;
		private bool _showTuto = true;

		private void Awake()
		{
			_tutoCreator = FindObjectOfType<TutorialCreator>();
			_level = GetComponent<WordsLevel>();
			_level.initializeEvent += initialize;
			_level.levelAchievedEvent += levelAchieved;
			_player = FindObjectOfType<PlayerBase>();
		}

		private void createTutorial()
		{
            Debug.Log("TutorialChangePlayer createTutorial");
            // Clears existing hints first, so a rebuild on control change leaves a single copy.
            _tutoCreator.removeTutorials();
            _tutorial = _tutoCreator.createTutorial(AtlasController.instance.getKeySprite("Change"), " = Change Player", posTuto, 0, 0, -50, false, true);
		}

		private void initialize(WordsLevel level)
		{
            Debug.Log("TutorialChangePlayer initialize");
            _showTuto = true;
            AtlasController.setOnChangeControl(createTutorial);
            createTutorial();
		}

		private void Update()
		{
            if (_tutorial != null)
            {
                _tutorial.SetActive(true);
            }

            if (_player.isWaiting && _showTuto)
            {
                AtlasController.setOnChangeControl(null);
                _showTuto = false;
                iTween.FadeTo(_tutorial, 0, 3);
            }
        }

		private void levelAchieved(WordsLevel level)
		{
            AtlasController.setOnChangeControl(null);
            _level.initializeEvent -= initialize;
			_level.levelAchievedEvent -= levelAchieved;
		}
	}
}
