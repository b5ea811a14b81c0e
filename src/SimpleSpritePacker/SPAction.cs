/*
 * A serializable record of one sprite change: whether to add or remove it, the source object and
 * its sprite info.
 */
using UnityEngine;
using System;

namespace SimpleSpritePacker {
    [System.Serializable]
    public class SPAction {
        public enum ActionType { Sprite_Add, Sprite_Remove };
        public ActionType actionType;
        public UnityEngine.Object resource;
        public SPSpriteInfo spriteInfo;
    }
}
