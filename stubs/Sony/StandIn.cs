// Stand-in for the Sony PS4 plug-ins: the one signed-in local user and what the services recorded, for tests to read back; a test control signs the user out and in.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Sony
{
	public static class StandIn
	{
		/// <summary>The one local user, signed in.</summary>
		public const int UserId = 1;
		public const ulong AccountId = 1000000001UL;
		public const string OnlineName = "Player";

		public static bool TrophyPackRegistered;
		/// <summary>Trophy ids unlocked, in unlock order.</summary>
		public static readonly List<int> UnlockedTrophies = new List<int>();
		/// <summary>The last presence set (DefaultGameStatus and the localized statuses), or null.</summary>
		public static NP.Presence.SetPresenceRequest Presence;
		/// <summary>The text of the last user message dialog shown, or null.</summary>
		public static string LastDialogMessage;

		static int s_RequestId;
		internal static int NextRequestId() { return ++s_RequestId; }

		/// <summary>Where a saved game lives: a length-prefixed copy of the bytes (a file that does not match its prefix loads as broken).</summary>
		public static string SavePath(string dirName, string fileName)
		{
			return Path.Combine(Application.persistentDataPath, "PS4SavedGames", dirName, fileName);
		}

		/// <summary>Test control: the user signs in to or out of the network; the change reaches NP.Main.OnAsyncEvent at the frame's end.</summary>
		public static void SignIn(bool signedIn)
		{
			var change = new NP.NpUtils.UserStateChangeResponse { UserId = UserId, CurrentSignInState = signedIn ? NP.NpUtils.SignInState.SignedIn : NP.NpUtils.SignInState.SignedOut };
			NP.Main.Post(NP.ServiceTypes.USER_SERVICES_UTILS, NP.FunctionTypes.USER_SERVICES_EVENT, change);
		}

		/// <summary>Forgets recorded state and every plug-in event handler (saved games stay on disk).</summary>
		public static void Reset()
		{
			TrophyPackRegistered = false;
			UnlockedTrophies.Clear();
			Presence = null;
			LastDialogMessage = null;
			PS4.SavedGame.SaveLoad.ClearEvents();
			PS4.Dialog.Common.ClearEvents();
			NP.Main.Reset();
		}
	}
}
