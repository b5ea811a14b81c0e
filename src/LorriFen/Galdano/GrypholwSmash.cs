/*
 * Registers a word function that, each time it runs, makes the assigned Grypholw start its smash
 * flight.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class GrypholwSmash : MonoBehaviour
	{
		private WordFunction _wordFunction;
		public Grypholw _grypholw;
		private bool callFuction;
		
		void Start () {
			_wordFunction = base.GetComponent<WordFunction>();
			_wordFunction.setFunction(grypholwSmash);
		}
		
		private void grypholwSmash()
		{
			_grypholw.smash();
		}
	}
}
