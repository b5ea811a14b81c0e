/*
 * Restarts by casting its AI to UnderwaterAI and delegating to it.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
  public class UnderWater : AutonomousEntity
  {
    public bool restartInIdle;

    public override void restart()
    {
      ((UnderwaterAI)_ai).restart();
    }
  }
}
