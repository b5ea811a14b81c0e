/*
 * Chooses the appear animation name, teleporter or mask, before base showAppear plays it.
 */
using UnityEngine;
using Rewired;

namespace LorriFen.Galdano
{
	public class PlayerAppearMask : PlayerAppear
	{
		void Start()
		{
		}
		
		public override void showAppear(bool isTeleporter)
		{
			if(isTeleporter == true)
			{
				_currentAppear = "Appear";
			}
			else
			{
				_currentAppear = "Haimrik_appearMasks";
			}

			base.showAppear(isTeleporter);
		}
	}
}
