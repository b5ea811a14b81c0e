/*
 * Registers awakeGrypholw with the sibling WordFunction, so firing that word makes the assigned
 * Grypholw appear 30 units above this object.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ActivateGrypholw : MonoBehaviour 
	{
		public Grypholw _grypholw;
		private WordFunction _wordFunction;

		private LevelWitterBoss _specialLevel;
		public bool callFuction = false;
		/// <summary>
		/// Added to this object's position when the Grypholw appears; for example, (100,0,0) gives
		/// (100,30,0).
		/// </summary>
		private Vector3 _offset =  new Vector3(0,30,0);

		// Use this for initialization
		void Start () 
		{
			_wordFunction = GetComponent<WordFunction> ();
			_wordFunction.setFunction (awakeGrypholw);
			_specialLevel = GetComponentInParent<LevelWitterBoss> ();
		}
		
		// Update is called once per frame
		void Update () 
		{
		}

		void afttearAppearAttack()
		{
			// The delayed STEAL word runs as a coroutine on this component, so disabling this
			// object stops it before the 18 seconds pass.
			StartCoroutine(_grypholw.witter.delayNextWord (18f, WordsWitter.STEAL));
			_grypholw.witter.setCheckItemForced ();
			_grypholw.smash();
		}

		void awakeGrypholw()
		{
			_grypholw.appear(transform.position + _offset);
		}
	}
}
