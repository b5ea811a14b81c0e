/*
 * Contract for zones that report their ActionZones kind, start an action and toggle activation.
 */
using LorriFen.Galdano;
using UnityEngine;

public interface IActionZone
{
    ActionZones actionZone { get; }

    void startAction();

    void activateActionZone(bool actionOk);
}
