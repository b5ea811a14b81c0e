/*
 * Supplies a fixed local user with id 0, set in the constructor and again on each login request,
 * which also raises a sign-in for id 0; the sign events forward straight to _userEventDetected.
 */
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.UI;

public class PcUE : UserEventBase
{
    public PcUE()
    {
        setUser(null);
    }

    protected override void OnSignIn(int id)
    {
        _userEventDetected(id,UserEventType.SIGN_IN);
    }

    protected override void OnSignOut(int id)
    {
        _userEventDetected(id,
            UserEventType
                .SIGN_OUT);
    }

    protected override void OnSignInComplete(int id)
    {
        _userEventDetected(id, UserEventType.SIGN_IN_COMPLETE);
    }

    public override void showRequestLogIn()
    {
        setUser(null);
        OnSignIn(0);
    }

    protected override void setUser(object userData)
    {
        _currentUser = new UserBase();
        _currentUser.id = 0;
        _currentUser.nombre = "UserBelvilor";
        _userObj = _currentUser;
    }
}
