// Stand-in for the Xbox One users plug-in: one user, signed in from the start; the account picker picks that user.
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

		internal static void ClearEvents()
		{
			OnUserSignIn = OnUserSignOut = null;
			OnSignInComplete = null;
			OnSignOutStarted = null;
			OnControllerPairingChanged = null;
		}

		/// <summary>Nothing to start: the user list is kept from the first use.</summary>
		public static void Create() { }

		public static User GetAppCurrentUser() { return Users.Count > 0 ? Users[0] : null; }

		public static User FindUserById(int id) { return Users.Find(u => u.Id == id); }

		/// <summary>The account picker: the one user picks themselves and the sign-in completes at once.</summary>
		public static void RequestSignIn(AccountPickerOptions options, ulong controllerId)
		{
			if (OnSignInComplete != null) OnSignInComplete(0, Xbox.StandIn.UserId);
		}
	}
}
