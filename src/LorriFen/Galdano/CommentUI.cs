/*
 * Displays word-wrapped text on a TextMesh by measuring its rendered width.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class CommentUI : MonoBehaviour 
	{
		public GameObject bg;
		public TextMesh text;

		void Start()
		{
			text.text = string.Empty;
			updateUI("No se ha seteado el player a la clase AnimationEvents, esto es una prubea para medir las palabras");
		}

		public void updateUI(string content) {
			text.text = processText(content);
		}

		public void show()
		{
			this.gameObject.SetActive(true);
		}

		public void hide()
		{
			this.gameObject.SetActive(false);
		}

		public string processText(string comment)
		{
			MeshRenderer meshRenderer = text.GetComponent<MeshRenderer>();
			int maxLenth = 240;
			// Words are added one at a time, and the MeshRenderer width is read after each. When a
			// word pushes the line past 240, the line so far goes to the result, followed by a
			// newline, and that word starts the next line. An empty or single-word comment comes
			// back with a trailing space.
			string[] txt = comment.Split(' ');
			text.text = string.Empty;
			string newText = string.Empty;
			string result = string.Empty;
			float textLenth = 0;
			foreach(string n in txt)
			{
				text.text += n + " ";
				textLenth = meshRenderer.bounds.size.x;
				if(textLenth > maxLenth)
				{
					result = result + newText + "\n" + n + " ";
					text.text = n + " ";
					newText = string.Empty;
				}
				else
				{
					newText += n + " ";
				}
			}
			return result + newText;
		}
	}
}
