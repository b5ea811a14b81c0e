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

		/// <summary>
		/// A hit that leaves no hit points (the werewolf's bite) kills the bandit; a lesser one hurts it.
		/// </summary>
		protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity)
		{
			if(proposeNextState(_entity.hitPoints - points > 0 ? WordEntityState.HURT : WordEntityState.DYING))
				_entity.modifyHitPoints(-points);
		}
	}
}
