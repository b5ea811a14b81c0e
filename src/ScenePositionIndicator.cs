using UnityEngine;

using LorriFen.Galdano;

public class ScenePositionIndicator : MonoBehaviour
{
    // true once the indicator has been initialized
    public bool initialized { get; private set; }  

    // Used to keep all the selectable symbol color strings
    private static GUIContent[] labelIcons;

    public enum SymbolColor : int
    {
        Gray = 0,
        Blue = 1,
        Teal = 2,
        Green = 3,
        Yellow = 4,
        Orange = 5,
        Red = 6,
        Purple = 7
    };

    // To manually disable, as we can't use gameObject.SetActive like with other GameObjects
    private bool _disableOnStart = false;

    // Initialize our script, defining the symbol color
    public void initialize(SymbolColor color = SymbolColor.Gray, bool disableOnStart = false)
    {
        _disableOnStart = disableOnStart;
        initialized = true;
    }

    /// <summary>
    /// Returns an array of count null entries; the other parameters are not read.
    /// </summary>
    private GUIContent[] getTextures(string baseName, string postFix, int startIndex, int count)
    {
        GUIContent[] array = new GUIContent[count];
        return array;
    }

    // We only use Start to disable the component
    // Initialization should be done by calling initialize instead of OnEnable
    private void Start()
    {
        // Deactivation is delayed to Start so the object can run its own setup first.
        if (_disableOnStart)
        {
            gameObject.SetActive(false);
        }
    }
}
