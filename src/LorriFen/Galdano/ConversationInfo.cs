/*
 * Inspector-editable entry in a ConversationController's list, holding a conversation id in name,
 * a loop flag and two optional quests. init resolves the name to a parsed Conversation. data
 * writes the entry and its OK quest as a JSON member fragment.
 */
using System;
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    [Serializable]
    public class ConversationInfo
    {
        /// <summary>
        /// Must match an id in the language's conversation file, or init throws when it looks the
        /// id up.
        /// </summary>
        [SerializeField] public string name;
        public bool isLoop;
        Event _completed;
        public Quest _optionalQuestOk;
        public Quest _optionalQuestNot;
        private Conversation _conversation;

        /// <summary>
        /// Builds and parses a fresh ConversationData on every call, then keeps only the
        /// conversation whose id equals name.
        /// </summary>
        public void init()
        {
            ConversationData data = new ConversationData();
            data.init();
            _conversation = data.findConversation(name);
        }

        public Conversation conversation
        {
            get
            {
                return _conversation;
            }

        }

        /// <summary>
        /// Writes the fragment name: { isLoop, optionalQuestOk: {...} }. For example, name a and
        /// isLoop true begin the output with "a": { "isLoop": true. isInvisible is always written
        /// as false. With one objective its data is wrapped in braces; with several, the objectives
        /// are joined by commas inside one brace pair. With none, the objectives key is left out.
        /// The closing "}}" ends the quest object and then the entry.
        /// </summary>
        public string data()
        {
            string json = string.Format("\"{0}\": {{ \"isLoop\": {1}, \"optionalQuestOk\": {{\"id\": {2}, \"name\": \"{3}\", \"state\": \"{4}\", \"isInvisible\": {5}", name, isLoop.ToString().ToLower(), _optionalQuestOk.id, _optionalQuestOk.name, _optionalQuestOk.state, false.ToString().ToLower());

            if (_optionalQuestOk.listObj.Count == 1)
            {
                json += ",";
                json += string.Format("\"objectives\": {{{0}}} ", _optionalQuestOk.listObj[0].data());
            }

            if (_optionalQuestOk.listObj.Count > 1)
            {
                json += ",";
                json += string.Format("\"objectives\": {{{0} ", _optionalQuestOk.listObj[0].data());

                for (int i = 1; i < _optionalQuestOk.listObj.Count; i++)
                {
                    json += ",";
                    json += _optionalQuestOk.listObj[i].data();
                }

                json += "}";
            }

            json += "}}";

            return json;
        }

    }
}
