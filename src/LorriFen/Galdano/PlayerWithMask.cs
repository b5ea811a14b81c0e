/*
 * Replaces the appear behaviour set up by the base class with a PlayerAppearMask, destroying the
 * base component first.
 */
using UnityEngine;


namespace LorriFen.Galdano
{
    public class PlayerWithMask : PlayerBase {

        protected override void Awake() {
            base.Awake();
            Destroy(_playerAppear);
            _playerAppear = gameObject.AddComponent<PlayerAppearMask>();
        }
    }
}
