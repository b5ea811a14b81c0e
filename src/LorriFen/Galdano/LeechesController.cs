/*
 * Pools leech instances. The first init instantiates amountLeeches copies of the leeches prefab,
 * initializes and hides them, and pushes them onto a stack. getLeeche pops from the stack and
 * setLeeche pushes back. A later init re-initializes the instances recorded in _leechesArr instead
 * of creating new ones. finalize resets every recorded instance.
 */
using UnityEngine;
using System.Collections.Generic;


namespace LorriFen.Galdano
{
	public class LeechesController : MonoBehaviour 
	{

		public LeechesAI leeches;
		

		private Stack<LeechesAI> _leechesStack;
		private LeechesAI[] _leechesArr;
		public int amountLeeches = 50;

		public void init(WordsLevel level)
		{
			if(_leechesStack == null)
			{
				_leechesStack = new Stack<LeechesAI>();
			}

			LeechesAI leech;

			if(_leechesArr != null)
			{
				for (int i = 0; i < _leechesArr.Length; i++) 
				{
					leech = _leechesArr[i];

					// Copies sit beside the prefab under its parent, and each leech records that
					// parent in initialize as its home.
					leech.transform.parent = leeches.transform.parent;

					leech.initialize(level);
					leech.gameObject.SetActive(false);
				}
			}
			else
			{
				for (int i = 0; i < amountLeeches; i++) 
				{
					leech = Instantiate(leeches);
					leech.name = "Leeches_" + i;
					leech.transform.parent = leeches.transform.parent;

					leech.initialize(level);
					leech.gameObject.SetActive(false);

					_leechesStack.Push(leech);
				}
			}
			

			// The array is a snapshot of whatever the stack holds at this moment, top first.
			_leechesArr = _leechesStack.ToArray();
		}

		public LeechesAI getLeeche()
		{
			// Stack.Pop throws InvalidOperationException on an empty stack, so having more than
			// amountLeeches leeches out at once fails.
			return _leechesStack.Pop();
		}

		public void setLeeche(LeechesAI leeche)
		{
			_leechesStack.Push(leeche);
		}

		public void finalize()
		{
			foreach (LeechesAI leeche in _leechesArr)
			{
				leeche.finalize();
			}
		}
	}
}
