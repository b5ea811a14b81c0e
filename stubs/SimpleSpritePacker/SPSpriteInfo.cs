// Stand-in for SimpleSpritePacker: SPSpriteInfo, held by the game's SPAction; nothing in the game reads its members.
namespace SimpleSpritePacker
{
	[System.Serializable]
	public class SPSpriteInfo { }
}
