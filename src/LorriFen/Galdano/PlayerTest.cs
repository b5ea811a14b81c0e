/*
 * Specializes PlayerIngame so that damage display goes to a PlayerDamage component on the same
 * object, fetched in Awake after the base Awake runs.
 */
using UnityEngine;

namespace LorriFen.Galdano{
public class PlayerTest : PlayerIngame {

    private PlayerDamage _playerDamage;

    public PlayerTest() : base(){
    }

    new protected void Awake (){

        base.Awake();

        _playerDamage = GetComponent<PlayerDamage>();
    }

    /// <summary>
    /// Only damageType and hitpoint are passed on; showAnim is ignored here.
    /// </summary>
    public override  void showDamage( WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true) {
        _playerDamage.showDamage(damageType, hitpoint);
    }

    public override void resetAttack(){
        base.resetAttack();

    }


}
}
