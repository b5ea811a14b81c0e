// Stand-in for the Sony PS4 dialog plug-in: a user message is shown and at once acknowledged by the one user.
using System;

namespace Sony.PS4.Dialog.Messages
{
	public enum MessageType { GotDialogResult }

	public class PluginMessage { public MessageType type; }
}

namespace Sony.PS4.Dialog
{
	using Sony.PS4.Dialog.Messages;

	/// <summary>Nothing to start or pump: a dialog's result is raised while it is shown.</summary>
	public static class Main
	{
		public static void Initialise() { }
		public static void Update() { }
	}

	public static class Common
	{
		public enum UserMessageType { MsgDialogUserMsgTypeOk }

		public static event Action<PluginMessage> OnGotDialogResult;
		internal static void ClearEvents() { OnGotDialogResult = null; }

		/// <summary>Records the text (StandIn.LastDialogMessage) and raises OnGotDialogResult as the user presses OK.</summary>
		public static void ShowUserMessage(UserMessageType type, bool infoBar, string message)
		{
			StandIn.LastDialogMessage = message;
			if (OnGotDialogResult != null) OnGotDialogResult(new PluginMessage { type = MessageType.GotDialogResult });
		}
	}
}
