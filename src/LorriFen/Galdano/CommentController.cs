/*
 * Shows the current entry of listComments in a speech bubble while an object tagged "Player" is
 * inside this object's 2D trigger, and hides it on exit. Start creates the bubble from a Resources
 * prefab, parented here 50 units to the right. _isShown keeps repeated enters or exits from
 * calling the bubble twice.
 */
using UnityEngine;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
	[System.Serializable]
	public class Comment
	{
		public string text;
		public bool isInfinity = true;
	}

	[System.Serializable]
	public class CommentController: MonoBehaviour {

		public List<Comment> listComments;
		private CommentUI _commentUI;
		private bool _isShown;
		private int _currentIndex;

		void Start()
		{
			_currentIndex = 0;
			GameObject obj = (GameObject)Instantiate(Resources.Load("Prefabs/Comments/CommentUI"));
			obj.transform.parent = transform;
			obj.transform.localPosition = new Vector3(50,0,0);
			_commentUI = obj.GetComponent<CommentUI>();
		}

		public void show()
		{
			if(_isShown == false)
			{
				Debug.Log("Mostrar: " + listComments[_currentIndex].text);
				_commentUI.updateUI(listComments[_currentIndex].text);
				_commentUI.show();
				_isShown = true;
			}
		}

		public void hide()
		{
			if(_isShown)
			{
				_commentUI.hide();
				_isShown = false;
			}
		}

		public void next()
		{
			// The new index takes effect the next time show runs while the bubble is hidden.
			_currentIndex++;
		}


		void OnTriggerEnter2D(Collider2D col)
		{
			if(col.gameObject.tag == "Player")
			{
				show();
				Debug.Log("In Comments: " + col.gameObject.tag);
			}
		}

		void OnTriggerExit2D(Collider2D col)
		{
			if(col.gameObject.tag == "Player")
			{
				hide();
				Debug.Log("Out Comments: " + col.gameObject.tag);
			}
		}

		void Update()
		{

		}
	}
}
