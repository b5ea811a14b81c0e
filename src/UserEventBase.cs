/*
 * Platform-neutral base for sign-in handling. Subclasses override the protected handlers and
 * setUser to fill currentUser and userObj, and report events through the callback given to
 * setCallback, passing a user id and an event kind. The defaults do nothing, report no logged-in
 * user and only log for presence.
 */
using UnityEngine;
using System;
using UnityEngine.SceneManagement;
using Users;

public abstract class UserEventBase
{
	public enum UserEventType{SIGN_IN,SIGN_OUT,SIGN_IN_COMPLETE,SIGN_OUT_START,CHANGE_USER,INIT_COMPLETED};
	
	protected UserBase _currentUser;
	protected object _userObj;
	
	protected Action<int,UserEventType> _userEventDetected;

	
	public UserBase currentUser{
		get{
			return _currentUser;
		}
	}
	public object userObj{
		get{
			return _userObj;
		}
	}

	public UserEventBase(){
	}

	/// <summary>
	/// Holds a single callback; each call replaces the previous one.
	/// </summary>
	public void setCallback(Action<int,UserEventType> cbOnCallback){
		_userEventDetected = cbOnCallback;
	}

	protected virtual void OnSignOutStarted(int id){
	}
	protected virtual void OnSignIn(int id){
	}
	protected virtual void OnSignOut(int id){
	}
	protected virtual void OnSignInComplete(int id){
	}
	protected virtual void OnUserChange (string controlType, ulong controlId, User previousUser, User newUser){
	}
	public virtual void showRequestLogIn (){
	}

	public virtual bool isCurrentUserLogged (){
		return false;
	}
	public virtual void showPresence(string key){
		Debug.Log("<color=yellow>El presence no esta Implementado para esta Plataforma</color>");
	}

	protected abstract void setUser(object userData);


}
