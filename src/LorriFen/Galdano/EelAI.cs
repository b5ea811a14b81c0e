/*
 * Declares an eel behaviour that adds nothing to MobAI.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class EelAI : MobAI
    {
    }
}
