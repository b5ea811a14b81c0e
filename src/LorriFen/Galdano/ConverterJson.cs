/*
 * Loads quest progress and settings from a JSON save, turns them into QuestScene, QuestJson and
 * QuestObjetivesJson objects, and writes them back as JSON text. A caller gets the shared
 * instance, calls init with a storage backend, then loadOneFile. The load path fills
 * currentQuestSceneList through getAllQuest and selectAllQuestScene, applies audio and input
 * settings, and then fires the completion callback. Scenes later pick their quests with
 * getAllQuestForScene, which also sets currentQuestList for updateInfoQuest. savedAdvance
 * serializes the list through each class's ToString and hands the text to storage, while dataJson
 * builds the same text without saving it.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using SimpleJSON;
using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Quest to Json
    /// </summary>
    public class ConverterJson
    {
        /// <summary>
        /// jsonSlot and jsonFile are the slot and file that savedAdvance passes to storage.save.
        /// </summary>
        public static string jsonFile = "dataQuest.json";
        public static string jsonSlot = "slotJson";
        /// <summary>
        /// slotName and fileName are the slot and file that loadOneFile reads and deleteCorrupted
        /// removes.
        /// </summary>
        public static string slotName = "Haimrik";
        public static string fileName = "HaimrikData.json";
        /// <summary>
        /// The shared instance is created lazily; padlock makes the null check and the creation in
        /// instance() one step across threads.
        /// </summary>
        private static ConverterJson singletonInstance = null;
        private static readonly object padlock = new object();

        /// <summary>
        /// Scratch fields that getAllQuest overwrites for each title and description it reads;
        /// after a load they hold only the last values.
        /// </summary>
        private string titleTemp;
        private string descripTemp;
        private string descripObjTemp;

        private ControllerJson _controllerJson;
        /// <summary>
        /// Parsed scenes keyed by a language code; getAllQuest rebuilds it with one key per call,
        /// and selectAllQuestScene reads the "EN" entry.
        /// </summary>
        private Dictionary<string, List<QuestScene>> _dicQuestJson;
        /// <summary>
        /// Scenes from the last load in file order; both save methods serialize this list, so a
        /// load must fill it before they run.
        /// </summary>
        public List<QuestScene> currentQuestSceneList;
        /// <summary>
        /// The same list object as the quests of the scene last matched by getAllQuestForScene, so
        /// changes made through updateInfoQuest reach the next save.
        /// </summary>
        public List<QuestJson> currentQuestList;
        public int amountQuestCleared;
        private int _indexScene;

        /// <summary>
        /// Stored by loadOneFile and fired when the load path ends, whether the data came from
        /// memory, from storage or from the bundled resource.
        /// </summary>
        private Action _loadCompleted;
        public bool initialized;
        private StorageBase _storage;
        private Action _saveCompleted;

        private Action _completeDeleted;
        private string tempData;

        /// <summary>
        /// singleton
        /// </summary>
        public ConverterJson()
        {
        }

        /// <summary>
        /// instance
        /// </summary>
        public static ConverterJson instance()
        {
            lock (padlock)
            {
                if (singletonInstance == null)
                {
                    singletonInstance = new ConverterJson();
                }
                return singletonInstance;
            }
        }

        /// <summary>
        /// init
        /// </summary>
        public void init(ref StorageBase storage)
        {
            // Must run before loadOneFile reads from storage and before savedAdvance writes, since
            // both use _storage.
            Debug.Log("<color=yellow>ConverterJson.Init: " + storage + "</color>");
            _storage = storage;
            _dicQuestJson = new Dictionary<string, List<QuestScene>>();
        }


        public void loadOneFile(Action completedJson)
        {
            Debug.Log("loadOneFile");
            _loadCompleted = completedJson;

            if (_dicQuestJson == null)
            {
                _dicQuestJson = new Dictionary<string, List<QuestScene>>();
            }

            // Data already held by GameController takes priority: it is parsed at once and storage
            // is not read.
            if (GameController.instance.internalNodeJson != null)
            {
                Debug.Log("<color=lime>Load Internal Json</color>");
                newLoadJsonNode(GameController.instance.internalNodeJson, GameController.instance.internalNodeSettings);
                return;
            }

            // Storage reports back through one of two callbacks: newCompletedLoad with the file
            // text, or newLoadError.
            _storage.load(slotName, fileName, newCompletedLoad, newLoadError);
        }


        private void newCompletedLoad(string data)
        {
            Debug.Log("newCompletedLoad");
            // An empty string means there is no save; finishedDelete also passes an empty string,
            // so a deleted save falls back to the bundled defaults.
            if (data.Length > 0)
            {
                // A save wraps the quest data under "Json" and the settings under "Settings"; the
                // whole tree is kept in DataController.completeNode.
                JSONNode node = JSONNode.Parse(data);
                DataController.completeNode = node;
                newLoadJsonNode(
                    node["Json"],
                    node["Settings"]
                );
            }
            else
            {
                Debug.Log("<color=lime>File no encontrado</color>");
                // Fallback to the bundled Resources asset JSON/Quest, whose single root holds both
                // the quests and the settings, so the same node is passed twice.
                TextAsset file = Resources.Load<TextAsset>("JSON/Quest");
                var data2 = file.text;
                if (data2 != null)
                {
                    var result = JSON.Parse(data2);

                    newLoadJsonNode(
                        result,
                        result
                    );
                }
                else
                {
                    // Even with no data the completion callback fires, so the caller is not left
                    // waiting.
                    Debug.LogError("Convertjson.loadJson --> No se encontro informacion en JSON/Quest");
                    if (_loadCompleted != null)
                    {
                        _loadCompleted();
                    }
                }
            }
        }

        /// <summary>
        /// Read failures start a chain: the broken-save dialog appears, its confirmation calls
        /// deleteCorrupted, the delete ends in finishedDelete, and that reloads the bundled
        /// defaults.
        /// </summary>
        private void newLoadError(string msg)
        {
            Debug.Log("Convertjson.newLoadError: " + msg);
            (_storage as PS4Storage).showSavedBrokenDialog(
                (string)GameController.locationExtraNode["Messages"]["savedBroken"],
                deleteCorrupted
            );
        }

        private void deleteCorrupted(string msg)
        {
            Debug.Log("Convertjson.deleteCorrupted: " + msg);
            _storage.delete(slotName, fileName, finishedDelete);
        }

        private void finishedDelete(string msg)
        {
            Debug.Log("Convertjson.finishedDelete: " + msg);
            newCompletedLoad(string.Empty);
        }

        /// <summary>
        /// Order matters: getAllQuest fills the dictionary, selectAllQuestScene copies its "EN"
        /// list into currentQuestSceneList, and settings are applied before the callback runs.
        /// </summary>
        public void newLoadJsonNode(JSONNode nodeJson, JSONNode nodeSettings)
        {
            getAllQuest(nodeJson, "EN");
            selectAllQuestScene();
            setSound(nodeSettings);

            if (_loadCompleted != null)
            {
                _loadCompleted();
            }
        }

        /// <summary>
        /// Rebuilds currentQuestSceneList from the bundled asset only, dropping any loaded
        /// progress; settings and the load callback are not touched.
        /// </summary>
        private void loadQuestFromResource()
        {
            TextAsset file = Resources.Load<TextAsset>("JSON/Quest");
            var data = file.text;
            if (data != null)
            {
                Debug.Log("<color=lime>loadQuestFromResource 2</color>");
                var result = JSON.Parse(data);
                getAllQuest(result, "EN");
                selectAllQuestScene();
            }
            else
            {
                Debug.LogError("Convertjson.loadQuestFromResource --> No se encontro informacion en JSON/Quest");
            }
        }

        /// <summary>
        /// Finds the scene whose numeric SceneId equals the active scene's build index; for
        /// example, build index 4 with scenes 2 and 4 yields the second scene's quests. With
        /// useInfo false the list is first reloaded from the bundled asset, so saved progress is
        /// ignored. Returns null when no scene matches, and currentQuestList then keeps its
        /// previous value.
        /// </summary>
        public List<QuestJson> getAllQuestForScene(bool useInfo)
        {
            Debug.Log("ConvertJson.getAllQuestForScene: " + currentQuestSceneList);
            int index = UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex;
            if (!useInfo)
            {
                loadQuestFromResource();
            }
            Debug.Log("ConvertJson.getAllQuestForScene: " + currentQuestSceneList);
            foreach (var item in currentQuestSceneList)
            {
                if (item.id == index)
                {
                    currentQuestList = item.quests;
                    return currentQuestList;
                }
            }

            return null;
        }

        private void loadedJson(string data)
        {
            tempData = data;
            var result = JSON.Parse(tempData);
            getAllQuest(result, "EN");
            selectAllQuestScene();
            setSound(result);
            if (_loadCompleted != null)
            {
                _loadCompleted();
            }
        }

        private void loadError(string msg)
        {
            Debug.Log("Convertjson.loadError: " + msg);
            tempData = msg;
        }

        /// <summary>
        /// Copies volumes, levels and the inverted-Y flag from the node into SoundController and
        /// GameController; dataJson and savedAdvance write the same keys back.
        /// </summary>
        private void setSound(JSONNode node)
        {
            Debug.Log("<color=lime>Load Settings</color>");
            SoundController.Instance.volMusic = node["MusicVol"].AsFloat;
            SoundController.Instance.volEffect = node["EffectVol"].AsFloat;
            SoundController.Instance.musicLevel = node["MusicLevel"].AsInt;
            SoundController.Instance.effectLevel = node["EffectLevel"].AsInt;
            GameController.instance.axisInverted = node["InvertY"].AsBool;
            Debug.Log("Vol Music " + SoundController.Instance.volMusic);
            Debug.Log("Vol Effect " + SoundController.Instance.volEffect);
            Debug.Log("Music Level " + SoundController.Instance.musicLevel);
            Debug.Log("Effect Level " + SoundController.Instance.effectLevel);
        }

        /// <summary>
        /// load json and convert to json to data register
        /// </summary>
        private void getAllQuest(JSONNode node, string keyDic)
        {
            // The dictionary is rebuilt on every call, so only the most recently parsed tree is
            // kept; LastTown and CurrentScene go into GlobalValues first.
            _dicQuestJson = new Dictionary<string, List<QuestScene>>();
            List<QuestScene> listScene = new List<QuestScene>();

            _dicQuestJson.Clear();
            GlobalValues.set(ConstValues.LAST_TOWN, node["LastTown"].AsInt);
            GlobalValues.set(ConstValues.CURRENT_SCENE, node["CurrentScene"].AsInt);
            Debug.Log("ConvertJson.getAllQuest --> Current Scene: " + node["CurrentScene"].AsInt);
            // Each entry of "Quests" becomes one QuestScene, its "SceneQuest" array becomes
            // QuestJson items, and each quest's "objectives" array becomes QuestObjetivesJson
            // items.
            for (int j = 0; j < node["Quests"].Count; j++)
            {
                List<QuestJson> listQuest = new List<QuestJson>();

                QuestScene questScene = new QuestScene();
                questScene.idScene = (string)node["Quests"][j]["SceneId"];
                questScene.name = node["Quests"][j]["SceneName"].ToString();
                questScene.isOpened = node["Quests"][j]["GlobalSceneState"].AsBool;
                JSONArray jsonQuest = node["Quests"][j]["SceneQuest"].AsArray;
                for (int i = 0; i < jsonQuest.Count; i++)
                {
                    QuestJson quest = new QuestJson();

                    // The quest id packs id, state and order into one underscore string. ToString
                    // on a SimpleJSON string keeps its quotes, which getArrayProcessed trims.
                    // Example: "7_2_1" gives id 7, state 2 and order 1.
                    processQuestId(
                        jsonQuest[i]["id"].ToString(),
                        ref quest.id,
                        ref quest.state,
                        ref quest.order
                    );
                    titleTemp = (string)jsonQuest[i]["title"];
                    quest.title = titleTemp;
                    descripTemp = (string)jsonQuest[i]["description"];
                    quest.description = descripTemp;
                    quest.isInvisible = jsonQuest[i]["isInvisible"].AsBool;
                    quest.objectives = new List<QuestObjetivesJson>();
                    for (int k = 0; k < jsonQuest[i]["objectives"].Count; k++)
                    {
                        QuestObjetivesJson objetive = new QuestObjetivesJson();

                        // Objective ids pack id and state the same way; for example, "3_0" gives
                        // idObj 3 and stateObj 0.
                        processObjectiveId(
                            (string)jsonQuest[i]["objectives"][k]["idObj"],
                            ref objetive.idObj,
                            ref objetive.stateObj
                        );
                        descripObjTemp = (string)jsonQuest[i]["objectives"][k]["descriptionObj"];
                        objetive.descriptionObj = descripObjTemp;
                        objetive.isInvisible = jsonQuest[i]["objectives"][k]["isInvisible"].AsBool;
                        objetive.returnItem = jsonQuest[i]["objectives"][k]["returnItem"].AsBool;
                        // spriteName is read only for objectives that return an item; otherwise it
                        // stays null.
                        if (objetive.returnItem)
                        {
                            objetive.spriteName = (string)jsonQuest[i]["objectives"][k]["spriteName"];
                        }

                        quest.objectives.Add(objetive);
                    }
                    listQuest.Add(quest);
                }
                questScene.quests = listQuest;
                listScene.Add(questScene);
            }

            _dicQuestJson.Add(keyDic, listScene);
        }

        /// <summary>
        /// Logs, for each scene, whether all of its quests are cleared, then each quest's id, state
        /// and visibility.
        /// </summary>
        public void printData()
        {
            foreach (QuestScene item in currentQuestSceneList)
            {
                Debug.Log("<color=yellow>PrintData Quest Scene Id: " + item.state + "</color>");

                foreach (QuestJson j in item.quests)
                {
                    Debug.Log("<color=yellow>PrintData Quest Id: " + j.id + "</color>");
                    Debug.Log("<color=yellow>PrintData Quest State: " + j.state + "</color>");
                    Debug.Log("<color=yellow>PrintData Quest Invisible: " + j.isInvisible + "</color>");
                }
            }
        }

        /// <summary>
        /// Builds the text that savedAdvance writes, without saving it. Scenes are joined with
        /// commas and no trailing comma. LAST_TOWN moves to the current build index only when the
        /// game is in a town and a town above 0 was recorded before.
        /// </summary>
        public string dataJson()
        {
            string dataS = string.Empty;

            for (int i = 0; i < currentQuestSceneList.Count; i++)
            {
                if (i == currentQuestSceneList.Count - 1)
                {
                    dataS += currentQuestSceneList[i].ToString();
                }
                else
                {
                    dataS += (currentQuestSceneList[i].ToString() + ",");
                }
            }

            if (
                GameController.instance.isTown &&
                GlobalValues.getInt(ConstValues.LAST_TOWN) > 0
            )
            {
                GlobalValues.set(ConstValues.LAST_TOWN, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            }

            // Numbers go in through String.Format with the invariant culture, so volumes always
            // use a dot as decimal separator.
            string jsonStruct = "{" + String.Format(CultureInfo.InvariantCulture, " \"CurrentScene\":{2}, \"LastTown\":{1}, \"MusicVol\":{3}, \"EffectVol\":{4}, \"MusicLevel\": {5}, \"EffectLevel\": {6}, \"InvertY\": {7}, \"Quests\": [{0}]", dataS, GlobalValues.getInt(ConstValues.LAST_TOWN), GlobalValues.getInt(ConstValues.CURRENT_SCENE), SoundController.Instance.volMusic, SoundController.Instance.volEffect, SoundController.Instance.musicLevel, SoundController.Instance.effectLevel, GameController.instance.axisInverted.ToString().ToLower()) + "}";
            Debug.Log("jsonStruct");
            Debug.Log(jsonStruct);
            return jsonStruct;
        }

        /// <summary>
        /// Serializes the same way as dataJson, keeps a copy in GameController.internalDataJson,
        /// then writes it to storage; completeSave runs later from onSaved.
        /// </summary>
        public void savedAdvance(Action completeSave)
        {
            _saveCompleted = completeSave;
            Debug.Log("<color=white>SavedAdvance: </color>" + GlobalValues.get(ConstValues.LAST_TOWN));

            string dataS = string.Empty;
            for (int i = 0; i < currentQuestSceneList.Count; i++)
            {
                if (i == currentQuestSceneList.Count - 1)
                {
                    dataS += currentQuestSceneList[i].ToString();
                }
                else
                {
                    dataS += (currentQuestSceneList[i].ToString() + ",");
                }
            }

            if (
                GameController.instance.isTown &&
                GlobalValues.getInt(ConstValues.LAST_TOWN) > 0
            )
            {
                GlobalValues.set(ConstValues.LAST_TOWN, UnityEngine.SceneManagement.SceneManager.GetActiveScene().buildIndex);
            }

            // The placeholders do not follow key order: {0} is the joined scenes, {1} LAST_TOWN,
            // {2} CURRENT_SCENE, {3} to {6} the volumes and levels, and {7} the lower-cased
            // inverted-Y flag. These keys must match the ones getAllQuest and setSound read.
            string jsonStruct = "{" + String.Format(CultureInfo.InvariantCulture, " \"CurrentScene\":{2}, \"LastTown\":{1}, \"MusicVol\":{3}, \"EffectVol\":{4}, \"MusicLevel\": {5}, \"EffectLevel\": {6}, \"InvertY\": {7}, \"Quests\": [{0}]", dataS, GlobalValues.getInt(ConstValues.LAST_TOWN), GlobalValues.getInt(ConstValues.CURRENT_SCENE), SoundController.Instance.volMusic, SoundController.Instance.volEffect, SoundController.Instance.musicLevel, SoundController.Instance.effectLevel, GameController.instance.axisInverted.ToString().ToLower()) + "}";
            GameController.instance.internalDataJson = jsonStruct;
            _storage.save(jsonStruct, jsonSlot, jsonFile,onSaved, onSavedError);
        }

        private void onSaved(string msg)
        {
            // Records that saved progress exists before calling back.
            GlobalValues.set(ConstValues.USE_INFO_SAVED, true);
            if (_saveCompleted != null)
            {
                _saveCompleted();
            }
        }

        /// <summary>
        /// A failed save is logged and then handled like a success, so USE_INFO_SAVED is set and
        /// the callback still runs.
        /// </summary>
        private void onSavedError(string msg)
        {
            Debug.Log("<color=red>onSavedErrorJson: " + msg + "</color>");
            onSaved(msg);
        }

        /// <summary>
        /// Replaces each entry of currentQuestList whose id equals q.id with q; getAllQuestForScene
        /// must have set currentQuestList first.
        /// </summary>
        public void updateInfoQuest(QuestJson q)
        {
            for (int i = 0; i < currentQuestList.Count; i++)
            {
                if (currentQuestList[i].id == q.id)
                    currentQuestList[i] = q;
            }

            foreach (QuestJson item in currentQuestList)
            {
                if (item.id == q.id)
                {
                    foreach (QuestObjetivesJson o in item.objectives)
                    {
                    }
                }
            }
        }

        /// <summary>
        /// Takes the "EN" list; if there is none, currentQuestSceneList keeps its old value.
        /// </summary>
        private void selectAllQuestScene()
        {
            foreach (KeyValuePair<string, List<QuestScene>> item in _dicQuestJson)
            {
                if (item.Key == "EN")
                {
                    currentQuestSceneList = item.Value;
                    break;
                }
            }
        }

        /// <summary>
        /// Expects at least three underscore-separated parts, since fewer makes result[2] throw
        /// IndexOutOfRangeException; any extra parts are ignored.
        /// </summary>
        private void processQuestId(string data, ref string id, ref string state, ref string order)
        {
            var result = getArrayProcessed(data);
            id = result[0];
            state = result[1];
            order = result[2];
        }

        private void deletedFile(string msg)
        {
            if (_completeDeleted != null)
            {
                _completeDeleted();
            }
        }

        /// <summary>
        /// Needs at least two parts; any more are ignored.
        /// </summary>
        private void processObjectiveId(string data, ref string id, ref string state)
        {
            var result = getArrayProcessed(data);
            id = result[0];
            state = result[1];
        }

        /// <summary>
        /// Double quotes are trimmed only at the ends; the rest is split on every underscore, so
        /// "a_b_c" gives three parts.
        /// </summary>
        private string[] getArrayProcessed(string data)
        {
            char charS = '_';

            //Trim quotes at the left and rigth
            data = data.Trim(new Char[1] { '"' });
            return data.Split(charS);
        }

        /// <summary>
        /// Drops the shared instance so the next instance() call creates a new, uninitialized one;
        /// references already held keep the old object.
        /// </summary>
        public void finalice()
        {
            singletonInstance = null;
            initialized = false;
        }
    }


    /// <summary>
    /// Quest Json Class
    /// </summary>
    public class QuestJson
    {
        /// <summary>
        /// Bool to show questObj
        /// </summary>
        public bool isInvisible = true;

        /// <summary>
        /// id, state and order come from the packed quest id, and ToString joins them back in that
        /// order.
        /// </summary>
        public string id;
        public string order;
        /// <summary>
        /// title quest
        /// </summary>
        public string title;
        /// <summary>
        /// string quest
        /// </summary>
        public string state;

        /// <summary>
        /// string scene
        /// </summary>
        public string scene;

        /// <summary>
        /// desc quest
        /// </summary>
        public string description;

        /// <summary>
        /// list objetives
        /// </summary>
        public List<QuestObjetivesJson> objectives;

        /// <summary>
        /// to int state
        /// </summary>
        public Quest.QuestState stateInt
        {
            get
            {
                // state holds number text such as "2"; Enum.Parse accepts numeric text and maps it
                // to that QuestState value, but throws on null or empty text.
                Quest.QuestState parsedState = (Quest.QuestState)Enum.Parse(typeof(Quest.QuestState), state);
                return parsedState;
            }
        }

        /// <summary>
        /// Objectives are joined with commas inside brackets, so an empty list gives [], but
        /// objectives must not be null.
        /// </summary>
        public override string ToString()
        {
            string dataS = string.Empty;

            int count = 0;
            foreach (var item in objectives)
            {
                if (count == objectives.Count - 1)
                {
                    dataS += item.ToString();
                }
                else
                {
                    dataS += (item.ToString() + ",");
                }
                count++;
            }

            dataS = '[' + dataS + ']';

            // id, state and order are joined back into one underscore string, the reverse of
            // processQuestId; quotes and backslashes in a title or description are escaped.
            string jsonStruct = "{" + String.Format("\"id\": \"{0}\", \"isInvisible\": {1}, \"title\": \"{2}\", \"description\": \"{3}\", \"objectives\": {4}", id + "_" + state + "_" + order, isInvisible.ToString().ToLower(), escapeText(title), escapeText(description), dataS) + "}";

            return jsonStruct;
        }

        /// <summary>
        /// Backslashes are escaped before quotes, so the backslash added for a quote is not doubled
        /// again; for example, a"b becomes a\"b, and null passes through unchanged.
        /// </summary>
        internal static string escapeText(string s)
        {
            if (s == null)
            {
                return s;
            }
            return s.Replace("\\", "\\\\").Replace("\"", "\\\"");
        }
    }


    /// <summary>
    /// Quest Objetives Json class
    /// </summary>
    public class QuestObjetivesJson
    {
        /// <summary>
        /// id obj
        /// </summary>
        public string idObj;

        /// <summary>
        /// state oj
        /// </summary>
        public string stateObj;

        /// <summary>
        /// bool to print
        /// </summary>
        public bool isInvisible;

        /// <summary>
        /// desc obj
        /// </summary>
        public string descriptionObj;

        /// <summary>
        /// bool to devuelta reward
        /// </summary>
        public bool returnItem;

        /// <summary>
        /// string to name texture
        /// </summary>
        public string spriteName;

        /// <summary>
        /// to int
        /// </summary>
        public int id
        {
            // int.TryParse writes 0 into outLevel when idObj is not a number, so the result in
            // that case is 0, not -1.
            get
            {
                int outLevel = -1;
                int.TryParse(idObj, out outLevel);
                return outLevel;
            }
        }

        public override string ToString()
        {
            // isInvisible and returnItem are written as quoted text "true" or "false", unlike
            // QuestJson, which writes bare booleans.
            string jsonStruct = "{" + String.Format("\"idObj\": \"{0}\", \"descriptionObj\": \"{1}\", \"isInvisible\": \"{2}\" , \"returnItem\": \"{3}\", \"spriteName\": \"{4}\"", idObj + "_" + stateObj, QuestJson.escapeText(descriptionObj), isInvisible.ToString().ToLower(), returnItem.ToString().ToLower(), spriteName) + "}";

            return jsonStruct;
        }
    }


    public class QuestScene
    {
        public string idScene;
        public string name;
        public bool isOpened;
        public List<QuestJson> quests;

        /// <summary>
        /// True when every quest's state equals CLEARED written as a number; an empty quest list
        /// also counts as true.
        /// </summary>
        public bool state
        {
            get
            {
                return quests.TrueForAll(q => q.state == ((int)Quest.QuestState.CLEARED).ToString());
            }
        }

        /// <summary>
        /// As with objectives, TryParse leaves 0 here when idScene is not a number.
        /// </summary>
        public int id
        {
            get
            {
                int outLevel = -1;
                int.TryParse(idScene, out outLevel);
                return outLevel;
            }
        }

        /// <summary>
        /// Serializing has a side effect: a scene whose quests are all cleared is marked opened and
        /// stays opened.
        /// </summary>
        public override string ToString()
        {
            string dataS = string.Empty;

            for (int i = 0; i < quests.Count; i++)
            {
                if (i == quests.Count - 1)
                {
                    dataS += quests[i].ToString();
                }
                else
                {
                    dataS += (quests[i].ToString() + ",");
                }

            }

            if (!isOpened && state)
            {
                isOpened = state;
            }

            // SceneId is written without quotes, so idScene must be numeric text for the output to
            // parse; GlobalSceneState carries isOpened and SceneState the all-cleared flag.
            string jsonStruct =
                "{" + String.Format("\"SceneId\": {0}, \"GlobalSceneState\": {3}, \"SceneState\": {1}, \"SceneName\": \"TownAct_1_0\", \"SceneQuest\": [{2}]", idScene, state.ToString().ToLower(), dataS, isOpened.ToString().ToLower()) + "}";

            return jsonStruct;
        }

        
    }
}
