/*
 * Saves game progress as JSON through a StorageBase and restores it onto the player, the game
 * controller and a town world. Shared state sits in static fields: the scene objects registered by
 * setGameController and setWorldTown, the parsed nodes _node and _nodeTown, and section nodes
 * cached on GameController.instance. saveOneFile writes one combined file, while saveGame chains a
 * player file and then a town file. newLoadGamecontrollerAndPlayerData or finishLoadTownAndSetData
 * pick the nodes. SetLoadedInfoPlayer and SetLoadedInfoTown copy them onto scene objects, and the
 * quest list is rebuilt from NPC conversations and overlaid with saved quest JSON.
 */
using System.Collections.Generic;
using UnityEngine;

using SimpleJSON;

using LorriFen.Galdano;
using UnityEngine.SceneManagement;

namespace LorriFen.Galdano
{
public class DataController : MonoBehaviour {
	public  static Player player;
	
	public  static WorldController _world;

	public static GameController gameController;
	
	public static bool loadData = true;

	public static bool saveData = true;

	public delegate void DataControllerManager();

	/// <summary>
	/// Raised by saveOneFile and saveGame before any data() call, so listeners can update state
	/// that is about to be serialized.
	/// </summary>
	public static event DataControllerManager beforeSave;
	/// <summary>
	/// Raised only at the end of SetLoadedInfoTown, after town data was found and applied.
	/// </summary>
	public static event DataControllerManager afterLoad;

	private static string _dataPlayer;
	private static string _dataTown;

	/// <summary>
	/// Parsed save data: the whole combined document after saveOneFile or newSaveSettings, or only
	/// its Game section after newLoadGamecontrollerAndPlayerData.
	/// </summary>
	public  static SimpleJSON.JSONNode _node;

	/// <summary>
	/// Town data keyed by world name, read by SetLoadedInfoTown and SetLoadedInfoPlayer.
	/// </summary>
	public static SimpleJSON.JSONNode _nodeTown;

	private static QuestController _questController;

	/// <summary>
	/// Slot and file names for the two-file save used by saveGame and the delete chain; _slotTowm
	/// is the town slot.
	/// </summary>
	public static string _slotPlayer="player";
	public static string _slotTowm="town";
	public static string _pathPlayer = "playerinfo.json";
	public static string _pathTown = "towninfo.json";

	public static bool isSavedGame;
	public static bool isPlayerLoaded;
	public static bool isGameControllerLoaded;
	public static bool isWorldTownLoaded;

	/// <summary>
	/// Readiness flags combined by checkSaveSubjects; each is cleared there once all required
	/// objects are present.
	/// </summary>
	private static bool _checkChangeSceneLoaded;
	private static bool _levelLoaded;
	private static bool _inWorldTown;

	private System.Action _completeLoadedTown;

	private System.Action _completedLoadGameControllerAndPlayer;

	private static volatile DataController _singleton;
	public static DataController instance{get{return _singleton;} }

	private StorageBase _storage;
	private System.Action _continueInitWorld;
	private System.Action _completedLoadTownData;

	private System.Action _completedSaveData;
	private System.Action _completedDeleted;

	/// <summary>
	/// Full parsed save document; newLoadGamecontrollerAndPlayerData takes its Game, Town, Json and
	/// Settings sections when GameController.instance has no cached copy.
	/// </summary>
	private static SimpleJSON.JSONNode _completeNode;


	/// <summary>
	/// Slot and file for the single combined save written by saveOneFile and newSaveSettings.
	/// </summary>
	public static string slotName = "Haimrik";
	public static string fileName = "HaimrikData.json";

	private System.Action _completeLoadedJson;


	void Awake()
	{
		// Keeps the first instance across scene loads; a duplicate removes only its own
		// DataController component, not its GameObject.
		if(_singleton==null)
		{
			_singleton=this;
			DontDestroyOnLoad(this);
		}
		else if(_singleton!=this)
		{
			Destroy(this);
		}
	}

	/// <summary>
	/// Storage must be supplied here before any save or delete call, since those go straight to
	/// _storage.
	/// </summary>
	public void init(ref StorageBase storage, GameController gamecon)
	{
		Debug.Log("<color=yellow>DataController.init</color>");
		_storage= storage;
		gameController = gamecon;
	} 

	public static SimpleJSON.JSONNode completeNode {
		get {
			return _completeNode;
		}
		set {
			_completeNode = value;
		}
	}

	public void deleteNodes()
	{
		_node= null;
		_nodeTown= null;
	}

	public void deleteFileJsonQuest()
	{
		// Removes the quest file; OnDeleted only logs the result.
		_storage.delete("slotJson","jsonQuest.json", OnDeleted);
	}

	private void onSaved(string msg)
	{
	}

	private void OnSavedGameSaved (string msg)
	{
		Debug.Log ("------------> OnSavedGameSaved: " + msg);
	}

	private void OnDeleted (string msg)
	{
		Debug.Log ("OnSavedGameDeleted: " + msg);
	}

	public void SetLoadedInfoTown(string dataLoaded)
	{
		// Quest association and the quest list rebuild run first, and they run even when no town
		// data exists for this world.
		bool useInfo= GlobalValues.getBool(ConstValues.USE_INFO_SAVED);

		associateQuestWithNPC(useInfo);
		instance.fillQuestList(useInfo);

		Debug.Log("<<<---SetLoadedInfoTown--->>>");

		// With no saved entry for this world's name, the scene keeps its defaults and afterLoad is
		// not raised.
		if(_nodeTown==null || _nodeTown[_world.name]==null)
		{
			Debug.Log("Nodo no encontrado _nodeTown");
			return;
		}

		if(_node!=null)
		{
			// _node is read here as the Game section, where GameController is a top-level key, as
			// newLoadGamecontrollerAndPlayerData sets it.
			GameController.skipStartTown= _node["GameController"]["skipStartTown"].AsBool;
		}

		GlobalValues.set(ConstValues.MUSIC, _nodeTown[_world.name]["music"]);
		GlobalValues.set(ConstValues.AMBIENT_SOUND, _nodeTown[_world.name]["ambientSound"]);

		Debug.Log("<color=red> ------>MUSICA A CARGAR<------ </color> " + (string)_nodeTown[_world.name]["music"]);

		TownNPC[] items= _world.getItemsWorld();

		_world.currentRoomName= (string)_nodeTown[_world.name]["currentRoom"];
		_world.moveCameraTown.isHorizontal= _nodeTown[_world.name]["cameraHorizontal"].AsBool;
		_world.moveCameraTown.isVertical= _nodeTown[_world.name]["cameraVertical"].AsBool;

		// Only X and Y are restored; the camera keeps its current Z.
		Vector3 newPositionCamera= new Vector3( _nodeTown[_world.name]["cameraPosX"].AsFloat,
												_nodeTown[_world.name]["cameraPosY"].AsFloat,
												Camera.main.transform.position.z);
		Camera.main.transform.position= newPositionCamera;


		if(items!=null)
		{
			foreach(TownNPC item in items)
			{
				// Each world item is reparented to the object named by its saved parent, so that
				// name must match an active GameObject, the only kind GameObject.Find returns.
				Transform newParent= GameObject.Find( (string)_nodeTown[_world.name]["ItemsReferencia"][item.name]["parent"] ).transform;
				item.transform.parent= newParent;
				// Scale is reset to 1 after reparenting, then the saved local position is applied
				// relative to the new parent.
				item.transform.localScale= new Vector2(1,1);
				item.transform.localPosition= new Vector3(_nodeTown[_world.name]["ItemsReferencia"][item.name]["positionX"].AsFloat,
														  _nodeTown[_world.name]["ItemsReferencia"][item.name]["positionY"].AsFloat,
														  _nodeTown[_world.name]["ItemsReferencia"][item.name]["positionZ"].AsFloat);
			}
		}

		Room1[] rooms= _world.getRooms();

		for(int i= 0; i<rooms.Length; i++)
		{
			// Rooms and NPCs with no saved entry are skipped and keep their scene state.
			if(_nodeTown[_world.name][rooms[i].name]==null)
			{
				Debug.Log("<color=red>no encontro la room </color>" + rooms[i].name);
				continue;
			}

			TownNPC[] townNPCs= rooms[i].getTownNPC();

			for(int j= 0; j< townNPCs.Length; j++)
			{
				if(_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]==null)
				{
					Debug.Log("<color=red>no encontro el townNPC <color>" + townNPCs[j].name);
					continue;
				}

				// The saved type is an enum member name; Enum.Parse throws on a name that
				// TownNPC.TypeNPC lacks.
				townNPCs[j]._type= (TownNPC.TypeNPC)System.Enum.Parse(typeof(TownNPC.TypeNPC),
														(string)_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["type"]);

				townNPCs[j].lockWay= _nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["lockWay"].AsBool;
				townNPCs[j].speedToWalk= _nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["speedToWalk"].AsFloat;
				townNPCs[j].gameObject.SetActive(_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["active"].AsBool);

				townNPCs[j].transform.localPosition= new Vector3(_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["positionX"].AsFloat,
													_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["positionY"].AsFloat,
													_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["positionZ"].AsFloat);


				// For each conversation, isLoop is looked up under the conversation's own name
				// inside the saved conversations object, while index and activeAnimator come from
				// shared keys.
				if(_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["conversations"] != null)
				{
					for(int k= 0; k < townNPCs[j].conversationController._listConversation.Count; k++)
					{
						townNPCs[j].conversationController.index= _nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["conversations"]["index"].AsInt;

						if(_nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["conversations"]["activeAnimator"] != null)
						{
							townNPCs[j].conversationController.animatorActive= _nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["conversations"]["activeAnimator"].AsBool;
						}

						townNPCs[j].conversationController._listConversation[k].isLoop= _nodeTown[_world.name][rooms[i].name][townNPCs[j].name]["conversations"][townNPCs[j].conversationController._listConversation[k].name]["isLoop"].AsBool;

						QuestJson questJson= townNPCs[j].conversationController._listConversation[k]._optionalQuestOk != null ? townNPCs[j].conversationController._listConversation[k]._optionalQuestOk.infoQuest : null;

						if(questJson!=null)
						{
							// Matches only when the saved state text is the numeric enum value,
							// not the member name; such cleared quests are passed to
							// QuestController.setQuestPlayer.
							if(questJson.state == ((int)Quest.QuestState.CLEARED).ToString())
							{
								_questController= QuestController.instance();
								_questController.setQuestPlayer(townNPCs[j].conversationController._listConversation[k]._optionalQuestOk);
							}
						}
					}
				}
			}
		}


		if(afterLoad!=null) afterLoad();

		Debug.Log("world town loaded");

	}

	/// <summary>
	/// Attaches saved quest data to each NPC quest, but only while that quest is still ACTIVED
	/// and the ids match.
	/// </summary>
	public void associateQuestWithNPC(bool useInfo) {
		Room1[] rooms = _world.getRooms();

		List<QuestJson> questJsonList = ConverterJson.instance().getAllQuestForScene(useInfo);
		Debug.Log("questJsonList: " + questJsonList);

		if (questJsonList != null) {
			foreach (QuestJson questJson in questJsonList) {
			}
		}

		for(int i = 0; i < rooms.Length; i++)
		{
			TownNPC[] townNPCs = rooms[i].getTownNPC();

			for(int j = 0; j < townNPCs.Length; j++)
			{
				// NPCs without a conversation controller carry no quests and are skipped.
				if(townNPCs[j].conversationController != null)
				{
					for(int k = 0; k < townNPCs[j].conversationController._listConversation.Count; k++)
					{
						Quest quest= townNPCs[j].conversationController._listConversation[k]._optionalQuestOk;
						if (quest == null) {
							continue;
						}

						// The lookup compares quest.id as text with the saved id; a null list
						// leaves every quest untouched.
						QuestJson questJson = questJsonList != null ? questJsonList.Find(x => x.id == quest.id.ToString()) : null;

						if (questJson != null &&
							quest.state == Quest.QuestState.ACTIVED &&
							quest.id.ToString() == questJson.id) {
							townNPCs[j].conversationController._listConversation[k]._optionalQuestOk.infoQuest = questJson;
						}
					}
				}
			}
		}
	}

	private void OnSaveErrorPlayer (string error)
	{
		Debug.Log ("<color=red>OnSaveErrorPlayer: " + error + "</color>");
		// After a failed player write, the town data is still rebuilt into internalDataTown,
		// though no town file is written, and the save continues to savedAdvance with the same
		// completion callback.
		if (_world)
		{
			_dataPlayer="{";

			_dataPlayer+= _world.data();
			_dataPlayer+="}";

			GameController.instance.internalDataTown= _dataPlayer;
		}
		
		GameController.instance.convertJson.savedAdvance (_completedSaveData);
	}

	private void OnSaveErrorTown (string error)
	{
		Debug.Log ("<color=red>OnSaveErrorTown: " + error + "</color>");
		// A failed town write is only logged; the save still finishes through savedAdvance.
		GameController.instance.convertJson.savedAdvance (_completedSaveData);
	}

	private void OnLoadError (string error)
	{
		Debug.Log ("<color=red>OnLoadError: " + error + "</color>");
	}

	private void OnLoadNoData (string msg)
	{
		Debug.Log ("Nothing to load");
	}


	public void setGameController(GameController gameControllerLevel)
	{
		Debug.Log("<color=yellow>DataController.getGameController</color>");
		gameController=gameControllerLevel;
		// Outside a town the scene-change flag is set up front, so checkSaveSubjects then waits
		// only on the level-loaded flag, the player and the controller.
		if (gameController.isTown == false) {
			_checkChangeSceneLoaded = true;
		}
		_inWorldTown= gameController.isTown;
	}

	public void setWorldTown(WorldController worldLevel)
	{
		_world= worldLevel;
	}

	public void getLevelLoaded(bool loaded)
	{
		_levelLoaded= loaded;
		checkSaveSubjects();
	}

	public void checkObjChangeScene(bool objLoaded)
	{
		_checkChangeSceneLoaded= objLoaded;
		checkSaveSubjects(); 
	}

	/// <summary>
	/// Once every required object is present, the flags are cleared so the next scene must report
	/// both again; in a town _world is also required and _inWorldTown is cleared too. Nothing else
	/// happens here.
	/// </summary>
	private void checkSaveSubjects()
	{
		if(_inWorldTown)
		{			
			if(player && gameController && _levelLoaded && _checkChangeSceneLoaded &&_world)
			{
				_levelLoaded= false;
				_checkChangeSceneLoaded= false;
				_inWorldTown= false;
			}

		}else
		{		
			if(player && gameController && _levelLoaded && _checkChangeSceneLoaded)
			{
				_levelLoaded= false;
				_checkChangeSceneLoaded= false;
			}
		}
	}

	public void deletePlayerAndTownDataSaved(System.Action completedDeleted)
	{
		// Deletion is chained: the town file goes first, then deleteTown starts the player file,
		// then completeDeleted runs the caller's callback.
		_completedDeleted= completedDeleted;

		Debug.Log ("<color=yellow>DataController.deleteSave</color>");

		_storage.delete(_slotTowm, _pathTown, deleteTown);

	}

	private void deleteTown(string msg)
	{
		_storage.delete(_slotPlayer, _pathPlayer, completeDeleted);
	}

	private void completeDeleted(string msg)
	{
		Debug.Log("Completo el Borrado: " + msg);
		if (_completedDeleted!=null) _completedDeleted();
	}

	/// <summary>
	/// Builds one document shaped as {"Game": {...}, "Json": ..., "Settings": {...}, "Town": ...}
	/// by string concatenation, caches its sections on GameController.instance, then writes it.
	/// </summary>
	public void saveOneFile(System.Action completeSave)
	{
		Debug.Log("<color=white>Guardado saveOneFile</color>");

		_completedSaveData= completeSave;

		// The player is re-read from GameController, so the data comes from the current scene's
		// player.
		player= GameController.instance.playerComponent;

		gameController.playAnimationSave();

		if(beforeSave!=null) beforeSave();

		isSavedGame=true;

		// gameController.data() and player.data() are spliced in as members of the Game object, so
		// each must return key-value text without outer braces.
		_dataPlayer="{\"Game\": {";
		_dataPlayer+= gameController.data();
		_dataPlayer+= ",";
		_dataPlayer+= player.data();
		_dataPlayer+="},\"Json\": ";
		Debug.Log("Data Player");
		Debug.Log(_dataPlayer);

		_dataPlayer+= GameController.instance.convertJson.dataJson();
		Debug.Log("Data Player");
		Debug.Log(_dataPlayer);

		_dataPlayer+=", \"Settings\": {";
		_dataPlayer+= GameController.instance.dataSettings();
		_dataPlayer+="}";
		Debug.Log("Data Player");
		Debug.Log(_dataPlayer);


		if(_world!=null)
		{
			Debug.Log("<color=white>Guardado Town</color>");
			_dataPlayer+=", \"Town\": {";
			_dataPlayer+= _world.data();
			// The first brace closes Town and the second closes the root object.
			_dataPlayer+="}}";
			Debug.Log("Data Player");
			Debug.Log(_dataPlayer);

			_node= JSON.Parse(_dataPlayer);
			GameController.instance.internalNodePlayer= _node["Game"];
			GameController.instance.internalNodeJson= _node["Json"];
			GameController.instance.internalNodeSettings= _node["Settings"];
			GameController.instance.internalNodeTown= _node["Town"];

			Debug.Log("internalNodePlayer");
			Debug.Log(GameController.instance.internalNodePlayer.ToString());
		}
		else if(GameController.instance.internalNodeTown!=null)
		{
			// With no world in this scene, the town from the last save held in memory is kept by
			// inserting its JSON text as is, and the single brace closes the root.
			Debug.Log("<color=white>Guardado Town Anterior</color>");
			string tempData= GameController.instance.internalNodeTown.ToString();
			Debug.Log("tempdata: " + tempData);
			_dataPlayer+=", \"Town\": ";
			_dataPlayer+= tempData;
			_dataPlayer+="}";

			_node= JSON.Parse(_dataPlayer);
			GameController.instance.internalNodePlayer= _node["Game"];
			GameController.instance.internalNodeJson= _node["Json"];
			GameController.instance.internalNodeSettings= _node["Settings"];
			GameController.instance.internalNodeTown= _node["Town"];
		}else
		{
			// With no town at all, the Town key is left out and internalNodeTown stays null.
			Debug.Log("<color=white>Guardado sin Town</color>");
			_dataPlayer+="}";

			_node= JSON.Parse(_dataPlayer);
			GameController.instance.internalNodePlayer= _node["Game"];
			GameController.instance.internalNodeJson= _node["Json"];
			GameController.instance.internalNodeSettings= _node["Settings"];
		}
		// Success runs newCompleteSave; a failure only reaches newSaveError.
		_storage.save(_dataPlayer, slotName, fileName, newCompleteSave, newSaveError);
	
	}

	private void newCompleteSave(string msg)
	{
		// Marks that saved data exists, a flag read by newLoadGamecontrollerAndPlayerData and the
		// quest loaders.
		GlobalValues.set(ConstValues.USE_INFO_SAVED, true);
		if (_completedSaveData != null) _completedSaveData();
	}

	private void newSaveError(string msg)
	{
		// On failure the caller's completion callback is not run.
		Debug.Log("<color=red>onSavedErrorJson: " + msg + "</color>");
	}

	/// <summary>
	/// Rewrites the combined save with fresh settings and the cached Game, Json and Town nodes;
	/// internalNodePlayer and internalNodeJson must already be set, e.g. by saveOneFile or a load.
	/// </summary>
	public void newSaveSettings()
	{
		string tempDataGame= GameController.instance.internalNodePlayer.ToString();
		string tempDataJson= GameController.instance.internalNodeJson.ToString();

		_dataPlayer = "{\"Game\": ";
		_dataPlayer += tempDataGame;

		_dataPlayer+=", \"Json\": ";
		_dataPlayer+= tempDataJson;

		_dataPlayer+=", \"Settings\": {";
		_dataPlayer+= GameController.instance.dataSettings();
		_dataPlayer+="}";

		if(GameController.instance.internalNodeTown!=null)
		{
			string tempTown= GameController.instance.internalNodeTown.ToString();

			_dataPlayer+=", \"Town\": ";
			_dataPlayer+= tempTown;
			_dataPlayer+="}";			
		}
		else
		{
			_dataPlayer+="}";			
		}

		_node= JSON.Parse(_dataPlayer);
		GameController.instance.internalNodeSettings= _node["Settings"];
   		// No callbacks are passed, so neither success nor failure is reported.
   		_storage.save(_dataPlayer, slotName, fileName, null, null);


	}


	public void newLoadGamecontrollerAndPlayerData()
	{

		bool useInfo= GlobalValues.getBool(ConstValues.USE_INFO_SAVED);

		// Without the saved-info flag nothing is loaded and the current nodes stay as they are.
		if(!useInfo) return;

		Debug.Log("<color=lime>newLoadGamecontrollerAndPlayerData</color>");

		// In-memory nodes from this session take priority over the file; otherwise sections of
		// _completeNode are used and cached for next time.
		if(GameController.instance.internalNodePlayer!=null)
		{
			Debug.Log("<color=lime>Load internalNodePlayer</color>");
			_node= GameController.instance.internalNodePlayer;

		}else if(_completeNode != null){
				
				_node= _completeNode["Game"];
				GameController.instance.internalNodePlayer= _node;
		}

		if(GameController.instance.internalNodeTown!=null)
		{
			Debug.Log("<color=lime>Load internalNodeTown</color>");

			_nodeTown= GameController.instance.internalNodeTown;

		}else if(_completeNode != null){

			_nodeTown= _completeNode["Town"];
			GameController.instance.internalNodeTown= _nodeTown;
			
		}

		// Json and Settings are filled only when still missing, and they are not copied into _node
		// or _nodeTown.
		if(GameController.instance.internalNodeJson==null && _completeNode != null)
		{
			GameController.instance.internalNodeJson= _completeNode["Json"];
		}

		if(GameController.instance.internalNodeSettings==null && _completeNode != null)
		{
			GameController.instance.internalNodeSettings= _completeNode["Settings"];
		}

	}

	/// <summary>
	/// Two-file save: the player file is written first, then completeSavedPlayer writes the town
	/// file, and savedAdvance finally receives the caller's callback.
	/// </summary>
	public void saveGame(System.Action completeSave)
	{

		_completedSaveData= completeSave;

		player= GameController.instance.playerComponent;

		gameController.playAnimationSave();

		if(beforeSave!=null) beforeSave();

		isSavedGame=true;

		_dataPlayer="{";
		_dataPlayer+= gameController.data();
		_dataPlayer+= ",";
		_dataPlayer+= player.data();
		// Unlike saveOneFile, the player file holds the game controller and player members at its
		// root, with no Game wrapper.
		_dataPlayer+="}";

		Debug.Log("PATH: " + _slotPlayer + _pathPlayer);

		GameController.instance.internalDataPlayer= _dataPlayer;
		_storage.save(_dataPlayer, _slotPlayer, _pathPlayer, completeSavedPlayer, OnSaveErrorPlayer);

	}

	private void completeSavedPlayer (string msg)
	{
		Debug.Log ("<color=white>Completo Guardado del Player</color>");
		if (_world)
		{
			_dataPlayer="{";
			
			_dataPlayer+= _world.data();
			_dataPlayer+="}";

			GameController.instance.internalDataTown= _dataPlayer;
			

			_storage.save(_dataPlayer, _slotTowm, _pathTown, completeSavedTown, OnSaveErrorTown);
		}else{
			// With no world in this scene, the town file is skipped and the save finishes
			// directly.
			GameController.instance.convertJson.savedAdvance (_completedSaveData);
		}
	}

	private void completeSavedTown (string msg)
	{
		Debug.Log ("<color=white>Completo Guardado del Town</color>");
		GameController.instance.convertJson.savedAdvance (_completedSaveData);

	}

	private void finishLoadTownAndSetData(string data)
	{

		bool useInfo= GlobalValues.getBool(ConstValues.USE_INFO_SAVED);

		// Non-empty data becomes the town node, and _continueInitWorld runs once and is cleared.
		// Empty data continues only when USE_INFO_SAVED is false; when it is true neither branch
		// runs, and the continuation is neither run nor cleared.
		if (data.Length > 0)
		{
			
			Debug.Log("<color=yellow>DataController.finishLoadTown</color>");

			_dataTown= data;

			_nodeTown= JSON.Parse(_dataTown);
			
			_continueInitWorld();
			_continueInitWorld= null;

			return;
		}else{

			if(!useInfo)
			{
				Debug.Log("Archivo de save no encontrado en el path " + _slotTowm + _pathTown);
				_continueInitWorld();
				_continueInitWorld= null;
				return;
			}
		}
	}

	public void SetLoadedInfoPlayer(string dataLoaded)
	{
		bool useInfo= GlobalValues.getBool(ConstValues.USE_INFO_SAVED);
		Debug.Log("<color=yellow>DataController --> SetLoadedInfoPlayer-> world: " + _world + " -- use_info: " + useInfo + "</color>");

		// With no town data for the current world, only numQuestLevel and skipStartTown are
		// restored, and only when arriving from Start with saved info. Otherwise the full player
		// and scene state is restored.
		if(_node==null) return;

		if(_world==null || _nodeTown==null || _nodeTown[_world.name]==null)
		{
			Debug.Log("<color=yellow>useInfo: " + useInfo + "</color>");
			if (useInfo && GameController.beforeScene == "Start")
			{
				GameController.numQuestLevel= _node["GameController"]["numQuestLevel"].AsInt;
				GameController.skipStartTown= _node["GameController"]["skipStartTown"].AsBool; 
				Debug.Log("<color=yellow>SetLoadedInfoPlayer.skipStartTown: " + GameController.skipStartTown + "</color>");
			}
			return;
		}

		if(!useInfo) return;

		Debug.Log("<color=yellow>DataController --> BeforeScene: " + (string)_node["GameController"]["beforeScene"] +  "</color>");

		GameController.currentScene = (string)_node["GameController"]["currentScene"];
		GameController.worldTown = (string)_node["GameController"]["lastTown"];

		Debug.Log("GameController.beforeScene: " + GameController.beforeScene);
		// beforeScene is taken from the save only when the game arrived from Start; any other
		// value is kept.
		if (GameController.beforeScene=="Start") GameController.beforeScene= (string)_node["GameController"]["beforeScene"];

		

		player = GameController.instance.playerComponent;

		// Physics and animation are switched on before the saved health and position are applied.
		player.rigibody.bodyType = RigidbodyType2D.Dynamic;
		player.activeAnimator(true);

		Debug.Log("player loaded: " + player);
		
		player.health = _node["Player"]["health"].AsInt;
		player.transform.position= new Vector3(_node["Player"]["positionX"].AsFloat,
											   _node["Player"]["positionY"].AsFloat,
											   _node["Player"]["positionZ"].AsFloat);

		GlobalValues.set(ConstValues.CAN_SHOW_QUEST, _node["Player"]["canShowQuest"].AsBool);

		Debug.Log("<color=white>Gamecontroller Loaded Finished skipStartTown: " + GameController.skipStartTown + "</color>");

	}

	private void fillQuestList(bool useInfo) {

		// Rebuilds QuestController.listQuest from scratch, taking quests from room NPCs and world
		// items that are neither INACTIVED nor LOCKED, then overlays saved JSON state by id.
		Debug.Log("<color=yellow>DataController.loadAndProcessinfoQuest: " + useInfo + "</color>");

		ConverterJson converterJSon= GameController.instance.convertJson;

		QuestController questController= QuestController.instance();
		

		List<QuestJson> listJson = converterJSon.getAllQuestForScene(useInfo);
		Debug.Log("<color=cyan>DataController.loadAndProccessInfoQuest 2: " + listJson + " </color>");

		// Clearing first means quests from an earlier scene do not remain.
		questController.listQuest.Clear();

		Room1[] rooms = _world.getRooms();

		foreach (Room1 room in rooms) {
			TownNPC[] townNPCs = room.getTownNPC();

			foreach (TownNPC npc in townNPCs) {
				if (npc.conversationController != null && npc.conversationController._listConversation != null) {
					foreach (ConversationInfo convInfo in npc.conversationController._listConversation) {
						Quest quest = convInfo._optionalQuestOk;
						if (quest != null && quest.state != Quest.QuestState.INACTIVED && quest.state != Quest.QuestState.LOCKED) {
							questController.listQuest.Add(quest);
						}
					}
				}
			}

		}

			// Runs after the room loop, so world items are added only once.
			TownNPC[] items = _world.getItemsWorld();
			// A null world-item array skips this block.
			if(items != null)
			foreach (TownNPC item in items) {
				if (item.conversationController != null && item.conversationController._listConversation != null) {
					foreach (ConversationInfo convInfo in item.conversationController._listConversation) {
						Quest quest = convInfo._optionalQuestOk;

						if (quest != null && quest.state != Quest.QuestState.INACTIVED && quest.state != Quest.QuestState.LOCKED) {
							questController.listQuest.Add(quest);
						}

						
					}
				}
			}

		// fill quest with json information
		if (listJson == null) {
			// Without saved quest data, quests keep their scene-defined states.
			return;
		}

		for (int i = 0; i < questController.listQuest.Count; i++) {
			// E.g. a quest with id 7 takes the first saved entry whose id is "7"; quests with no
			// entry are left as they are.
			QuestJson json = listJson.Find(x => x.id == questController.listQuest[i].id.ToString());

			if (json == null) {
				continue;
			}

			QuestController.instance().listQuest[i].infoQuest = json;

			// Enum.Parse accepts either a member name or its numeric value as text.
			QuestController.instance().listQuest[i].state = (Quest.QuestState)System.Enum.Parse(typeof(Quest.QuestState), json.state); // estado del json

			for (int j = 0; j < QuestController.instance().listQuest[i].listObj.Count; j++) {
				// Objectives are matched by id; those missing from the saved data keep their
				// current state and visibility.
				QuestObjetivesJson jsonObjetive = json.objectives.Find(x => x.id == questController.listQuest[i].listObj[j].id);

				if (jsonObjetive == null) {
					continue;
				}

				QuestController.instance().listQuest[i].listObj[j].objetivesJson = jsonObjetive;
				QuestController.instance().listQuest[i].listObj[j].isInvisible = jsonObjetive.isInvisible;

				QuestController.instance().listQuest[i].listObj[j].state = (Quest.QuestState)System.Enum.Parse(typeof(Quest.QuestState), jsonObjetive.stateObj);
			}

		}

	}
}
}
