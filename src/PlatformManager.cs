/*
 * Picks platform implementations from Application.platform: user events, storage and achievements
 * each have a factory method that builds a new object per call. PS4 and Xbox One get their console
 * classes, and other platforms fall back to the PC classes. getAchievement is the exception: it
 * logs an error and returns null for any platform other than PS4, Xbox One and the Windows player
 * or editor. The PS4 results and the Xbox user events are also kept in private fields, replaced on
 * each call.
 */
using UnityEngine;

public class PlatformManager : MonoBehaviour
{
    private AchievementsPS4 _achievementPS4;
    private PS4UE _userEventPS4;
    private XboxUE _userEventXbox;
    private PS4Storage _ps4Storage;
    private bool _initSteam;

    private void Awake()
    {
    }


    public UserEventBase getUserEvents()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
                //PS4
                Debug.Log("Play4");
                _userEventPS4 = new PS4UE();
                return _userEventPS4;

            // The Windows editor gets the same PC class as the default branch.
            case RuntimePlatform.WindowsEditor:
                Debug.Log("Editor");
                return new PcUE();
            case RuntimePlatform.XboxOne:
                Debug.Log("Xbox");
                _userEventXbox = new XboxUE();
                return _userEventXbox;


            default:
                return new PcUE();
        }
    }

    public StorageBase getStorage()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
                //PS4
                _ps4Storage = new PS4Storage();
                return _ps4Storage;

            case RuntimePlatform.WindowsEditor:
                return new PCStorage();

            case RuntimePlatform.XboxOne:
                //XBOX

                return new XboxStorage();
            default:
                return new PCStorage();
        }
    }


    public AchievementsManager getAchievement()
    {
        switch (Application.platform)
        {
            case RuntimePlatform.PS4:
                Debug.Log("AchievementsManager.Play4");
                _achievementPS4 = new AchievementsPS4();
                return _achievementPS4;

            case RuntimePlatform.XboxOne:
                return new AchievementsXbox();
            case RuntimePlatform.WindowsPlayer:
            case RuntimePlatform.WindowsEditor:
                Debug.Log("AchievementsManager.PC");
                // Only the PC manager is initialised here, with argument 0; the console
                // achievement objects are returned as created.
                AchievementsManager manager = new AchievementsManager();
                manager.initialize(0);
                return manager;

            default:
                Debug.LogError("Plataforma de logros no encontrada");
                break;
        }

        // Reached only from the default branch, so callers get null on unlisted platforms.
        return null;
    }
    // Update is called once per frame
    void Update()
    {
       
    }
}
