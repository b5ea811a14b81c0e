/*
 * Loads quest data as a SimpleJSON node, preferring a saved dataQuest.json in the persistent data
 * folder and falling back to a Resources asset; saveFile writes that same saved file.
 */
using SimpleJSON;
using System.IO;
using UnityEngine;

namespace LorriFen.Galdano {
	public class ControllerJson 
	{

		public enum Idiom
		{
			ENGLISH,
			SPANISH
		}

        private Idiom currentIdiom;

        private JSONNode nodeQuest;
		private TextAsset file;

		private string _pathQuest = Application.persistentDataPath + "/dataQuest.json";


		public void saveFile(string data){
			System.IO.File.WriteAllText (_pathQuest, data);
		} 

		public JSONNode findPath(string path){
			// Once a saved file exists, it is returned whatever path is passed.
			if (System.IO.File.Exists (_pathQuest)) {
				string jsonString = System.IO.File.ReadAllText(_pathQuest);
				nodeQuest = SimpleJSON.JSON.Parse(jsonString); 
				return nodeQuest;
			} else {
				// Resources.Load takes a path under a Resources folder without extension; a
				// missing asset gives null, which is logged and returned.
				file = Resources.Load ("JSON/" + path) as TextAsset; //Obtener el path del json

				if (file != null) {
					nodeQuest = SimpleJSON.JSON.Parse(file.text); 
					Debug.Log ("ENtro y se llevo al node " + (string)nodeQuest);
					return nodeQuest;
				} else {
					Debug.Log ("<color=red>No encontro archivo en el path: </color>JSON/" + path);
					return null;
				}
			}
		}

	}
}
