/*
 * Connects the game's user events to the PlayStation Network toolkit. The constructor subscribes
 * OnAsyncEvent to Main's async callbacks and asks for the NP profiles of the local users. The
 * answer comes back through OnAsyncEvent, and OutputNpProfiles passes the first non-null profile
 * to setUser and raises a sign-in. Sign-in state changes from the user-services utilities map to
 * OnSignIn or OnSignOut, which forward to _userEventDetected. showPresence depends on setUser
 * having stored the PresencePS4 instance.
 */
using LorriFen.Galdano;
using Sony.NP;

public class PS4UE : UserEventBase
{
    private PresencePS4 _presence;
    public Sony.NP.InitResult _initResult;
    /// <summary>
    /// Last profile response received, stored even when the cast gives null.
    /// </summary>
    private UserProfiles.NpProfilesResponse currentKnownProfiles;

    public PS4UE()
    {
        Main.OnAsyncEvent += OnAsyncEvent;
        // The profiles arrive later through OnAsyncEvent, not from this call.
        RequestNpProfiles();
    }

    public void GetLocalProfiles()
    {
        // Only logs the local users; nothing is stored.
        var localUsers = new UserProfiles.LocalUsers();
        try
        {
            Debug.Log("Get Local Profiles");
            UserProfiles.GetLocalUsers(localUsers);
        }
        catch (NpToolkitException e)
        {
            // An exception with SceErrorCode 0 is not treated as a failure, and the users gathered
            // are still logged.
            if (e.SceErrorCode != 0)
            {
                Debug.LogError("Ps4UE.RequestNpProfiles --> Exception : " + e.ExtendedMessage);
                return;
            }
        }

        for (int n = 0; n < localUsers.LocalUsersIds.Length; n++)
        {
            // Slots whose user id is -1 are skipped; the others are logged with their account id,
            // plus the error text when the slot's error code is nonzero.
            if (localUsers.LocalUsersIds[n].UserId.Id != -1)
            {
                if (localUsers.LocalUsersIds[n].SceErrorCode == 0)
                {
                    Debug.Log("User id = " + localUsers.LocalUsersIds[n].UserId.ToString() + " : Account id = " +
                              localUsers.LocalUsersIds[n].AccountId.ToString());
                }
                else
                {
                    string error = Core.ConvertSceErrorToString(localUsers.LocalUsersIds[n].SceErrorCode);
                    Debug.Log("User id = " + localUsers.LocalUsersIds[n].UserId.ToString() + " : Account id = " +
                              localUsers.LocalUsersIds[n].AccountId.ToString() + " : Error = " + error);
                }
            }
        }
    }

    public void RequestNpProfiles()
    {
        var localUsers = new UserProfiles.LocalUsers();
        try
        {
            UserProfiles.GetLocalUsers(localUsers);
            var request = new UserProfiles.GetNpProfilesRequest();
            // Requests a profile for the account id of every local user slot, without filtering.
            request.AccountIds = System.Array.ConvertAll(localUsers.LocalUsersIds, u => u.AccountId);
            // The response is read from the GET_NP_PROFILES callback in OnAsyncEvent, not from
            // this object.
            UserProfiles.GetNpProfiles(request, new UserProfiles.NpProfilesResponse());
        }
        catch (NpToolkitException e)
        {
            // Failures are only logged, so no profile arrives and no sign-in follows from this
            // request.
            Debug.LogError("Ps4UE.RequestNpProfiles --> Exception : " + e.ExtendedMessage);
        }
    }

    protected override void OnSignIn(int id)
    {
        _userEventDetected(id, UserEventType.SIGN_IN);
    }

    protected override void OnSignOut(int id)
    {
        _userEventDetected(id, UserEventType.SIGN_OUT);
    }

    /// <summary>
    /// Sign-in completion is not forwarded on this platform, and showRequestLogIn below does
    /// nothing.
    /// </summary>
    protected override void OnSignInComplete(int id)
    {
    }

    public override void showRequestLogIn()
    {
    }

    /*
		 * Output the received Profile data to the Unity Console.
		*/
    private void OutputNpProfiles(UserProfiles.NpProfilesResponse response)
    {
        // Null or locked responses are ignored.
        if (response == null) return;

        Debug.Log("NpProfiles Response");
        if (!response.Locked)
        {
            if (response.Profiles != null)
            {
                if (response.Profiles.Length > 0)
                {
                    // Only the first non-null profile is used: it becomes the current user and
                    // raises a sign-in for that user's local id, then the loop stops.
                    for (int n = 0; n < response.Profiles.Length; n++)
                    {
                        var p = response.Profiles[n];
                        if (p != null)
                        {
                            string profileInfo = p.ToString();
                            Debug.Log(profileInfo);
                            Debug.Log(p.OnlineUser.OnlineID.Name);
                            Debug.Log("Profile Loaded: " + p.OnlineUser.OnlineID.Name);
                            setUser(p);
                            OnSignIn(currentUser.id);
                            break;
                        }
                    }
                }
                else
                {
                    Debug.Log("No Profiles returned");
                }
            }
        }
    }

    //=========================================================================
    // Here we receive the PresenceEvent callback, note the parameter type.
    public void OnAsyncEvent(NpCallbackEvent callbackEvent)
    {
        Debug.Log("PS4UE.OnAsyncEvent -> Callback: " + callbackEvent.Service);

        // Responses are cast with as, so a response of another type becomes null, which each
        // Output method ignores.
        switch (callbackEvent.Service)
        {
            case ServiceTypes.USER_PROFILE:
                switch (callbackEvent.ApiCalled)
                {
                    case FunctionTypes.GET_NP_PROFILES:
                        currentKnownProfiles = callbackEvent.Response as UserProfiles.NpProfilesResponse;
                        OutputNpProfiles(callbackEvent.Response as UserProfiles.NpProfilesResponse);
                        break;
                    // Listed calls without handling are received and dropped.
                    case FunctionTypes.DEBUG_FORCE_REFRESH_USER_PROFILES:
                        break;
                    default:
                        break;
                }

                break;
            case ServiceTypes.PRESENCE:
                switch (callbackEvent.ApiCalled)
                {
                    case FunctionTypes.DELETE_PRESENCE:
                        OutputDeletePresence(callbackEvent.Response as Core.EmptyResponse);
                        break;

                    case FunctionTypes.SET_PRESENCE:
                        OutputSetPresence(callbackEvent.Response as Core.EmptyResponse);
                        break;

                    case FunctionTypes.GET_PRESENCE:
                        OutputGetPresence(callbackEvent.Response as Sony.NP.Presence.PresenceResponse);
                        break;
                    default:
                        break;
                }

                break;
            case ServiceTypes.USER_SERVICES_UTILS:
                switch (callbackEvent.ApiCalled)
                {
                    case FunctionTypes.USER_SERVICES_EVENT:
                        OutputUserStateChange(callbackEvent.Response as NpUtils.UserStateChangeResponse);
                        break;
                    case FunctionTypes.CANCEL_USER_SERVICE_EVENT:
                        Debug.Log("PS4UE --> Cancelo el inicio de sesion");
                        break;
                }

                break;
            case ServiceTypes.SIGNIN_DIALOG:
                switch (callbackEvent.ApiCalled)
                {
                    case FunctionTypes.INVALIDATE_ACCESS_TOKEN:
                        break;
                    case FunctionTypes.DISPLAY_SIGNIN_DIALOG:
                        OutputDisplaySigninDialog(callbackEvent.Response as Core.EmptyResponse);
                        break;
                    case FunctionTypes.ABORT_SIGNIN_DIALOG:
                        break;
                    case FunctionTypes.UX_INVALIDATE_PROFILES_FOR_USER:
                        break;
                    case FunctionTypes.UX_COMMIT_VALID_PROFILES:
                        break;
                    default:
                        break;
                }

                break;
        }
    }

    private void OutputUserStateChange(NpUtils.UserStateChangeResponse userStateChangeResponse)
    {
        if (userStateChangeResponse == null) return;
        // Any state other than SignedIn is reported as a sign-out.
        if (userStateChangeResponse.CurrentSignInState == NpUtils.SignInState.SignedIn)
            OnSignIn(userStateChangeResponse.UserId.Id);
        else
            OnSignOut(userStateChangeResponse.UserId.Id);
    }

    private void OutputDeletePresence(Core.EmptyResponse response)
    {
        // Like the set-presence and sign-in dialog handlers, this only logs the response.
        if (response == null) return;
        Debug.Log("DeletePresence Empty Response");
        if (!response.Locked)
        {
        }
    }

    private void OutputDisplaySigninDialog(Core.EmptyResponse response)
    {
        if (response == null) return;
        Debug.Log("DisplaySigninDialog Empty Response");
        if (!response.Locked)
        {
        }
    }

    private void OutputSetPresence(Core.EmptyResponse response)
    {
        if (response == null) return;
        Debug.Log("SetPresence Empty Response");
        if (!response.Locked)
        {
        }
    }

    private void OutputGetPresence(Sony.NP.Presence.PresenceResponse response)
    {
        if (response == null) return;
        Debug.Log("GetPresence Response");
        if (!response.Locked)
        {
            var userPresence = response.UserPresence;
            Debug.Log(userPresence.ToString());
            // Each platform entry is logged; with no platform list only the summary is logged.
            if (userPresence.Platforms != null)
            {
                for (int n = 0; n < userPresence.Platforms.Length; n++)
                {
                    Debug.Log("   Platform : " + userPresence.Platforms[n].Platform);
                    Debug.Log("   Title Id : " + userPresence.Platforms[n].TitleId);
                    Debug.Log("   Title Name : " + userPresence.Platforms[n].TitleName);
                    Debug.Log("   Game Status : " + userPresence.Platforms[n].GameStatus);
                }
            }
        }
    }

    public override void showPresence(string key)
    {
        Debug.Log("***PS4UE.showPresence -> " + currentUser.id);
        // The language is sent as its ToString text.
        var language = GameController.instance.currentLanguage.ToString();
        // Fails if setUser has not run yet, since _presence is assigned only there.
        _presence.showPresence(key, language, currentUser.id);
    }

    /// <summary>
    /// The profile's account is matched to its local user, whose id the trophy and presence
    /// requests are sent for.
    /// </summary>
    protected override void setUser(object userData)
    {
        // The cast requires an NpProfile; local users are queried again to find the slot holding
        // the profile's account id.
        var profile = (UserProfiles.NpProfile)userData;
        var localUsers = new UserProfiles.LocalUsers();
        UserProfiles.GetLocalUsers(localUsers);
        _currentUser = new UserBase();
        _currentUser.id = System.Array.Find(localUsers.LocalUsersIds, u => u.AccountId == profile.OnlineUser.AccountId).UserId.Id;
        _currentUser.nombre = profile.OnlineUser.OnlineID.Name;
        _userObj = profile;
        _presence = PresencePS4.Instance;
    }
}
