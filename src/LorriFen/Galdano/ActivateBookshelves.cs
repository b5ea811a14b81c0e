/*
 * A one-shot trigger: the first Player-tagged collider to enter calls witter.firstMovement,
 * activates every assigned bookshelf block, then hides this object until reset shows it again.
 */
using LorriFen.Galdano;
using UnityEngine;

namespace LorriFen.Galdano
{
	public class ActivateBookshelves : MonoBehaviour 
	{
		public Witter witter;
		public BlockPlayerBookshelve[] blockPlayerBook;
		
		void OnTriggerEnter2D(Collider2D col) 
		{
			if(col.tag == "Player")
			{
				witter.firstMovement ();
				for(int i = 0; i < blockPlayerBook.Length;i++)
				{
					blockPlayerBook [i].activateBlock ();
				}
				this.gameObject.SetActive (false);
			}
		}

		public void reset()
		{
			this.gameObject.SetActive (true);
		}
	}
}
