/*
 * Serializable action kind for the sprite packer: add a sprite or remove one.
 */
using System;

namespace SimpleSpritePacker
{
    [Serializable]
    public enum SPActionType
    {
        Sprite_Add = 0,
        Sprite_Remove = 1,
    }
}
