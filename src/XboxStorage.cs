/*
 * Implements StorageBase on Xbox One through a connected-storage container. init creates a data
 * map, takes the user object and asks for the container asynchronously; the callback stores the
 * container and calls the init callback whether or not creation succeeded. save and load use
 * _isBussy to allow one operation at a time and key each buffer by slotName joined to fileName.
 * Saves submit a fresh data map holding that one buffer, loads read it back with ReadFromBuffer,
 * and deletes remove the key. Each reports through the callbacks stored for it.
 */
using System;
using System.Net.Sockets;



using System.Text;
using System.IO;


using UnityEngine;


public class XboxStorage : StorageBase
{

	/// <summary>
	/// _tempData keeps the last request; loadCompleted uses its slot and file to rebuild the key.
	/// </summary>
	struct TempData{
		public string type;
		public string slot;
		public string fileName;
		public string data;
	};
	

	TempData _tempData;

	Clock _clock;

	Storage.ConnectedStorage _gameStorage;

	Users.User _user;

	Storage.DataMap _dataMap;
	

	public XboxStorage()
	{
		
	}

	
	// Use this for initialization
	public override void init (object user, Action cb, bool useUpdate = false){


        Debug.Log("XboxStorage.Init");
		_cbInit = cb;

		_dataMap = Storage.DataMap.Create();
		
		_tempData = new TempData();

		// init expects a Users.User; its display name and id are read next.
		_user = user as Users.User;


        Debug.Log("XboxStorage.Init: " + _user.GameDisplayName);
		// The container name is fixed, so every slot and file for a user lives in the same
		// container.
		Storage.ConnectedStorage.CreateAsync(_user.Id, "MyContainer", cbConnectedStorage);

	}

	void cbConnectedStorage(Storage.ConnectedStorage storage, Storage.CreateConnectedStorageOp op){

		//if there's no errors, the connection succeeded
        if (op.Success)
        {
			_gameStorage = storage;
			Debug.Log("Bien cbConnectedStorage: " + _gameStorage);

			_cbInit();
        }
        else
        {
			Debug.Log("Algo paso cbConnectedStorage: " + op.Result);
			// The init callback also runs when the container cannot be created; load and delete
			// then find no container.
			_cbInit();
        }

	}


	public override void save(string data, string slotName, string fileName, Action<string> cbOk, Action<string> cbError){


		if(_isBussy){
			Debug.Log("<color=red>Is bussy. I can't save it: " + fileName + "</color>");
			// A busy save reports "Is bussy" to cbError, while a busy load returns without any
			// callback.
			if(cbError != null)cbError("Is bussy");
			return;
		}
		
		Debug.Log("<color=lime>Init Save Process Filename: " + fileName + "</color>");
		
		_isBussy = true;
		_cbOk = cbOk;
		_cbError = cbError;



		_tempData.type = "save";
		_tempData.data = data;
		_tempData.slot = slotName;
		_tempData.fileName = fileName;


		// Despite its name, saveAfterDelay runs at once here.
		saveAfterDelay(_tempData.data, _tempData.slot, _tempData.fileName);

	}


	private void saveAfterDelay(string data, string slotName, string fileName){


		try
		{

			Debug.Log("<color=lime>saveAfterDelay: " + _gameStorage + "</color>");

			byte[] buffer = WriteToBuffer(data);


	        _dataMap = Storage.DataMap.Create();
	        // The key is slotName followed directly by fileName with no separator: slot "A" and
	        // file "save" give "Asave". load and delete build the same key.
	        _dataMap.AddOrReplaceBuffer(slotName + fileName, buffer);

			// Exceptions thrown synchronously land in the catch, which clears _isBussy; results of
			// the asynchronous submit arrive in OnGameSaved.
			_gameStorage.SubmitUpdatesAsync(_dataMap, null,OnGameSaved);



		}catch(Exception e){
			_isBussy = false;
			if(_cbError != null){
				Debug.Log("Save After Delay Error----> " + e);
				_cbError(e.ToString());
			}else{
				Debug.Log("Directory SaveError----> " + e);
			}
			
		}

	}


	private void OnGameSaved(Storage.ContainerContext storage, Storage.SubmitDataMapUpdatesAsyncOp op)
	{

		Debug.Log("<color=lime>Finish Save Process:</color>");
		_isBussy = false;

		Debug.Log("<color=lime>Op Status: " + op.Status + " --- Success: " + op.Success + "</color>");


        // Both the operation and the container status have to report success.
        bool saveOperationSucceeded = op.Success && (op.Status == Storage.ConnectedStorageStatus.Success);




        if (saveOperationSucceeded)
        {


        	if(_cbOk != null)_cbOk(op.Status.ToString());


        }
        else
        {
        	if(_cbError != null){
        		// The error callback gets op.Result, while the log shows op.Status.
        		_cbError(op.Result.ToString());
        		Debug.Log("SaveError----> " + op.Status.ToString());
        	}
        }

	}

	public override void load(string slotName, string fileName, Action<string> cbOk, Action<string> cbError){


		if(_isBussy){
			Debug.Log("<color=red>Is bussy. I can't load it " + fileName + "</color>");
			return;
		}
		
		Debug.Log("<color=lime>Init Load Process Filename: " + fileName + "</color>");
		
		_isBussy = true;
		_cbOk = cbOk;
		_cbError = cbError;



		_tempData.type = "load";
		_tempData.slot = slotName;
		_tempData.fileName = fileName;

		// Without a container (its creation failed) the load reports no save, like a failed load.
		if(_gameStorage == null){
			_isBussy = false;
			if(_cbOk != null)_cbOk("");
			return;
		}

        _gameStorage.GetAsync(new string[]{slotName + fileName}, loadCompleted);

	}

	private void loadCompleted(Storage.ContainerContext storage, Storage.GetDataMapViewAsyncOp op, Storage.DataMapView view)
    {
        Debug.Log("<color=lime>Finish Load Process</color>");
		Debug.Log("op: " + op.Success);
		Debug.Log("op: " + op.Data);




		// The flag clears before the buffer is read, so _cbOk may start a new operation.
		_isBussy = false;

        if (op.Success)
        {

			// The buffer was written by WriteToBuffer with a length prefix, so it is read back
			// with ReadFromBuffer.
			byte[] buffer = view.GetBuffer(_tempData.slot + _tempData.fileName);

			ReadFromBuffer(buffer, _cbOk);


        }
        else
        {
            // A failed load is reported like an empty save: _cbOk gets an empty string and
            // _cbError is not used.
            if(_cbOk != null){
				_cbOk("");
			}else{
				Debug.Log("LoadError ----> Nohay Callback ");
			}
        }
    }




	public override void delete(string slotName, string fileName, Action<string> cbOk){
		

		// Delete replaces _cbOk without checking _isBussy, so a save or load still pending then
		// reports to cbOk.
		_cbOk = cbOk;

		if(_gameStorage == null){
			// Results are strings: "true" on success, "false" without a container, and otherwise
			// the op.Result text.
			if(_cbOk != null)_cbOk("false");
			return;
		}

		_gameStorage.DeleteAsync(new []{slotName + fileName}, completedDeleted);
			

	}



	private void completedDeleted(Storage.ContainerContext storage, Storage.SubmitDataMapUpdatesAsyncOp op)
		{

			bool saveOperationSucceeded = op.Success;
		    	
	        if (saveOperationSucceeded)
	        {
	        	if(_cbOk != null)_cbOk("true");
	        }
	        else
	        {
	        	Debug.Log("LoadError----> " + op.Result.ToString());
	        	if(_cbOk != null)_cbOk(op.Result.ToString());
	        }

		}



	public override void update(){

		// update advances _clock only when one exists.
		if(_clock != null){
			_clock.update();
		}



	}


}
