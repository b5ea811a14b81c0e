/*
 * Picks the on-screen button sprite for the current input device. The first instance to run init
 * becomes the shared singleton. The chosen input name lives in static state set by setControl,
 * which also fires one registered callback so listeners can refresh their icons.
 */
using UnityEngine;


public class AtlasController : MonoBehaviour {

    /// <summary>
    /// Holds the first AtlasController that ran init; any later copy destroys its own GameObject.
    /// </summary>
    public static volatile AtlasController singleton;
    public Sprite[] spritesKeyBoard;
    public Sprite[] spritesXbox;
    public Sprite[] spritesPlay;
    /// <summary>
    /// Static, so the value is shared by every instance and outlives them; it starts as keyboard.
    /// </summary>
    private static string _control = "Keyboard";
    /// <summary>
    /// Holds a single callback only; setOnChangeControl replaces it rather than adding another.
    /// </summary>
    private static System.Action onChangeControl;

    void Awake()
    {
        init();
    }


    public static AtlasController instance
    {
        get
        {
            return singleton;
        }
    }


    public void init()
    {
        if (singleton == null)
        {
            singleton = this;
        }
        else if (this != singleton)
        {
            Destroy(this.gameObject);
        }
    }

    /// <summary>
    /// Touches only static state, so it can run before any AtlasController exists.
    /// </summary>
    public static void setControl(string controlName)
    {
        Debug.Log("setControl: " + controlName);
        _control = controlName;
        if (onChangeControl != null)
            onChangeControl();
    }

    public static void setOnChangeControl(System.Action action)
    {
        onChangeControl = action;
    }

    public string control
    {
        get {
            return _control;
        }
    }

    /// <summary>
    /// Console platforms ignore the chosen control: XboxOne always searches the Xbox sprites and
    /// PS4 the PlayStation ones. On other platforms the control name picks the array. The first
    /// sprite whose name matches exactly is returned, and no match returns null.
    /// </summary>
    public Sprite getKeySprite(string nameButton)
    {
        if (Application.platform == RuntimePlatform.XboxOne)
        {
            foreach (var item in spritesXbox)
            {
                if (item.name == nameButton)
                {
                    return item;
                }

            }

            Debug.Log("sprite de boton no encontrado con este nombre: " + nameButton + " numero de spites: " + spritesKeyBoard.Length);
            return null;
        }
        else if (Application.platform == RuntimePlatform.PS4)
        {
            foreach (var item in spritesPlay)
            {
                if (item.name == nameButton)
                {
                    return item;
                }

            }

            Debug.Log("sprite de boton no encontrado con este nombre: " + nameButton + " numero de spites: " + spritesKeyBoard.Length);
            return null;
        }
        // Example: after setControl("Sony DualShock 4"), a lookup searches spritesPlay; any name
        // not listed falls to the default case and searches spritesXbox.
        switch (_control)
        {
            case "Keyboard":
                foreach (var item in spritesKeyBoard)
                {
                    if (item.name == nameButton)
                    {
                        return item;
                    }

                }
                break;
            case "Controller 1":
            case "XInput Gamepad":
            case "XInput Gamepad 1":
            case "XInput Gamepad 2":
            case "Xbox 360 Controller":
            case "Xbox One Controller":
            case "USB Joystick":
                foreach (var item in spritesXbox)
                {
                    if (item.name == nameButton)
                    {
                        return item;
                    }

                }
                break;
            case "Sony DualShock 4":
            case "Gamepad 1":
                foreach (var item in spritesPlay)
                {
                    if (item.name == nameButton)
                    {
                        return item;
                    }

                }
                break;
            default:
                foreach (var item in spritesXbox)
                {
                    if (item.name == nameButton)
                    {
                        return item;
                    }

                }
                break;
        }
        Debug.Log("sprite de boton no encontrado con este nombre: " + nameButton + " numero de spites: " + spritesKeyBoard.Length);
        return null;
    }

}
