using System;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// Function of a FUNCTION word (or of a PROVIDER that also has one): Word initializes it,
	/// calls activateFunction when the word is used and finalizes it with the level. Subclasses
	/// override activateFunction; helper components on the word register a callback instead.
	/// </summary>
	public class WordFunction : MonoBehaviour
	{
		protected Word _word;
		protected WordsLevel _level;
		protected WordsLevelsManager _levelsManager;

		private Action _function;
		private Action _functionPlayFirework;
		private Action _functionAnimation;

		public WordsLevel level
		{
			get { return _level; }
		}

		public WordsLevelsManager levelsManager
		{
			get { return _levelsManager; }
		}

		public virtual void initialize(Word word, WordsLevel level, WordsLevelsManager levelsManager)
		{
			_word = word;
			_level = level;
			_levelsManager = levelsManager;
		}

		/// <summary>
		/// Runs the registered callbacks; referencedEntity is the entity the player used on the
		/// word, or null.
		/// </summary>
		public virtual void activateFunction(WordEntity referencedEntity = null)
		{
			if(_function != null)
				_function();

			if(_functionPlayFirework != null)
				_functionPlayFirework();

			if(_functionAnimation != null)
				_functionAnimation();
		}

		/// <summary>
		/// Drops the level references; the next initialize hands them back.
		/// </summary>
		public virtual void finalize()
		{
			_level = null;
			_levelsManager = null;
		}

		/// <summary>
		/// Each setter replaces the previous callback of its kind, so a helper can swap the
		/// word's behaviour after a use.
		/// </summary>
		public void setFunction(Action function)
		{
			_function = function;
		}

		public void setFunctionPlayFirework(Action function)
		{
			_functionPlayFirework = function;
		}

		public void setFuctionAnimation(Action function)
		{
			_functionAnimation = function;
		}
	}
}
