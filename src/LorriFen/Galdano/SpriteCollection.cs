using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    [System.Serializable]
    public class AtlasStruct
    {
        public string name;
        public Sprite spriteAtlas;

        void Start()
        {
        }
    }

    /// <summary>
    /// esta clase es un singleton que se llama en cada escena necesaria para instanciar
    /// </summary>
    public class SpriteCollection : MonoBehaviour
    {

        /// <summary>
        /// lista de informaciones del nombrer del atlas 
        /// </summary>
        public List<Sprite> atlasList;

        /// <summary>
        /// Names are trimmed of surrounding whitespace on both sides before comparing. Returns null
        /// when no sprite matches.
        /// </summary>
        public Sprite find(string name)
        {
            return atlasList.Find(delegate (Sprite item)
            {
                return item.name.Trim().Equals(name.Trim());

            });

        }

        void Awake()
        {

            // The whole GameObject is kept across scene loads.
            DontDestroyOnLoad(this.gameObject);
        }

    }
}
