/*
 * A UI inventory cell. Awake caches its Image, whose tint marks the state (white idle, green
 * selected, cyan hover) and whose sprite shows the held item's small sprite.
 */
using UnityEngine;
using LorriFen.Galdano;
using UnityEngine.UI;

namespace LorriFen.Galdano {
	public class Cell : MonoBehaviour {
		private Item _item;
		private Image _image;

		private void Awake() {
			_image = gameObject.GetComponent<Image>();
			_item = null;
		}

		public void hide() {
			_image.color = Color.white;
		}

		public void selected() {
			_image.color = Color.green;
		}

		public void hover() {
			_image.color = Color.cyan;
		}

		public void setItem(Item item) {
			_item = item;
			_image.sprite = _item.xsSprite;
		}
		
		public void clear() {
			// A cell with no sprite returns here without touching _item.
			if (_image.sprite == null) {
				return;
			}
			_image.sprite = null;
			_item = null;
		}

		public Item item {
			get { return _item; }
		}
	}

}
