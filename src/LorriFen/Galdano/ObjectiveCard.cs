/*
 * A UI card that shows itself with an item sprite, a name and a passed marker in init, and hides
 * itself in finalice.
 */
using UnityEngine;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
	public class ObjectiveCard : MonoBehaviour
	{
		public Image		img;
		public Text			itemName;
		public Image		passedImg;

		public void init(Sprite sp, string name, bool passed)
		{
			gameObject.SetActive(true);
			img.sprite = sp;
			itemName.text = name;
            passedImg.enabled = passed;
		}

		public void finalice()
		{
			gameObject.SetActive(false);
		}
	}
}
