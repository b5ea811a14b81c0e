// Stand-in for the Xbox One data platform, text systems, console utils and plug-in log: achievements and presence recorded in Xbox.StandIn; callbacks run before each call returns.
using System;
using UnityAOT;
using UnityPlugin;

namespace UnityAOT
{
	/// <summary>An async operation's outcome: Result is an HRESULT, 0 on success.</summary>
	public class AsyncOp
	{
		public uint Result { get; internal set; }
		public bool Success { get { return Result == 0; } }
	}

	public class ActionAsyncOp : AsyncOp { }
	public class GetObjectAsyncOp<T> : AsyncOp { }
	public enum AsyncStatus { Completed, Error }
}

namespace UnityPlugin
{
	public enum NotificationPositionHint { BOTTOM_RIGHT }
}

namespace UnityPluginLog
{
	public enum LogChannels { Error, Exception }

	/// <summary>The stand-in plug-ins log nothing, so OnLog is never raised.</summary>
	public static class PluginLogManager
	{
		public static event Action<LogChannels, string> OnLog;
		internal static void ClearEvents() { OnLog = null; }
		public static void Create(string logFile) { }
	}
}

namespace ConsoleUtils
{
	public static class ConsoleUtilsManager
	{
		public static uint TitleIdInt() { return Xbox.StandIn.TitleId; }
	}
}

namespace TextSystems
{
	public static class TextSystemsManager
	{
		/// <summary>(set ok, result code).</summary>
		public static event Action<bool, int> OnPresenceSet;
		internal static void ClearEvents() { OnPresenceSet = null; }

		public static void Create() { }

		/// <summary>Sets the user's rich presence string (recorded in Xbox.StandIn.Presence) and raises OnPresenceSet.</summary>
		public static void SetPresence(int userId, string presence)
		{
			Xbox.StandIn.Presence = presence;
			if (OnPresenceSet != null) OnPresenceSet(true, 0);
		}
	}
}

namespace DataPlatform
{
	/// <summary>Nothing to start: the services below work from their first call.</summary>
	public static class DataPlatformPlugin
	{
		public static void InitializePlugin() { }
	}

	public static class AchievementsManager
	{
		public static void Create() { }

		/// <summary>Records the achievement's progress (never lowered); 100 unlocks it.</summary>
		public static void UpdateAchievementAsync(int userId, string xboxUserId, string achievementId, uint percentComplete, Action<ActionAsyncOp> callback)
		{
			uint old;
			Xbox.StandIn.AchievementProgress.TryGetValue(achievementId, out old);
			Xbox.StandIn.AchievementProgress[achievementId] = Math.Max(old, Math.Min(percentComplete, 100u));
			if (callback != null) callback(new ActionAsyncOp());
		}
	}

	public static class NotificationManager
	{
		public static void SetNotificationPositionHint(NotificationPositionHint hint) { Xbox.StandIn.NotificationPosition = hint; }
	}

	public class RTA { }

	/// <summary>The real-time activity connection opens at once.</summary>
	public static class RTAManager
	{
		public static void CreateAsync(int userId, Action<RTA> callback) { callback(new RTA()); }
	}

	public enum SubscriptionState { Subscribed }

	public class PresenceRecord { }
	public class DevicePresenceChangeEventArgs { }
	public class TitlePresenceChangeEventArgs { }
	public class DevicePresenceChangeSubscription { public SubscriptionState State { get { return SubscriptionState.Subscribed; } } }
	public class TitlePresenceChangeSubscription { public SubscriptionState State { get { return SubscriptionState.Subscribed; } } }

	/// <summary>Subscriptions are accepted; the stand-in sends no presence changes.</summary>
	public static class PresenceService
	{
		public static DevicePresenceChangeSubscription SubscribeToDevicePresenceChange(int userId, string xboxUserId,
			Action<DevicePresenceChangeEventArgs, DevicePresenceChangeSubscription> handler)
		{
			return new DevicePresenceChangeSubscription();
		}

		public static TitlePresenceChangeSubscription SubscribeToTitlePresenceChange(int userId, string xboxUserId, uint titleId,
			Action<TitlePresenceChangeEventArgs, TitlePresenceChangeSubscription> handler)
		{
			return new TitlePresenceChangeSubscription();
		}
	}
}
