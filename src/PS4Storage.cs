/*
 * Implements StorageBase on PS4 through the Sony saved-game and dialog plugins. init subscribes
 * handlers to the plugin's save, load, delete, cancel and error events, then initialises both
 * plugins and calls back at once. save and load are asynchronous: they refuse to start while
 * _isBussy is set and store the caller's callbacks, and the event handlers clear the flag and
 * report through _cbOk or _cbError. update has to be called regularly to pump the dialog plugin
 * and, when requested, the saved-game plugin. delete is synchronous and borrows _cbOk briefly.
 */
using System;


using Sony.PS4.SavedGame;
using Sony.PS4.Dialog;
using Sony.PS4.SavedGame.Messages;
using Sony.PS4.Dialog.Messages;



using UnityEngine;


public class PS4Storage : StorageBase
{

	/// <summary>
	/// _tempData holds the slot and file of the latest load or delete request; executeDeleted reads
	/// them back.
	/// </summary>
	struct TempData{
		public string type;
		public string slot;
		public string fileName;
		public string data;
	};

	
	private bool _canDialog;
	private TempData _tempData;


	string  iconPathWithinUnity = "Media/StreamingAssets/SaveIcon.png";

	Action<string> _cbDialog;


	Clock _timer;
	
	public PS4Storage()
	{
		
	}
	
	// Use this for initialization

	public override void init (object user, Action cb, bool useUpdate = false){

		// Decides whether update also pumps the saved-game plugin.
		_useUpdate = useUpdate;
		_timer = new Clock(0.5f, false);

		// These handlers are the path by which save and load finish, report and clear _isBussy.
		Sony.PS4.SavedGame.SaveLoad.OnGameSaved += OnSavedGameSaved;
		Sony.PS4.SavedGame.SaveLoad.OnGameLoaded += OnSavedGameLoaded;
		Sony.PS4.SavedGame.SaveLoad.OnGameDeleted += OnSavedGameDeleted;
		Sony.PS4.SavedGame.SaveLoad.OnCanceled += OnSavedGameCanceled;
		Sony.PS4.SavedGame.SaveLoad.OnSaveError += OnSaveError;
		Sony.PS4.SavedGame.SaveLoad.OnLoadError += OnLoadError;
		Sony.PS4.SavedGame.SaveLoad.OnLoadNoData += OnLoadNoData;

	
		Sony.PS4.Dialog.Main.Initialise();
		Sony.PS4.SavedGame.Main.Initialise();



		cb();
	}

	public override void save(string data, string slotName, string fileName, Action<string> cbOk, Action<string> cbError){

		Debug.Log("Save--> " + fileName + " -- Data: " + data);

		// A busy call is dropped without invoking either callback.
		if(_isBussy){
			Debug.Log("<color=red>Is bussy. I can't save it: " + fileName + "</color>");
			return;
		}


		Debug.Log("<color=lime>Init Save Process " + fileName + "</color>");
		
		_isBussy = true;
		_cbOk = cbOk;
		_cbError = cbError;

		// WriteToBuffer stores the string with a length prefix, matching the ReadFromBuffer used
		// on load.
		byte[] buffer = WriteToBuffer(data);

		SaveLoad.SavedGameSlotParams saveParams = new SaveLoad.SavedGameSlotParams();
		// SetupSlots sets a fixed dirName and title, which the next lines overwrite with slotName;
		// subtitle, detail, icon and the no-space message type stay as SetupSlots left them.
		ResetGameParams(ref saveParams);
		SetupSlots(ref saveParams);


		saveParams.dirName = slotName;
		saveParams.fileName = fileName;
		saveParams.title = slotName;
		SaveLoad.SaveGame(buffer, saveParams);

	}


	public override void load(string slotName, string fileName, Action<string> cbOk, Action<string> cbError){


		if(_isBussy){
			Debug.Log("<color=red>Is bussy. I can't load it " + fileName + "</color>");
			return;
		}

		Debug.Log("<color=lime>Init Load Process " + fileName + "</color>");
		
		_isBussy = true;
		_cbOk = cbOk;
		_cbError = cbError;

		_tempData.slot = slotName;
		_tempData.fileName = fileName;

		// Unlike save, load does not call SetupSlots: only user, title id, directory, file and
		// title are set.
		SaveLoad.SavedGameSlotParams saveParams = new SaveLoad.SavedGameSlotParams();
		ResetGameParams(ref saveParams);
		saveParams.dirName = slotName;
		saveParams.fileName = fileName;
		saveParams.title = slotName;

		SaveLoad.LoadGame(saveParams);

	}

	public override void update(){

		if(_useUpdate){
			// The saved-game plugin is pumped only when init got useUpdate true; the dialog plugin
			// is pumped on every call.
			Sony.PS4.SavedGame.Main.Update ();
		}


		Sony.PS4.Dialog.Main.Update();



	}

 	private string GetIconPath()
{
    // pathToDataDir starts empty, so the result is always "/app0/" followed by
    // iconPathWithinUnity.
    string pathToDataDir = String.Empty;

    if (String.IsNullOrEmpty(pathToDataDir))
    {
        pathToDataDir = "/app0/";
    }

    return pathToDataDir + iconPathWithinUnity;
}


void SetupSlots(ref SaveLoad.SavedGameSlotParams slotParams)
{

    slotParams.dirName = "autoSaveData";
    slotParams.title = "PS4 AutoSaveData";
    slotParams.newTitle = String.Empty;
    slotParams.subTitle = "Haimrik Game";
    slotParams.detail = "Game progression and configurations";

    slotParams.iconPath = GetIconPath();

    // Picks the continuable system message for when the console reports no space.
    slotParams.noSpaceSysMsg = SaveLoad.DialogSysmsgType.MsgDialogSysmsgTypeNospaceContinuable;
}

void ResetGameParams(ref SaveLoad.SavedGameSlotParams saveParams)
{
    saveParams.userId = 0;
    saveParams.titleId = null;
}


void completedExist(string result)
{
    if(_cbExist != null)_cbExist(result);
}


	public void showSavedBrokenDialog(string msg, Action<string> cb){

		_cbDialog = cb;
		
		Debug.Log("PS4Storage.showSavedBrokenDialog");
		
		// The handler is added only for this dialog and removes itself when the result arrives, so
		// each call gets one callback.
		Sony.PS4.Dialog.Common.OnGotDialogResult += OnGotDialogResult;
		Sony.PS4.Dialog.Common.ShowUserMessage(Sony.PS4.Dialog.Common.UserMessageType.MsgDialogUserMsgTypeOk, true, msg);
	}

	public void showNetworkDialog(string msg){
		
		Debug.Log("PS4Storage.showNetworkDialog");
		_cbDialog = null;
		
	}
	
	/// <summary>
	/// Unlike save and load, delete does not check or set _isBussy and runs synchronously; a pending
	/// save or load gets its own callback back afterwards.
	/// </summary>
	public override void delete(string slotName, string fileName, Action<string> cbOk){
		
		Action<string> pendingCbOk = _cbOk;
		
		_cbOk = cbOk;

		_tempData.slot = slotName;
		_tempData.fileName = fileName;

		executeDeleted(string.Empty);

		// When nothing is in flight, _cbOk keeps the delete callback afterwards.
		if(_isBussy)_cbOk = pendingCbOk;
	}

	private void executeDeleted(string result){

		
		SaveLoad.SavedGameSlotParams saveParams = new SaveLoad.SavedGameSlotParams();
		ResetGameParams(ref saveParams);
		
		saveParams.dirName = _tempData.slot;
		saveParams.fileName = _tempData.fileName;
		
		// Delete returns whether it succeeded; the caller gets an empty string on success and "1"
		// on failure.
		bool isOk = SaveLoad.Delete(saveParams);

		_cbOk((isOk) ? string.Empty : "1");

	}

#region PS4 Saved Games --------------> Sony

	void OnSavedGameSaved(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{
		
		
		Debug.Log("------------> OnSavedGameSaved: " + msg.Text);

		_isBussy = false;

		// The plugin message text is passed as the success value.
		if(_cbOk != null)_cbOk(msg.Text);
		
	}//OnSavedGameSaved

	


	void OnSavedGameDeleted(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{
		Debug.Log("------------> OnSavedGameDeleted: " + msg.Text);

		if(_cbOk != null)_cbOk("1");
	}//OnSavedGameDeleted
	   
	
	void OnSavedGameLoaded(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{

		

		Debug.Log("Game Loaded: " + msg.type);

		// GetLoadedGame gives the bytes of the finished load; a null buffer is treated like no
		// data, with an empty string passed to _cbOk.
		byte[] buffer = Sony.PS4.SavedGame.SaveLoad.GetLoadedGame();


		if(buffer != null){
			// Here _isBussy is cleared only in gameLoadedEventCompleted, once ReadFromBuffer hands
			// it the decoded string.
			ReadFromBuffer(buffer, gameLoadedEventCompleted);
		}else{
			_isBussy = false;
			if(_cbOk != null)_cbOk("");
			Debug.Log("xxxxxxxxxxxxxxxxxxxxxxx NO DATA");
		}


	}

	private void gameLoadedEventCompleted(string msg){

		_isBussy = false;
		if(_cbOk != null)_cbOk(msg);

	}

	void OnSavedGameCanceled(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{
		
		Debug.Log("------------------> OnSavedGameCanceled: " + msg.Text);
		// A cancel is reported like a finished save: the flag clears and _cbOk gets the message
		// text.
		OnSavedGameSaved(msg);
		
	}//OnSavedGameCanceled

	void OnSaveError(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{
		
		Debug.Log("OnSaveError: " + msg.Text);
		
		_isBussy = false;

		// Running out of space goes to _cbOk rather than _cbError, so the success callback
		// receives the no-space message text.
		if(msg.type == Sony.PS4.SavedGame.Messages.MessageType.NoSpace){
			if(_cbOk != null)_cbOk(msg.Text);
		}else{
			if(_cbError != null)_cbError(msg.Text);
		}

		
	}


	void OnLoadError(Sony.PS4.SavedGame.Messages.PluginMessage msg)
	{
		
		Debug.Log("OnLoadError: " + msg.type);
		_isBussy = false;

		if(_cbError != null)_cbError(msg.Text);
		
	}
	

	
	void OnLoadNoData(Sony.PS4.SavedGame.Messages.PluginMessage msg)	{
		
		Debug.Log("Nothing to load");
		
		_isBussy = false;

		// An empty string on _cbOk is also how a null loaded buffer is reported, so callers see
		// both no-data cases the same way.
		if(_cbOk != null)_cbOk("");
		
		
	}
	

	

	public void OnGotDialogResult(Sony.PS4.Dialog.Messages.PluginMessage msg)
	{
		Sony.PS4.Dialog.Common.OnGotDialogResult -= OnGotDialogResult;


		Debug.Log("Dialog result: " + msg.type);


		// The callback always receives the fixed string "Borrado", whatever result the dialog
		// returned.
		if(_cbDialog != null)_cbDialog("Borrado");

	}
#endregion
	


}
