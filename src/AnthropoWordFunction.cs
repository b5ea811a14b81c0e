/*
 * Word function that, on activation, ignores any referenced entity and tells the parent
 * LevelWitterMadeleineTheWall controller to start anthropomorphization.
 */
using UnityEngine;
using LorriFen.Galdano;

public class AnthropoWordFunction : WordFunction
{
    LevelWitterMadeleineTheWall _levelController;
    
    private void Awake()
    {
        _levelController=GetComponentInParent<LevelWitterMadeleineTheWall>();
    }

    public override void activateFunction(WordEntity referencedEntity = null)
    {
        _levelController.activateAnthropomorphization();
    }
}
