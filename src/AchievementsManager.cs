using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Achievements back end of the PC build and base of the PS4 and Xbox ones: achievementsInfo maps
/// each achievement id (1 to 24) to its PS4 trophy id and Xbox achievement id, and the unlocked ids
/// of the signed-in user are recorded so isAchievementUnlocked answers.
/// </summary>
public class AchievementsManager
{
    public class AchievementInfo
    {
        public string ps_ID;    // "-1" when there is no trophy.
        public string xb_ID;

        public AchievementInfo(string psId, string xbId)
        {
            ps_ID = psId;
            xb_ID = xbId;
        }
    }

    private const int ACHIEVEMENTS_COUNT = 24;

    /// <summary>
    /// Id 0 stands for "no achievement" (e.g. a door without one) and has no trophy.
    /// </summary>
    public Dictionary<int, AchievementInfo> achievementsInfo = new Dictionary<int, AchievementInfo>();

    private HashSet<int> _unlocked = new HashSet<int>();
    private int _userId;

    public AchievementsManager()
    {
        achievementsInfo[0] = new AchievementInfo("-1", "-1");
        // Trophy 0 is the platinum, so achievement n is trophy n; Xbox ids are the same numbers.
        for (int id = 1; id <= ACHIEVEMENTS_COUNT; id++)
        {
            achievementsInfo[id] = new AchievementInfo(id.ToString(), id.ToString());
        }
    }

    /// <summary>
    /// A different user starts with nothing unlocked.
    /// </summary>
    public virtual void initialize(int userId)
    {
        if (userId != _userId)
        {
            _unlocked.Clear();
        }
        _userId = userId;
    }

    public virtual void unlockAchievement(int achievementID)
    {
        if (_unlocked.Add(achievementID))
        {
            Debug.Log("AchievementsManager.unlockAchievement: " + achievementID + " (user " + _userId + ")");
        }
    }

    public virtual bool isAchievementUnlocked(int achievementID)
    {
        return _unlocked.Contains(achievementID);
    }
}

/// <summary>
/// Achievement ids known by name; the other achievements are passed as their numbers.
/// </summary>
public static class AchievementsId
{
    public const int GaldanoDead = 11;
    public const int MADELEINE_LEVER_TRAP = 15;
    public const int SHUTER = 20;
    public const int LEVEL3_2 = 21;
}
