/*
 * Stores save data as text files at Application.persistentDataPath/slotName/fileName. save and
 * load record the request in _tempData, keep the callbacks, mark the storage busy and start a
 * one-shot one-second Clock; the work happens only when update() has advanced that clock, which
 * calls completeDelay to run the write or read and report through the callbacks. While busy,
 * further save or load calls are dropped with a log and no callback. delete runs at once and
 * reports "1" or "0".
 */
using System;
using System.IO;
using UnityEngine;

/// <summary>
/// Control the save and load in local files
/// </summary>
public class PCStorage : StorageBase
{
    private TempData _tempData;
    private Clock _clock;

    /// <summary>
    /// Builds the temp record and a one-second non-looping clock, then calls cb at once; user and
    /// useUpdate are not read.
    /// </summary>
    public override void init(object user, Action cb, bool useUpdate = false)
    {
        Debug.Log("PCStorage.Init");
        this._tempData = new TempData();
        this._clock = new Clock(1, false);
        cb();
    }

    public override void save(string data, string slotName, string fileName, Action<string> cbOk, Action<string> cbError)
    {
        if (this._isBussy)
        {
            Debug.Log("<color=red>Is bussy. I can't save it: " + fileName + "</color>");
            return;
        }
        Debug.Log("<color=lime>Init Save Process Filename: " + fileName + "</color>");
        this._isBussy = true;
        this._cbOk = cbOk;
        this._cbError = cbError;

        _tempData.type = "save";
        _tempData.data = data;
        _tempData.slot = slotName;
        _tempData.fileName = fileName;
        
        // The write happens about one second later, on the first update() after the clock runs
        // out.
        this._clock.start(completeDelay);
    }

    /// <summary>
    /// Dispatches on the type recorded by save or load; any other type, such as "delete", does
    /// nothing.
    /// </summary>
    private void completeDelay()
    {
        if (this._tempData.type == "save")
        {
            this.saveAfterDelay(this._tempData.data, this._tempData.slot, this._tempData.fileName);
        }
        else if (this._tempData.type == "load")
        {
            this.loadAfterDelay(this._tempData.slot, this._tempData.fileName);
        }
    }


    private void saveAfterDelay(string data, string slotName, string fileName)
    {
        try
        {
            // Creates the slot folder on first save; WriteAllText replaces an existing file.
            if (!Directory.Exists(Application.persistentDataPath + "/" + slotName))
            {
                Directory.CreateDirectory(Application.persistentDataPath + "/" + slotName);
            }
            File.WriteAllText(Application.persistentDataPath + "/" + slotName + "/" + fileName, data);
            Debug.Log("<color=lime>Finish Save Process: " + fileName + "</color>");
            // Busy is cleared before the callback, so the callback may start another request.
            this._isBussy = false;
            if (this._cbOk != null)
            {
                this._cbOk(data);
            }
        }
        catch (Exception e)
        {
            // An exception from the directory or write calls clears busy and is reported as text
            // to the error callback, or logged when there is none.
            Debug.Log("<color=orange>Finish Save Error Process: " + fileName + "</color>");
            this._isBussy = false;
            if (_cbError != null)
            {
                this._cbError(e.ToString());
            }
            else
            {
                Debug.Log("SaveError----> " + e.ToString());
            }
        }
    }

    public override void load(string slotName, string fileName, Action<string> cbOk, Action<string> cbError)
    {
        if (this._isBussy)
        {
            Debug.Log("<color=red>Is bussy. I can't load it " + fileName + "</color>");
            return;
        }
        Debug.Log("<color=lime>Init Load Process Filename: " + fileName + "</color>");
        this._isBussy = true;
        this._cbOk = cbOk;
        this._cbError = cbError;

        _tempData.type = "load";
        _tempData.slot = slotName;
        _tempData.fileName = fileName;
        this._clock.start(completeDelay);
    }

    private void loadAfterDelay(string slotName, string fileName)
    {
        // A missing folder or file counts as an empty load, reported through the success callback
        // with "", not as an error.
        bool result = Directory.Exists(Application.persistentDataPath + "/" + slotName) && File.Exists(Application.persistentDataPath + "/" + slotName + "/" + fileName);
        if (result)
        {
            string data = File.ReadAllText(Application.persistentDataPath + "/" + slotName + "/" + fileName);

            Debug.Log("<color=lime>Finish Load Process Filename: " + fileName + "</color>");
            this._isBussy = false;
            if (this._cbOk != null)
            {
                this._cbOk(data);
            }
            Debug.Log("<color=lime>Finish Load Process Data: " + this._cbOk + "</color>");
        }
        else
        {
            this._isBussy = false;
            if (this._cbOk != null)
            {
                this._cbOk("");
            }
        }
    }

    public override void delete(string slotName, string fileName, Action<string> cbOk)
    {
        // Borrows the shared success callback and temp data for its own report; a pending save
        // or load gets its own back afterwards.
        Action<string> pendingCbOk = this._cbOk;
        // TempData is a struct, so this holds a copy that the writes below do not change.
        TempData pendingData = this._tempData;
        bool pending = this._isBussy;
        this._cbOk = cbOk;
        this._tempData.type = "delete";
        this._tempData.slot = slotName;
        this._tempData.fileName = fileName;
        bool result = Directory.Exists(Application.persistentDataPath + "/" + slotName) && File.Exists(Application.persistentDataPath + "/" + slotName + "/" + fileName);
        if (result)
        {
            File.Delete(Application.persistentDataPath + "/" + _tempData.slot + "/" + this._tempData.fileName);
        }

        // Reported synchronously: "1" when the file existed and was deleted, "0" when there was
        // nothing to delete.
        completeDeleted(result == true ? "1" : "0");
        // With nothing pending, the delete callback and the "delete" record stay in place until
        // the next save or load replaces them.
        if (pending)
        {
            this._cbOk = pendingCbOk;
            this._tempData = pendingData;
        }
    }

    private void completeDeleted(string result)
    {
        if (this._cbOk != null)
        {
            this._cbOk(result);
        }
    }


    /// <summary>
    /// Must be called regularly, such as every frame; without it the clock never fires, saves and
    /// loads never finish and the storage stays busy.
    /// </summary>
    public override void update()
    {
        if (this._clock != null)
        {
            this._clock.update();
        }
    }

    /// <summary>
    /// Request record; type is "save", "load" or "delete", and data is filled only for saves.
    /// </summary>
    private struct TempData
    {
        public string type;
        public string slot;
        public string fileName;
        public string data;
    }
}
