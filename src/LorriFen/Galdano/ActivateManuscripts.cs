/*
 * Sets manuscripst as the sibling WordFunction's callback; when it fires, the parent
 * LevelWitterBoss activates its left ray.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ActivateManuscripts : MonoBehaviour 
	{
		private WordFunction _wordFunction;
		private LevelWitterBoss _levelWitter;

		// Use this for initialization
		void Start () 
		{
			_wordFunction = GetComponent<WordFunction> ();
			_wordFunction.setFunction (manuscripst);
			_levelWitter = GetComponentInParent<LevelWitterBoss> ();
		}

		void manuscripst()
		{
			_levelWitter.activateLeftRay ();
		}
	}
}
