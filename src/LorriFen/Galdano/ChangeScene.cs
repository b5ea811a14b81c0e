/*
 * When an object tagged Player collides with this 2D collider, starts the main camera's Fade and
 * loads nextSceneName once the fade calls back. An empty name turns this off.
 */
using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ChangeScene : MonoBehaviour 
	{
		private Action _nextLevel;
		public string nextSceneName;

		private Fade _componentFade;
		void OnCollisionEnter2D(Collision2D col)
		{
			if(col.gameObject.tag == "Player" && nextSceneName.Length>0)
			{
				_componentFade = Camera.main.GetComponent<Fade>();
				_componentFade.startFade(false,5,0.5f,changeLevel);
			}
		}
		void changeLevel()
		{
			Application.LoadLevel(nextSceneName);
		}
	}
}
