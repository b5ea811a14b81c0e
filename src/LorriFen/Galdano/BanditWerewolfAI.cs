using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// The bandit of the werewolf level: a trap-like bandit standing on its word, whose word also
	/// holds the two sub-bandits. A werewolf that meets it on its right turns to it by its line.
	/// </summary>
	public class BanditWerewolfAI : TrapAI
	{
		public int currentLine
		{
			get { return _entity.word.lineIndex; }
		}
	}
}
