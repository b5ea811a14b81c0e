/*
 * Flashes ligthObject: appearObject turns it on and schedules hiddeObject to turn it off 0.1
 * seconds later.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class FlashLigth : MonoBehaviour
	{

		public GameObject ligthObject;

		public void appearObject()
		{
			ligthObject.SetActive(true);

			Invoke ("hiddeObject", 0.1f);

		}
		private void hiddeObject()
		{
			ligthObject.SetActive(false);
		}

		void Update () 
		{
			
		}
	}
}
