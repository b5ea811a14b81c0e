using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
	/// <summary>
	/// AI of the coins entity: when the coins appear in the level, every sub-bandit of the level
	/// is sent after them (a bandit taunts when its sensor touches the coins' word).
	/// </summary>
	public class CoinsAI : GenericAI
	{
		public override void initialize()
		{
			base.initialize();

			List<WordEntity> entities = _entity.level.entities;
			for(int i = 0; i < entities.Count; i++)
			{
				SubBanditMobAI bandit = entities[i].GetComponent<SubBanditMobAI>();
				if(bandit != null)
					bandit.gotoCoins();
			}
		}
	}
}
