// Stand-in for the Sony PS4 NP toolkit plug-in: local user, profiles, trophies and presence; requests complete at once.
using System;
using System.Collections.Generic;

namespace Sony.NP
{
	public class ResponseBase
	{
		/// <summary>True while a request is pending; requests here complete before they return.</summary>
		public bool Locked { get; }
	}

	public static class Core
	{
		public class EmptyResponse : ResponseBase { }

		public static string ConvertSceErrorToString(int sceErrorCode) { return "SCE error 0x" + sceErrorCode.ToString("X8"); }
	}

	/// <summary>Core's empty response under the name src/PresencePS4.cs uses without Core.</summary>
	public class EmptyResponse : Core.EmptyResponse { }

	public class NpToolkitException : Exception
	{
		public int SceErrorCode { get; }
		public string ExtendedMessage { get { return Message + " (" + Core.ConvertSceErrorToString(SceErrorCode) + ")"; } }
	}

	public enum ServiceTypes { USER_PROFILE, PRESENCE, USER_SERVICES_UTILS, SIGNIN_DIALOG }

	public enum FunctionTypes
	{
		GET_NP_PROFILES, DEBUG_FORCE_REFRESH_USER_PROFILES, DELETE_PRESENCE, SET_PRESENCE, GET_PRESENCE,
		USER_SERVICES_EVENT, CANCEL_USER_SERVICE_EVENT, INVALIDATE_ACCESS_TOKEN, DISPLAY_SIGNIN_DIALOG,
		ABORT_SIGNIN_DIALOG, UX_INVALIDATE_PROFILES_FOR_USER, UX_COMMIT_VALID_PROFILES, RegisterTrophyPack, UnlockTrophy
	}

	public class NpCallbackEvent
	{
		public ServiceTypes Service { get; internal set; }
		public FunctionTypes ApiCalled { get; internal set; }
		public ResponseBase Response { get; internal set; }
	}

	/// <summary>The toolkit answers on its own thread, never inside the call: here profile answers and user state
	/// changes are raised through OnAsyncEvent at the end of the frame.</summary>
	public static class Main
	{
		public static event Action<NpCallbackEvent> OnAsyncEvent;
		static readonly List<NpCallbackEvent> s_Pending = new List<NpCallbackEvent>();

		static Main() { UnityEngine.StandIn.Engine.FrameEnd += Raise; }

		internal static void Post(ServiceTypes service, FunctionTypes api, ResponseBase response)
		{
			s_Pending.Add(new NpCallbackEvent { Service = service, ApiCalled = api, Response = response });
		}

		static void Raise()
		{
			NpCallbackEvent[] pending = s_Pending.ToArray();
			s_Pending.Clear();
			foreach (NpCallbackEvent e in pending) if (OnAsyncEvent != null) OnAsyncEvent(e);
		}

		internal static void Reset() { OnAsyncEvent = null; s_Pending.Clear(); }
	}

	public class InitResult { }

	public struct UserServiceUserId
	{
		public int Id;
		public static implicit operator UserServiceUserId(int id) { return new UserServiceUserId { Id = id }; }
		public override string ToString() { return Id.ToString(); }
	}

	public struct LanguageCode
	{
		string _code;
		public static explicit operator LanguageCode(string code) { return new LanguageCode { _code = code }; }
		public override string ToString() { return _code; }
	}

	public class OnlineID { public string Name; }
	public class OnlineUser { public ulong AccountId; public OnlineID OnlineID; }

	public static class UserProfiles
	{
		public class LocalUserId
		{
			public UserServiceUserId UserId;
			public ulong AccountId;
			public int SceErrorCode;
		}

		public class LocalUsers { public LocalUserId[] LocalUsersIds = new LocalUserId[0]; }

		public class NpProfile { public OnlineUser OnlineUser; }
		public class NpProfilesResponse : ResponseBase { public NpProfile[] Profiles; }
		public class GetNpProfilesRequest { public ulong[] AccountIds; }

		/// <summary>Fills in the signed-in local users: here the one user.</summary>
		public static void GetLocalUsers(LocalUsers localUsers)
		{
			localUsers.LocalUsersIds = new[] { new LocalUserId { UserId = StandIn.UserId, AccountId = StandIn.AccountId } };
		}

		/// <summary>Answers through Main.OnAsyncEvent with a profile for each account asked: here the one user's name.</summary>
		public static int GetNpProfiles(GetNpProfilesRequest request, NpProfilesResponse response)
		{
			response.Profiles = Array.ConvertAll(request.AccountIds, id => new NpProfile { OnlineUser = new OnlineUser { AccountId = id, OnlineID = new OnlineID { Name = StandIn.OnlineName } } });
			Main.Post(ServiceTypes.USER_PROFILE, FunctionTypes.GET_NP_PROFILES, response);
			return StandIn.NextRequestId();
		}
	}

	public static class NpUtils
	{
		public enum SignInState { SignedOut, SignedIn }
		public class UserStateChangeResponse : ResponseBase { public UserServiceUserId UserId; public SignInState CurrentSignInState; }
	}

	public static class Trophies
	{
		public class RegisterTrophyPackRequest { public UserServiceUserId UserId; }
		public class UnlockTrophyRequest { public int TrophyId; public UserServiceUserId UserId; }
		public class GetUnlockedTrophiesRequest { public UserServiceUserId UserId; }
		public class UnlockedTrophiesResponse : ResponseBase { public int[] TrophyIds = new int[0]; }

		/// <summary>
		/// The toolkit answers each request through Main.OnAsyncEvent. The trophy calls and
		/// SetPresence here post nothing to it, and their effect is in place before they return.
		/// </summary>
		public static int RegisterTrophyPack(RegisterTrophyPackRequest request, Core.EmptyResponse response)
		{
			StandIn.TrophyPackRegistered = true;
			return StandIn.NextRequestId();
		}

		/// <summary>Unlocking an unlocked trophy changes nothing.</summary>
		public static int UnlockTrophy(UnlockTrophyRequest request, Core.EmptyResponse response)
		{
			if (!StandIn.UnlockedTrophies.Contains(request.TrophyId)) StandIn.UnlockedTrophies.Add(request.TrophyId);
			return StandIn.NextRequestId();
		}

		public static int GetUnlockedTrophies(GetUnlockedTrophiesRequest request, UnlockedTrophiesResponse response)
		{
			response.TrophyIds = StandIn.UnlockedTrophies.ToArray();
			return StandIn.NextRequestId();
		}
	}

	public static class Presence
	{
		public struct LocalizedGameStatus { public LanguageCode LanguageCode; public string GameStatus; }

		public class SetPresenceRequest
		{
			public UserServiceUserId UserId;
			public string DefaultGameStatus;
			public LocalizedGameStatus[] LocalizedGameStatuses;
		}

		public class PlatformPresence { public string Platform, TitleId, TitleName, GameStatus; }
		public class UserPresence { public PlatformPresence[] Platforms; }
		public class PresenceResponse : ResponseBase { public UserPresence UserPresence; }

		public static int SetPresence(SetPresenceRequest request, Core.EmptyResponse response)
		{
			StandIn.Presence = request;
			return StandIn.NextRequestId();
		}
	}
}
