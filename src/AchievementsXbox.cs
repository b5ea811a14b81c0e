/*
 * Reports achievement unlocks to Xbox through the DataPlatform plugin for the shared achievements
 * manager. initialize creates the plugin's achievement manager and sets where notifications
 * appear. unlockAchievement runs the base version and then sends the achievement's xb_ID for the
 * user held by GameController, not the id given to initialize.
 */
using UnityEngine;
using System;
using LorriFen.Galdano;
public class AchievementsXbox : AchievementsManager {

  private int CurrentUserId;
  private int CurrentUserUID;

  private static Guid GameSessionId = Guid.NewGuid();

  public AchievementsXbox()
  {
    
  }

  public override void initialize(int userId)
  {
    base.initialize (userId);

    DataPlatform.AchievementsManager.Create();
    DataPlatform.NotificationManager.SetNotificationPositionHint(UnityPlugin.NotificationPositionHint.BOTTOM_RIGHT);
  }

  public override void unlockAchievement(int achievementID)
  {
    base.unlockAchievement (achievementID);

    Debug.Log("unlockAchievement XboxId: "+achievementsInfo[achievementID].xb_ID);

    DataPlatform.AchievementsManager.UpdateAchievementAsync(
      GameController.instance.userEvent.currentUser.id,
      GameController.instance.userEvent.currentUser.UID,
      achievementsInfo[achievementID].xb_ID,
      100U, null);
  }

  /// <summary>
  /// Always returns false, whatever the base class has recorded, so callers never see an
  /// achievement as unlocked through this method.
  /// </summary>
  public override bool isAchievementUnlocked(int achievementID)
  {
    return false;
  }

}
