/*
 * Walks the WordsLevel's Wordline children and has each one store the single FloorLine found
 * beneath it through setConstructionData; it runs from the inspector context menu on wordsLevel. A
 * Wordline with zero or several FloorLines logs a red message and ends the whole pass, so later
 * lines keep their old reference.
 */
using UnityEngine;
using LorriFen.Galdano;
public class FloorLineFixer : MonoBehaviour {
    [ContextMenuItem("Fix", "fixFloorLineReference")]
    public WordsLevel wordsLevel;

    private void fixFloorLineReference() {
        Debug.Log("fixFloorLineReference: " + wordsLevel.levelName);
        Wordline[] wordlines = wordsLevel.GetComponentsInChildren<Wordline>();
        Debug.Log("wordlines lenght: "+wordlines.Length);
        foreach (Wordline wordline in wordlines) {
            FloorLine[] floorlines = wordline.GetComponentsInChildren<FloorLine>();
            if (floorlines.Length == 0) {
                Debug.Log("<color=red>La linea con id: " + wordline.id + " no posee un floorline como hijo.</color>");
                return;
            }

            if (floorlines.Length> 1) {
                Debug.Log("<color=red>La linea con id: " + wordline.id + " no posee mas de un floorline como hijo.</color>");
                return;
            }
            wordline.setConstructionData(floorlines[0]);
            Debug.Log("<color=green>La linea con id: " + wordline.id + " guardo la referencia a su floorline.</color>");
        }
    }
}
