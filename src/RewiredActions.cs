/*
 * Names the Rewired input action ids the game reads, grouped under the categories Default, menu
 * options, inventory, quest window and event system. Each constant's value is the action id passed
 * to Rewired input calls, and the ActionIdFieldInfo attribute records its category and friendly
 * name. The values have to match the action ids defined in the Rewired input configuration, or a
 * read returns a different action. Ids are neither contiguous nor ordered by category, so a new
 * action needs an id checked as unused across the whole class; 15, 17, 18 and 46 are free below
 * 51.
 */
using Rewired.Dev;

public static class RewiredActions
{
    /// <summary>
    /// Horizontal is the movement axis; a Rewired read by id 0 returns it, whatever the friendly
    /// name says.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Movimiento Horizontal")]
    public const int Horizontal = 0;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Dash")]
    public const int Dash = 1;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Throw")]
    public const int Throw = 2;
    /// <summary>
    /// The constant name and the friendly name differ here, as they do for Vertical; a lookup by id
    /// uses only the value 3.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Action0")]
    public const int Attack = 3;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Specials Actions")]
    public const int Actions = 4;
    /// <summary>
    /// Vertical is id 5 with the friendly name "Take Item". The separate Take action is id 13.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Take Item")]
    public const int Vertical = 5;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Jump")]
    public const int Jump = 6;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Aim")]
    public const int Aim = 7;
    /// <summary>
    /// DashL and DashR are separate directional actions with ids 8 and 9, distinct from the general
    /// Dash at id 1.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "dash left")]
    public const int DashL = 8;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "dash right")]
    public const int DashR = 9;
   
    /// <summary>
    /// Id 10 belongs to Start in the menu category, so the Default ids jump from 9 to 11.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Aim Horizontal")]
    public const int AimH = 11;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Aim Vertical")]
    public const int AimV = 12;

    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "take")]
    public const int Take = 13;   
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Pause")]
    public const int PauseButton = 19;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Select Button")]
    public const int BackSelect = 33;
    /// <summary>
    /// Home (51) and HomeMenu (50) share the friendly name "home" but have different ids and
    /// categories, so each is read separately.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "Change Player")]
    public const int ChangePlayer = 45;
    [ActionIdFieldInfo(categoryName = "Default", friendlyName = "home")]
    public const int Home = 51;

    /// <summary>
    /// Start uses id 10, which sits inside the range otherwise used by Default actions.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "start")]
    public const int Start = 10;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "select")]
    public const int Select = 14;
    /// <summary>
    /// MenuUp carries the friendly name "Vertical", while Left, Down and Right each have their own
    /// action ids.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Vertical")]
    public const int MenuUp = 16;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Menu Left")]
    public const int MenuLeft = 20;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Menu Down")]
    public const int MenuDown = 30;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Menu Right")]
    public const int MenuRight = 31;   
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Back from Menu")]
    public const int BackFromMenu = 43;
    /// <summary>
    /// The identifier BackFromSubMneu is referenced as spelled.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Submenu del pause")]
    public const int BackFromSubMneu = 48;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "Change user")]
    public const int ChangeUser = 49;
    [ActionIdFieldInfo(categoryName = "OPciones de menu", friendlyName = "home")]
    public const int HomeMenu = 50;

    /// <summary>
    /// Inventory navigation uses the contiguous ids 21 to 29, plus BackToMenu at 32.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Move Right Inventory")]
    public const int MoveRightInventory = 21;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Move Left Inventory")]
    public const int MoveLeftInventory = 22;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Move Up Inventory")]
    public const int MoveUpInventory = 23;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Move Down Inventory")]
    public const int MoveDownInventory = 24;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Select item")]
    public const int SelectItem = 25;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Page Left")]
    public const int PageLeft = 26;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Page Right")]
    public const int PageRight = 27;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Type Left")]
    public const int TypeLeft = 28;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Type Right")]
    public const int TypeRight = 29;
    [ActionIdFieldInfo(categoryName = "inventory", friendlyName = "Back to menu")]
    public const int BackToMenu = 32;

    /// <summary>
    /// Quest window actions use ids 34 to 39, plus SelectItemQuest at 44.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Move scroll")]
    public const int Scroll = 34;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Move to Left")]
    public const int MoveLeft = 35;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Move To Right")]
    public const int MoveRight = 36;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Move Item Up")]
    public const int ItemUp = 37;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Move Item Down")]
    public const int ItemDown = 38;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Back To Main Page")]
    public const int Back = 39;
    [ActionIdFieldInfo(categoryName = "Control Window Quest", friendlyName = "Select Item Quest")]
    public const int SelectItemQuest = 44;


    /// <summary>
    /// Event system actions use ids 40 to 42, and UICancel takes 47 because 43 is already
    /// BackFromMenu.
    /// </summary>
    [ActionIdFieldInfo(categoryName = "Event System Control", friendlyName = "Vertical Input")]   
    public const int UIVertical = 40;
    [ActionIdFieldInfo(categoryName = "Event System Control", friendlyName = "UIHorizontal")]
    public const int UIHorizontal = 41;
    [ActionIdFieldInfo(categoryName = "Event System Control", friendlyName = "UI Submit")]    
    public const int UISubmit = 42;
    [ActionIdFieldInfo(categoryName = "Event System Control", friendlyName = "Cancel")]
    public const int UICancel = 47;
}
