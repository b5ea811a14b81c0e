/*
 * Xbox version of the user events. The constructor subscribes to UsersManager sign-in, sign-out
 * and controller-pairing events, then picks a starting user: the app's current user, else the
 * first signed-in user, else none. setUser copies an Xbox User into a UserBase and hands it to the
 * PresenceXbox singleton. Sign-in and pairing changes take effect only while build index 53 or 54
 * is active, and events reach the setCallback callback, some only under the conditions below.
 */
using UnityEngine;
using Users;
using System;
using UnityEngine.SceneManagement;
using DataPlatform;

public class XboxUE:UserEventBase{

	PresenceXbox _presence;
	bool _userChangedInLoggin = false;

	public XboxUE(){

		UsersManager.Create();
		UsersManager.OnUserSignIn += OnSignIn;
		UsersManager.OnUserSignOut += OnSignOut;
		// Each event binds whichever handler overload matches its delegate type.
		UsersManager.OnSignInComplete += OnSignInComplete;
		UsersManager.OnSignOutStarted += OnSignOutStarted;
		UsersManager.OnControllerPairingChanged += OnUserChange;



		User userTemp = UsersManager.GetAppCurrentUser();
		if (userTemp != null) {
			setUser(UsersManager.GetAppCurrentUser());
		}
		else if (UsersManager.Users.Count >0) {
			setUser(UsersManager.Users[0]);
		}else {
			setUser(null);
		}
		Debug.Log ("XboxUE -> userTemp Xbox: "+userTemp);
		Debug.Log ("XboxUE -> Current User Xbox: "+_currentUser);


	}

	protected override void OnSignIn(int id){
		Debug.Log ("OnSignIn _currentUser: "+_currentUser);
		// Ignores sign-ins while a user is already current, so only the first sign-in is adopted.
		if (_currentUser != null) {
			return;
		}
		int sceneIndex = SceneManager.GetActiveScene ().buildIndex;
		// The new user is adopted only while build index 53 or 54 is active.
		if(sceneIndex==54 || sceneIndex == 53){
			if (_currentUser != null) {
				_userChangedInLoggin = true;
			}
			setUser (UsersManager.FindUserById (id));
			Debug.Log ("XboxUE -> OnSignIn: "+_currentUser.nombre);
			_userEventDetected(id,UserEventType.SIGN_IN);
		}
	}
	protected override void OnSignOut(int id){
		Debug.Log ("OnSignOut: "+id);
		Debug.Log ("_currentUser: "+_currentUser);
		if (_currentUser == null) {
			Debug.Log ("CURRENT USER NULL!!!");
		} else {
			Debug.Log ("_currentUser.id: "+_currentUser.id);
		}
		// Every sign-out is forwarded, whether or not it concerns the current user.
		_userEventDetected(id,UserEventType.SIGN_OUT);
	}
	protected override void OnSignInComplete(int id){
		Debug.Log ("OnSignInComplete: "+id);
		_userEventDetected(id,UserEventType.SIGN_IN_COMPLETE);
		
	}
	public override void showRequestLogIn (){
		Debug.Log ("showRequestLogIn");
		UsersManager.RequestSignIn(AccountPickerOptions.AllowGuestAccounts, ulong.MaxValue);
	}
	protected override void OnSignOutStarted(int id){
		Debug.Log ("OnSignOutStarted: "+id);
		// Acts only when the current user is the one signing out. It switches to another signed-in
		// user (the first in the list unless that is the one leaving, else the second) or clears
		// the user, then reports SIGN_OUT_START.
		if (_currentUser != null && id == _currentUser.id) {
			Debug.Log ("XboxUE -> OnSignOut: "+_currentUser.nombre);
			Debug.Log ("XboxUE -> Users.Count: "+UsersManager.Users.Count);
			if (UsersManager.Users.Count >1) {
				if(_currentUser.id != UsersManager.Users[0].Id){
					setUser(UsersManager.Users[0]);
				}else {
					setUser(UsersManager.Users[1]);
				}
			}else {
				_currentUser = null;
				_userObj = null;
			}
			_userEventDetected(id,UserEventType.SIGN_OUT_START);

		}
	}
	protected override void OnUserChange (string controlType, ulong controlId, User previousUser, User newUser) {
		Debug.Log("<<<---OnUserChange--->>>");
		int sceneIndex = SceneManager.GetActiveScene ().buildIndex;
		if(sceneIndex != 54){// la scena del -> EL MENU DE LOGIN
			return;
		}
		Debug.Log ("_userChangedInLoggin: "+_userChangedInLoggin);
		if (_userChangedInLoggin) {
			_userChangedInLoggin = false;
			_userEventDetected(_currentUser.id,UserEventType.CHANGE_USER);
			return;
		} 
		// Casting to object compares references, so a pairing change with a missing side or with
		// the same user object on both sides is ignored.
		if ((object)previousUser == null || (object)newUser == null || (object)previousUser == (object)newUser) {
			return;
		}
		Debug.Log ("OnUserChange set new user");
		setUser (newUser);
		_userEventDetected(_currentUser.id,UserEventType.CHANGE_USER);
	}
	/// <summary>
	/// A null user clears currentUser but leaves _presence as it was; otherwise a new UserBase is
	/// built each time, and PresenceXbox starts its setup for that user.
	/// </summary>
	protected override void setUser(object userData){
		Debug.Log ("setUser: "+userData);
		_userObj = userData;
		if (userData == null) {
			_currentUser = null;
			return;
		}
		User auxUser = (User)userData;
		_currentUser = new UserBase();
		_currentUser.id = auxUser.Id;
		_currentUser.UID = auxUser.UID;
		_currentUser.nombre = auxUser.GameDisplayName;
		_presence = PresenceXbox.Instance;
		_presence.setUser(auxUser);

		Debug.Log ("_currentUser.id: "+_currentUser.nombre);
		Debug.Log ("_currentUser.id: "+_currentUser.id);


	}

	/// <summary>
	/// Takes a two-argument event signature and forwards to the one-argument override.
	/// </summary>
	void OnSignOutStarted(int id,IntPtr result){
		Debug.Log ("OnSignOutStarted: "+id);
		OnSignOutStarted (id);
	}

	/// <summary>
	/// On the login scenes, adopts the user named by id and reports SIGN_IN_COMPLETE; an id of -1
	/// is skipped.
	/// </summary>
	void OnSignInComplete(int result,int id){
		Debug.Log ("OnSignInComplete id: "+id);
		Debug.Log ("_currentUser id: "+(_currentUser != null ? _currentUser.id.ToString() : "null"));
		int sceneIndex = SceneManager.GetActiveScene ().buildIndex;
		if(sceneIndex==54 || sceneIndex == 53){
			if (id != -1) {
				setUser (UsersManager.FindUserById (id));
				OnSignInComplete (id);
			}
		}
	}
		


	public override void showPresence(string key){
		Debug.Log ("XboxUE.ShowPresence: "+key);
		// _presence exists only after setUser has received a non-null user.
		if (_presence == null) {
			return;
		}
		_presence.showPresence (key);
	}
	public override bool isCurrentUserLogged (){//verifica que el currentUser exista si no existe te manda al update de log
		Debug.Log ("_currentUser: "+_currentUser);
		// Returns true only while UsersManager still knows the current user. Otherwise it falls
		// back to the first signed-in user, or to none, and still returns false, so a later call
		// can return true.
		if (_currentUser != null && UsersManager.FindUserById (_currentUser.id) != null) {
			return true;
		} else if (UsersManager.Users.Count > 0) {
			setUser (UsersManager.Users [0]);
		}else {
				_currentUser = null;
				_userObj = null;
			}
		return false;
	}
}
