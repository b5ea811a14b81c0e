/*
 * Replaces child SpriteRenderer sprites with same-named sprites loaded from Resources under
 * "Skins/". Start loads the sprites and collects every child renderer, including inactive ones.
 * While the flag set through changeValidate is true, LateUpdate repeats the swap every frame.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    [System.Serializable]
    public class Skin
    {
        public string name;
        public string pathName;
    }

    public class SkinManager : MonoBehaviour
    {
        Sprite[] _sprites = null;
        SpriteRenderer[] _sr;
        public List<Skin> listSkins;
        bool _changed;

        // Use this for initialization
        void Start()
        {
            for (int i = 0; i < listSkins.Count; i++)
            {
                _sprites = Resources.LoadAll<Sprite>("Skins/" + listSkins[i].pathName);
            }

            // Passing true includes renderers on currently hidden children, so they are swapped as
            // well.
            _sr = transform.GetComponentsInChildren<SpriteRenderer>(true);
        }

        void change()
        {
            for (int i = 0; i < _sr.Length; i++)
            {
                if (_sr[i] != null && _sr[i].sprite != null)
                {
                    for (int j = 0; j < _sprites.Length; j++)
                    {
                        // Matching is by sprite name only; a renderer with no match keeps its
                        // sprite, and the last match in _sprites wins.
                        if (_sprites[j].name == _sr[i].sprite.name)
                        {
                            _sr[i].sprite = _sprites[j];
                        }
                    }
                }
            }
        }

        public void changeValidate(bool value)
        {
            _changed = value;
        }

        public bool changed
        {
            get
            {
                return _changed;
            }
        }

        // Update is called once per frame
        void Update()
        {

        }

        /// <summary>
        /// Running in LateUpdate applies the swap after Update and animation have set the frame's
        /// sprites.
        /// </summary>
        void LateUpdate()
        {
            if (_changed)
            {
                change();
            }
        }
    }
}
