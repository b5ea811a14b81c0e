/*
 * Holds one inventory entry's data: the small sprite for grid cells, the large sprite and text for
 * the detail view, a nameId for lookup and the type that picks its panel.
 */
using UnityEngine;


namespace LorriFen.Galdano {
	[System.Serializable]
	public class Item : MonoBehaviour {
		[SerializeField]
		public Sprite xsSprite;
		public Sprite lgSprite;
		public string nameId;
		public string nameItemInventory;
		public string description;

		public Type type;

		public enum Type {
			WEAPON,
			ENEMIE,
			COLLECTABLE,
			NONE
		}

		// Use this for initialization
		void Start () {
		
		}
		
	}

}
