/*
 * Loads the conversation file for the game's current language from Resources and parses it with
 * SimpleJSON. It builds one Conversation per entry of the convert array, keyed by its id, each
 * holding a list of Dialog objects. Each dialog gets an Emisor with exactly two Options read from
 * option1 and option2. Callers create an instance, call init once, then look conversations up by
 * id.
 */
using System.Collections.Generic;
using SimpleJSON;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class ConversationData
    {
        private bool _wasInit;
        private Camera _camera;
        private TextAsset _file;
        private Camera _secondCamera;
        private GameObject _conversationInterfaz;
        private Conversation _currentConversation;
        private GameObject _prefabInterfazConversation;
        private ConversationInterface _componetInterface;

        private TextAsset file;
        private JSONNode node;
        private string selectIdiom = "English";

        private Dictionary<string , Conversation> _conversationDictionary;

        public ConversationData()
        {
            _conversationDictionary = new Dictionary<string , Conversation>();
        }

        /// <summary>
        /// For a language value X, the asset path is JSON/Location/X/conversations_X. Calling init
        /// twice on one instance adds the same ids again, and Dictionary.Add throws
        /// ArgumentException for a duplicate id.
        /// </summary>
        public void init ()
        {
            GameController gameController = GameController.instance;
            string newLocale = gameController.currentLanguage.ToString();
            file = Resources.Load("JSON/Location/"+newLocale+"/conversations_"+newLocale) as TextAsset;
            if (file == null)
            {
                Debug.LogError("No encontro el json de conversaciones");
            }
            node = JSON.Parse(file.text);
            for (int i =0;i< node["convert"].Count; i++)
            {
                Conversation conversation = new Conversation();
                string idConverstation = node["convert"][i]["id"];
                _conversationDictionary.Add(idConverstation , conversation);
                List<Dialog> dialogList = new List<Dialog>();
                // Each dialog is added to the list before its fields are filled; the list holds
                // references, so later assignments still show up in it.
                for (int k = 0; k < node["convert"][i]["dialogos"].Count; k++)
                {
                    Dialog dialog = new Dialog();
                    dialogList.Add(dialog);
                    dialog.type = node["convert"][i]["dialogos"][k]["type"];
                    dialog.urlReceptor = node["convert"][i]["dialogos"][k]["receptor"];
										dialog.message = node["convert"][i]["dialogos"][k]["message"];	
                    dialog.idDialog = node["convert"][i]["dialogos"][k]["idDialog"];
                    dialog.award = node["convert"][i]["dialogos"][k]["award"];
                    Emisor emisor = new Emisor();
                    emisor.typeOfEmisor = node["convert"][i]["dialogos"][k]["emisor"]["type"];
                    emisor.urlEmisor = node["convert"][i]["dialogos"][k]["emisor"]["URL"];

                    Options optionNumber1 = new Options();
                    optionNumber1.RTA = node["convert"][i]["dialogos"][k]["emisor"]["option1"]["RTA"];
                    optionNumber1.menssage = node["convert"][i]["dialogos"][k]["emisor"]["option1"]["msg"];
                    optionNumber1.idNextDialog = node["convert"][i]["dialogos"][k]["emisor"]["option1"]["idSigDialog"];
                    emisor.OptionNumber1 = optionNumber1;

                    Options optionNumber2 = new Options();
                    optionNumber2.RTA = node["convert"][i]["dialogos"][k]["emisor"]["option2"]["RTA"];
                    optionNumber2.menssage = node["convert"][i]["dialogos"][k]["emisor"]["option2"]["msg"];
                    optionNumber2.idNextDialog = node["convert"][i]["dialogos"][k]["emisor"]["option2"]["idSigDialog"];
                    emisor.OptionNumber2 = optionNumber2;
                    // Dialog.init receives the emitter only after both options are attached to it.
                    dialog.init(emisor);
                }
                conversation.dialogList = dialogList;
            }
        }

        /// <summary>
        /// Returns a new list, so callers can change it without touching the dictionary. The order
        /// follows dictionary enumeration, not the file.
        /// </summary>
        public List<Conversation> getListConversations ()
        {
            List<Conversation> temListConver = new List<Conversation>();
            foreach (KeyValuePair<string,Conversation> pair in _conversationDictionary)
            {
                temListConver.Add(pair.Value);
            }

            return temListConver;
        }

        /// <summary>
        /// Uses the dictionary indexer, so an id that is not in the file throws
        /// KeyNotFoundException. The conversation is also remembered in _currentConversation.
        /// </summary>
        public Conversation findConversation(string idConversation)
        {
            _currentConversation = _conversationDictionary[idConversation];
            return _conversationDictionary[idConversation];
        }
    }
}
