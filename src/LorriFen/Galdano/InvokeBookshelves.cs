/*
 * Registers invokeBookWalls as this object's word function. Its first run only replaces itself
 * with invokeBookAttack for later runs.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class InvokeBookshelves : MonoBehaviour
	{
		public Word word1;
		public Word word2;

		private WordFunction _wordFunction;

		void Start () {
			_wordFunction = base.GetComponent<WordFunction>();
			_wordFunction.setFunction(invokeBookWalls);
		}

		private void invokeBookWalls()
		{
			_wordFunction.setFunction(invokeBookAttack);
		}

		private void invokeBookAttack()
		{
		}
	}
}
