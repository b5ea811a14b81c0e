/// <summary>
/// Integer keys 0 to 12 naming scene, town, path, restart, quest, pause, music, volume and saving
/// values.
/// </summary>
public enum ConstValues
{
    CURRENT_SCENE = 0,
    LAST_TOWN = 1,
    CURRENT_PATH = 2,
    SCENE_INDEX = 3,
    USE_INFO_SAVED = 4,
    CAN_RESTART = 5,
    CAN_SHOW_QUEST = 6,
    CAN_PAUSE = 7,
    MUSIC = 8,
    AMBIENT_SOUND = 9,
    VOL_MUSIC = 10,
    VOL_EFFECT = 11,
    IS_SAVING = 12
}
