/*
 * Declares a bandit boss behaviour that adds nothing to TrapAI.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BanditBossAI : TrapAI
    {
    }
}
