// Stand-in for the Xbox One plug-ins: the one signed-in user and what the services recorded, for tests to read back.
using System;
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace Xbox
{
	public static class StandIn
	{
		/// <summary>The one user, signed in.</summary>
		public const int UserId = 1;
		public const string UserUID = "2533274800000001";
		public const string GamerTag = "Player";
		public const uint TitleId = 0x5A17B00D;

		/// <summary>The last presence string set, or null.</summary>
		public static string Presence;
		/// <summary>Achievement id to the highest progress reported (100 = unlocked).</summary>
		public static readonly Dictionary<string, uint> AchievementProgress = new Dictionary<string, uint>();
		public static UnityPlugin.NotificationPositionHint NotificationPosition;

		/// <summary>The folder of a connected-storage container; each blob is one file, named by its escaped key.</summary>
		public static string ContainerPath(int userId, string containerName)
		{
			return Path.Combine(Application.persistentDataPath, "XboxConnectedStorage", userId.ToString(), containerName);
		}

		public static string BlobPath(string containerName, string key)
		{
			return Path.Combine(ContainerPath(UserId, containerName), Uri.EscapeDataString(key));
		}

		/// <summary>Test control: a user signs in on the console (a new id joins the user list); returns that user.</summary>
		public static Users.User SignIn(int id = UserId, string gamerTag = GamerTag) { return Users.UsersManager.SignIn(id, gamerTag); }

		/// <summary>Test control: a user signs out on the console (sign-out started, then signed out).</summary>
		public static void SignOut(int id = UserId) { Users.UsersManager.SignOut(id); }

		/// <summary>Test control: the controller is paired from one user to another.</summary>
		public static void PairController(Users.User previous, Users.User user) { Users.UsersManager.PairController(previous, user); }

		/// <summary>Forgets recorded state and every plug-in event handler, signs the one user in again alone (stored blobs stay on disk).</summary>
		public static void Reset()
		{
			Presence = null;
			AchievementProgress.Clear();
			NotificationPosition = default;
			Users.UsersManager.Reset();
			TextSystems.TextSystemsManager.ClearEvents();
			UnityPluginLog.PluginLogManager.ClearEvents();
		}
	}
}
