// Stand-in for the Sony PS4 saved-game plug-in: saves kept as files under the persistent data folder; events raised before each call returns.
using System;
using System.IO;

namespace Sony.PS4.SavedGame.Messages
{
	public enum MessageType { GameSaved, GameLoaded, LoadNoData, SaveError, LoadError, NoSpace }

	public class PluginMessage
	{
		public MessageType type;
		public string Text;
	}
}

namespace Sony.PS4.SavedGame
{
	using Sony.PS4.SavedGame.Messages;

	/// <summary>Nothing to start or pump: every save, load and delete finishes within its call.</summary>
	public static class Main
	{
		public static void Initialise() { }
		public static void Update() { }
	}

	public static class SaveLoad
	{
		public enum DialogSysmsgType { MsgDialogSysmsgTypeNospaceContinuable }

		public struct SavedGameSlotParams
		{
			public int userId;
			public string titleId, dirName, fileName, title, newTitle, subTitle, detail, iconPath;
			public DialogSysmsgType noSpaceSysMsg;
		}

		public static event Action<PluginMessage> OnGameSaved, OnGameLoaded, OnGameDeleted, OnCanceled, OnSaveError, OnLoadError, OnLoadNoData;

		static byte[] s_Loaded;

		internal static void ClearEvents()
		{
			OnGameSaved = OnGameLoaded = OnGameDeleted = OnCanceled = OnSaveError = OnLoadError = OnLoadNoData = null;
			s_Loaded = null;
		}

		static void Raise(Action<PluginMessage> handler, MessageType type, string text)
		{
			if (handler != null) handler(new PluginMessage { type = type, Text = text });
		}

		/// <summary>Writes the bytes after their length; raises OnGameSaved, or OnSaveError if the file cannot be written.</summary>
		public static void SaveGame(byte[] data, SavedGameSlotParams slot)
		{
			string path = StandIn.SavePath(slot.dirName, slot.fileName);
			try
			{
				Directory.CreateDirectory(Path.GetDirectoryName(path));
				using (var writer = new BinaryWriter(File.Create(path)))
				{
					writer.Write(data.Length);
					writer.Write(data);
				}
			}
			catch (Exception e) when (e is IOException || e is UnauthorizedAccessException)
			{
				Raise(OnSaveError, MessageType.SaveError, e.Message);
				return;
			}
			Raise(OnGameSaved, MessageType.GameSaved, "Saved " + slot.dirName + "/" + slot.fileName);
		}

		/// <summary>Raises OnLoadNoData without a save, OnLoadError for a broken one, else OnGameLoaded (then GetLoadedGame has the bytes).</summary>
		public static void LoadGame(SavedGameSlotParams slot)
		{
			string path = StandIn.SavePath(slot.dirName, slot.fileName);
			s_Loaded = null;
			if (!File.Exists(path))
			{
				Raise(OnLoadNoData, MessageType.LoadNoData, "No saved game " + slot.dirName + "/" + slot.fileName);
				return;
			}
			byte[] file = File.ReadAllBytes(path);
			if (file.Length < 4 || BitConverter.ToInt32(file, 0) != file.Length - 4)
			{
				Raise(OnLoadError, MessageType.LoadError, "Broken saved game " + slot.dirName + "/" + slot.fileName);
				return;
			}
			s_Loaded = file[4..];
			Raise(OnGameLoaded, MessageType.GameLoaded, "Loaded " + slot.dirName + "/" + slot.fileName);
		}

		public static byte[] GetLoadedGame() { return s_Loaded; }

		/// <summary>Deletes the saved game at once; false when there was none.</summary>
		public static bool Delete(SavedGameSlotParams slot)
		{
			string path = StandIn.SavePath(slot.dirName, slot.fileName);
			if (!File.Exists(path)) return false;
			File.Delete(path);
			return true;
		}
	}
}
