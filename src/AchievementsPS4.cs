/*
 * Sends PlayStation trophy requests through the Sony NP toolkit for the shared achievements
 * manager. The constructor hooks OnAsyncEvent onto the toolkit's static callback. initialize
 * stores the user id and registers the trophy pack. unlockAchievement turns an achievement index
 * into a numeric trophy id before it asks for the unlock. Each request call here returns only a
 * request id, and results arrive later on OnAsyncEvent, which sends register and unlock responses
 * to two methods that log them.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityPluginLog;

public class AchievementsPS4 : AchievementsManager 
{
    /// <summary>
    /// Set only by initialize, so until then it is 0 and any request goes out with user id 0.
    /// </summary>
    int _userId;

    public AchievementsPS4()
    {
        // Every instance adds its handler to the toolkit's static event and nothing here removes
        // it, so each constructed instance receives and logs the NP callbacks.
        Sony.NP.Main.OnAsyncEvent += OnAsyncEvent;
    }

    public override void initialize(int userId)
    {
        _userId = userId;
        // The base is initialized before trophy registration, so base state is in place even if
        // registration throws and is caught below.
        base.initialize(_userId);

        // Register our trophies first.
        try
        {
            Sony.NP.Trophies.RegisterTrophyPackRequest req = new Sony.NP.Trophies.RegisterTrophyPackRequest();
            req.UserId = _userId;
            Sony.NP.Core.EmptyResponse resp = new Sony.NP.Core.EmptyResponse();

            // Returns a request id at once; success or failure comes later through OnAsyncEvent as
            // a RegisterTrophyPack callback.
            int requestId = Sony.NP.Trophies.RegisterTrophyPack(req, resp);

            Debug.Log("RegisterTrophyPack Async : Request Id = " + requestId);
        }
        catch (Sony.NP.NpToolkitException e)
        {
            // Only toolkit exceptions are caught, and initialize then returns normally with no
            // trophy pack request pending.
            Debug.LogError("AchievementsPS4.initialize Exception : " + e.ExtendedMessage);
        }
    }

    public override bool isAchievementUnlocked(int achievementID)
    {
        return base.isAchievementUnlocked(achievementID);
    }

    public override void unlockAchievement(int achievementID)
    {
        // int.Parse sits outside the try, so an empty or non-numeric ps_ID throws FormatException
        // to the caller, while a ps_ID of "-1" parses to -1 and skips the request.
        int achievementIDUnlock = int.Parse(achievementsInfo[achievementID].ps_ID);
        if (achievementIDUnlock == -1) return;

        try
        {
            Sony.NP.Trophies.UnlockTrophyRequest request = new Sony.NP.Trophies.UnlockTrophyRequest();
            request.TrophyId = achievementIDUnlock;
            request.UserId = _userId;

            Sony.NP.Core.EmptyResponse resp = new Sony.NP.Core.EmptyResponse();

            int requestId = Sony.NP.Trophies.UnlockTrophy(request, resp);

            Debug.Log("GetUnlockedTrophies Async : Request Id = " + requestId + " -- Trophy Id: " + achievementIDUnlock);
        }
        catch (Sony.NP.NpToolkitException e)
        {
            Debug.LogError("AchievementsPS4.unlockAchievement Exception : " + e.ExtendedMessage);
        }
    }

    public void getUnlockedTrophies()
    {
        // Requests the user's list of unlocked trophies.
        try
        {
            Sony.NP.Trophies.GetUnlockedTrophiesRequest request = new Sony.NP.Trophies.GetUnlockedTrophiesRequest();
            request.UserId = _userId;

            Sony.NP.Trophies.UnlockedTrophiesResponse resp = new Sony.NP.Trophies.UnlockedTrophiesResponse();

            // OnAsyncEvent has no case for this call, so when the result arrives it only reaches
            // the service log line there.
            int requestId = Sony.NP.Trophies.GetUnlockedTrophies(request, resp);

            Debug.Log("GetUnlockedTrophies Async : Request Id = " + requestId);
        }
        catch (Sony.NP.NpToolkitException e)
        {
            Debug.LogError("Exception : " + e.ExtendedMessage);
        }
    }

    public void OnAsyncEvent(Sony.NP.NpCallbackEvent callbackEvent)
    {
        Debug.Log("AchievementsPS4.OnAsyncEvent -> Callback: " + callbackEvent.Service);

        // ApiCalled picks the handler, and "as" yields null if the response has another type,
        // which makes the output methods return without logging.
        switch (callbackEvent.ApiCalled)
        {
            case Sony.NP.FunctionTypes.RegisterTrophyPack:
                OutputRegisterTrophyPack(callbackEvent.Response as Sony.NP.Core.EmptyResponse);
                break;

            case Sony.NP.FunctionTypes.UnlockTrophy:
                OutputTrophyUnlock(callbackEvent.Response as Sony.NP.Core.EmptyResponse);
                break;
        }
    }

    void OutputTrophyUnlock(Sony.NP.Core.EmptyResponse response)
    {
        if (null == response)
        {
            return;
        }

        Debug.Log("TrophyUnlock Empty Response");
    }

    void OutputRegisterTrophyPack(Sony.NP.Core.EmptyResponse response)
    {
        if (null == response)
        {
            return;
        }

        Debug.Log("RegisterTrophyPack Empty Response");
    }
}
