/*
 * Activates drunkMan when called, but only if it is assigned.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class GetAchivmentMasambaTown : MonoBehaviour {

		public GameObject drunkMan;

		public void UnluckedAchivment(){
			if(drunkMan != null){
				drunkMan.SetActive(true);
			}
		}
	}
}
