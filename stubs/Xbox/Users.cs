// Stand-in for the Xbox One users plug-in: one user, signed in from the start; the account picker picks that user; tests sign users in and out (Xbox.StandIn).
using System;
using System.Collections.Generic;

namespace Users
{
	public enum AccountPickerOptions { None, AllowGuestAccounts }

	public class User
	{
		public int Id;
		public string UID;
		public string GameDisplayName;
		public override string ToString() { return GameDisplayName + " (" + Id + ")"; }
	}

	public static class UsersManager
	{
		public static event Action<int> OnUserSignIn, OnUserSignOut;
		/// <summary>(result, user id); result 0 is success.</summary>
		public static event Action<int, int> OnSignInComplete;
		public static event Action<int, IntPtr> OnSignOutStarted;
		/// <summary>(controller type, controller id, previous user, new user).</summary>
		public static event Action<string, ulong, User, User> OnControllerPairingChanged;

		/// <summary>The signed-in users.</summary>
		public static readonly List<User> Users = new List<User> { new User { Id = Xbox.StandIn.UserId, UID = Xbox.StandIn.UserUID, GameDisplayName = Xbox.StandIn.GamerTag } };

		/// <summary>Clears the handlers; the one user is signed in again alone.</summary>
		internal static void Reset()
		{
			OnUserSignIn = OnUserSignOut = null;
			OnSignInComplete = null;
			OnSignOutStarted = null;
			OnControllerPairingChanged = null;
			Users.Clear();
			Users.Add(new User { Id = Xbox.StandIn.UserId, UID = Xbox.StandIn.UserUID, GameDisplayName = Xbox.StandIn.GamerTag });
		}

		/// <summary>A user signs in on the console: joins the list if new, then OnUserSignIn.</summary>
		internal static User SignIn(int id, string gamerTag)
		{
			User user = FindUserById(id);
			if (user == null) Users.Add(user = new User { Id = id, UID = (2533274800000000UL + (ulong)id).ToString(), GameDisplayName = gamerTag });
			if (OnUserSignIn != null) OnUserSignIn(id);
			return user;
		}

		/// <summary>A user signs out on the console: OnSignOutStarted, the user leaves the list, then OnUserSignOut.</summary>
		internal static void SignOut(int id)
		{
			if (OnSignOutStarted != null) OnSignOutStarted(id, IntPtr.Zero);
			Users.RemoveAll(u => u.Id == id);
			if (OnUserSignOut != null) OnUserSignOut(id);
		}

		/// <summary>The controller is paired from one user to another.</summary>
		internal static void PairController(User previous, User user)
		{
			if (OnControllerPairingChanged != null) OnControllerPairingChanged("Gamepad", 0, previous, user);
		}

		/// <summary>Nothing to start: the user list is kept from the first use.</summary>
		public static void Create() { }

		public static User GetAppCurrentUser() { return Users.Count > 0 ? Users[0] : null; }

		public static User FindUserById(int id) { return Users.Find(u => u.Id == id); }

		/// <summary>The account picker: the one user picks themselves (signing in if signed out) and the sign-in completes at once.</summary>
		public static void RequestSignIn(AccountPickerOptions options, ulong controllerId)
		{
			if (FindUserById(Xbox.StandIn.UserId) == null) SignIn(Xbox.StandIn.UserId, Xbox.StandIn.GamerTag);
			if (OnSignInComplete != null) OnSignInComplete(0, Xbox.StandIn.UserId);
		}
	}
}
