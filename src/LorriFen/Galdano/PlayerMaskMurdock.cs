/*
 * Replaces the inherited attack component with PlayerAttackMurdock in Awake, then sets up its
 * force after the base level start.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class PlayerMaskMurdock : PlayerWithMask
{
    protected override void Awake()
	{
		base.Awake();

		Destroy(_playerAttack);
		_playerAttack = gameObject.AddComponent<PlayerAttackMurdock>();
	}

	public override void startInLevel(int startLine = 0)
	{
		base.startInLevel(0);
        (_playerAttack as PlayerAttackMurdock).initForce();
	}
}
}
