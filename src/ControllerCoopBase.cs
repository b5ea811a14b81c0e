/*
 * Base MonoBehaviour holding protected references to the first and second player for derived
 * controllers.
 */
using UnityEngine;
using LorriFen.Galdano;

public class ControllerCoopBase : MonoBehaviour
{
    protected PlayerBase firstPlayer;
    protected PlayerMadeleine secondPlayer;
}
