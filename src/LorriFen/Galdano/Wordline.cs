using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// One line of words in a words level. The level creators lay the words out and hand them
	/// over; the line parents them, gives them its index and initializes and finalizes them with
	/// the level. Its FloorLine is the floor collider the player walks on along the line.
	/// </summary>
	public class Wordline : MonoBehaviour
	{
		[SerializeField]
		private int _id;

		[SerializeField]
		private List<Word> _words = new List<Word>();

		[SerializeField]
		private float _lineWidth;

		[SerializeField]
		private float _wordSpacing;

		[SerializeField]
		private FloorLine _floorLine;

		//...Game Loading...

		/// <summary>
		/// Words keep the world positions the creator gave them. With justifyText the gaps are
		/// widened so the words span lineWidth from the first word's left side; e.g. two words of
		/// width 2 on a line 10 wide leave a gap of 6.
		/// </summary>
		public void setConstructionData(int lineIndex, List<Word> words, float lineWidth, float wordSpacing, bool justifyText)
		{
			_id = lineIndex;
			_lineWidth = lineWidth;
			_wordSpacing = wordSpacing;

			updateWordList(words);

			if(justifyText && _words.Count > 1)
			{
				float wordsWidth = 0f;
				for(int i = 0; i < _words.Count; i++)
					wordsWidth += _words[i].width;

				layoutWords((_lineWidth - wordsWidth) / (_words.Count - 1));
			}
		}

		public void setConstructionData(FloorLine floorLine)
		{
			_floorLine = floorLine;
		}

		/// <summary>
		/// Takes the words as this line's words, in order, keeping their world positions.
		/// </summary>
		public void updateWordList(List<Word> words)
		{
			_words = words;

			for(int i = 0; i < _words.Count; i++)
			{
				_words[i].transform.SetParent(transform, true);
				_words[i].setLineIndex(_id);
			}
		}

		/// <summary>
		/// Lays the words out again with the new gap, from the first word's left side, and
		/// updates the line width.
		/// </summary>
		public void updateWordSpacing(float wordSpacing)
		{
			_wordSpacing = wordSpacing;
			layoutWords(wordSpacing);
		}

		private void layoutWords(float gap)
		{
			if(_words.Count == 0)
				return;

			float x = _words[0].transform.localPosition.x - 0.5f * _words[0].width;
			float start = x;

			for(int i = 0; i < _words.Count; i++)
			{
				_words[i].transform.localPosition = new Vector3(x + 0.5f * _words[i].width, 0f, _words[i].transform.localPosition.z);
				x += _words[i].width + gap;
			}

			_lineWidth = x - gap - start;
		}

		public void initialize(WordsLevel level)
		{
			for(int i = 0; i < _words.Count; i++)
			{
				_words[i].setLineIndex(_id);
				_words[i].initialize(level);
			}

			if(_floorLine != null)
				_floorLine.initialize();
		}

		public void finalize()
		{
			for(int i = 0; i < _words.Count; i++)
				_words[i].finalize();
		}

		//...Getters and Setters...
		public int id
		{
			get { return _id; }
		}

		public List<Word> words
		{
			get { return _words; }
		}

		public Word firstWord
		{
			get { return _words[0]; }
		}

		public Word lastWord
		{
			get { return _words[_words.Count - 1]; }
		}

		public int numWords
		{
			get { return _words.Count; }
		}

		public float lineWidth
		{
			get { return _lineWidth; }
		}

		public FloorLine floorLine
		{
			get { return _floorLine; }
		}
	}
}
