/*
 * On the level's end-of-level event, unlocks achievement 10 if it is still locked, then removes
 * its own handler so it runs only once.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CutSceneMasamba : MonoBehaviour
	{
		public CutSceneMasamba()
		{
		}

		private void Awake()
		{
			WordsLevel component = base.GetComponent<WordsLevel>();
			component.endOfLevelEvent += new wordsLevelEventDelegate(this.endLevel);
		}

		private void endLevel(WordsLevel level)
		{
			if (!GameController.instance.achievementsManager.isAchievementUnlocked(10))
			{
				GameController.instance.achievementsManager.unlockAchievement(10);
			}
			level.endOfLevelEvent -= new wordsLevelEventDelegate(this.endLevel);
		}
	}
}
