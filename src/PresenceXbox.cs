using UnityEngine;

using System;
using System.Text;

#if !(UNITY_4_1 || UNITY_4_2 || UNITY_4_3 || UNITY_5_0 || UNITY_5_1)
using UnityEngine.SceneManagement;
#endif

using Users;
using TextSystems;
using DataPlatform;
using UnityAOT;
using UnityPlugin;

using UnityPluginLog;

using ConsoleUtils;

public class PresenceXbox
{
	static User PrimaryUser;
	
	bool _haveStartedRTA = false;
	bool _haveFinishedWithRTAInit = false;
	
	string _opOutput;

	TitlePresenceChangeSubscription _titlePresenceSubscription;
	DevicePresenceChangeSubscription _devicePresenceSubscription;
	
	static PresenceXbox instance = null;

 	PresenceXbox()
	{
		Debug.Log("PresenceXbox Start");
		Debug.Log("Presence Example Starting Up\n");

		TextSystemsManager.Create();
        UsersManager.Create();
        DataPlatformPlugin.InitializePlugin();

		TextSystemsManager.OnPresenceSet += OnPresenceSet;

		PluginLogManager.Create(string.Empty);
		PluginLogManager.OnLog += PluginLogManager_OnLog;
		Debug.Log ("finish presence xbox");

	}

	public static PresenceXbox Instance{
		get{
			if (instance == null) {
				instance = new PresenceXbox ();
			}
			return instance;
		}
	}

	public void setUser(User primaryUser){
		_haveFinishedWithRTAInit = false;
		PrimaryUser =primaryUser;
		RTAManager.CreateAsync(PrimaryUser.Id, OnRTAConnectionComplete);
	}

	public void showPresence(string key){
		if (_haveFinishedWithRTAInit) {
			Debug.Log("Creando Presence: "+key);
			TextSystemsManager.SetPresence (PrimaryUser.Id, key);
		}
	}
		
    void OnRTAConnectionComplete(RTA self)
    {
		Debug.Log("RTA has initialized, creating presence subscriptions!");
			
        _devicePresenceSubscription = PresenceService.SubscribeToDevicePresenceChange(PrimaryUser.Id, PrimaryUser.UID, OnDevicePresenceChanged);
        _titlePresenceSubscription = PresenceService.SubscribeToTitlePresenceChange(PrimaryUser.Id, PrimaryUser.UID, ConsoleUtilsManager.TitleIdInt(), OnTitlePresenceChanged);
        _haveFinishedWithRTAInit = true;
    }
		
    void OnGetPresence(PresenceRecord result, GetObjectAsyncOp<PresenceRecord> op)
    {
        if (!op.Success)
        {
            Debug.Log("Failed to get presence string return code: [0x" + op.Result.ToString("X") + "] "
                      + (op.Result == (uint)0x80190190 ? "HTTP_STATUS_BAD_REQUEST: Bad request (400). The request could not be processed by the server due to invalid syntax." : string.Empty));

            return;
        }

        StringBuilder output = new StringBuilder();

        _opOutput = output.ToString();
		
		Debug.Log("Resultado: "+_opOutput);
    }

    void OnTitlePresenceChanged(TitlePresenceChangeEventArgs args, TitlePresenceChangeSubscription subscription)
    {
        Debug.Log("Title Presence Changed Event! STATE: " + _titlePresenceSubscription.State.ToString());
    }

    void OnDevicePresenceChanged(DevicePresenceChangeEventArgs args, DevicePresenceChangeSubscription subscription)
    {
		Debug.Log("Device Presence Changed Event! STATE: " + _devicePresenceSubscription.State.ToString());
    }

    void OnPresenceDataSet(AsyncStatus status, ActionAsyncOp op)
    {
        if (!op.Success)
        {
            Debug.Log("Failed to set presence string return code: [0x" + op.Result.ToString("X") + "]");
            return;
        }

        Debug.Log("Attempt to set presence string succeeded. Remember rendering this presence string can still fail if require statistics are not defined.");
    }

	void OnPresenceSet(bool setOk,int resultCode){
		Debug.Log("Set Presence: [" + (setOk ? "Ok" : "Failed") + "] resultCode: [" + resultCode +"]");
	}
	
	void PluginLogManager_OnLog (LogChannels channel, string message)
	{
		if (channel == LogChannels.Error || channel == LogChannels.Exception)
		{
			Debug.LogError(message);
		}
	}
}
