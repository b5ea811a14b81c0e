using System.Collections;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// A credits text of the final scene: once init starts it, it shows its texts one after
	/// another on its TextMesh, each fading in, staying showTime seconds and fading out.
	/// </summary>
	public class ChangeTextCredits : MonoBehaviour
	{
		public string[] texts;
		public float fadeTime = 1f;
		public float showTime = 3f;

		private TextMesh _textMesh;

		public void init()
		{
			_textMesh = GetComponent<TextMesh>();
			StopAllCoroutines();
			StartCoroutine(changeTexts());
		}

		private IEnumerator changeTexts()
		{
			for(int i = 0; i < texts.Length; i++)
			{
				_textMesh.text = texts[i];
				yield return StartCoroutine(fade(0f, 1f));
				yield return new WaitForSeconds(showTime);
				yield return StartCoroutine(fade(1f, 0f));
			}
		}

		private IEnumerator fade(float from, float to)
		{
			for(float time = 0f; time < fadeTime; time += Time.deltaTime)
			{
				setAlpha(Mathf.Lerp(from, to, time / fadeTime));
				yield return null;
			}
			setAlpha(to);
		}

		private void setAlpha(float alpha)
		{
			Color color = _textMesh.color;
			color.a = alpha;
			_textMesh.color = color;
		}
	}
}
