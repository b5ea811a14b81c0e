/*
 * Applies damage to the player in the leech-skin variant. showDamage records the element for
 * PlayerDyingLeechesSkin. It then either runs the full doDamage path or, when showAnim is false,
 * only subtracts health, updates the name life bar and handles death without a hurt animation.
 * doDamage separates boss levels, where death uses showDying or customDying, from normal levels,
 * where death plays the dying animation and an effect.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
	public class PlayerDamageLeechesSkin : PlayerDamage
	{
		private WordEntity.Element _lastDamageType;

		public override void showDamage(WordEntity.Element damageType, int hitpoint = 1, bool showAnim = true)
		{
			_lastDamageType = damageType;
			Debug.Log("<color=blue> -------------> Entro a showDamage del PlayerDamageLeechesSkin </color>");
			if(showAnim)
			{
				doDamage(damageType, hitpoint);
			}
			else
			{
				// The silent path: with health 3 and 1 point per call, the third call reaches 0
				// and hides the life bar.
				_player.health -= hitpoint;

				Debug.Log("<color=red>Damage Before Dead: " + _player.health + "</color>");
				
				if(_player.health > 0)
				{
					_player.nameLifeBar.show(_player.health);
				}
				else
				{
					_player.nameLifeBar.hide();
				}
				
				// Below 1 the player is flagged as both dying and dead, and this component
				// disables itself.
				if(_player.health < 1)
				{
					Debug.Log("<color=red>Damage Before Dead</color>");
					_player.showDying(true);

					_player.isDying = _player.isDead = true;
					enabled = false; 
				}
				else
				{
					Debug.Log("<color=red>showDamage fin</color>");
					if(_player.isAppear)
					{
						return;
					}

					// BITE damage shows no hit effect.
					if(_lastDamageType != WordEntity.Element.BITE)
					{
						SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
					}

					// While the appear component runs, damageWithoutAnimation handles the rest and
					// nothing else is done.
					if(_player.playerAppear.enabled)
					{
						damageWithoutAnimation();
						return;
					}					
				}
				

			}
			
		}

		protected override void doDamage(WordEntity.Element damageType, int hitpoint = 1)
		{
			Debug.Log("<color=lime>show Damage por componente</color>");

			if(hitEffect != null)
			{
				hitEffect.SetActive(true);
				Invoke("hideEffect", 0.3f);
			}

			_soundControllerEntity.play(WordEntityState.HURT);

			_player.resetAttack();
			_player.activeMovement(false);

			_player.health -= hitpoint;

			// A player who is down loses the held item, which is finalized.
			if(_player.isDown && _player.currentHandItem != null)
			{
				_player.currentHandItem.finalize();
				_player.currentHandItem = null;
			}

			if(_player.health > 0)
			{
				_player.nameLifeBar.show(_player.health);
			}
			else
			{
				_player.nameLifeBar.hide();
			}
			
			Debug.Log("<color=lime>show Damage 1</color>");
			if(_player.levelsManager.currentLevel.isBossLevel)
			{
				if(_player.health < 1)
				{
					// A boss death uses showDying only on the level named Dragon_2 and customDying
					// on every other boss level.
					if(_player.levelsManager.currentLevel.levelName == "Dragon_2")
						_player.showDying(true);
					else
						_player.customDying();

					_player.isDying = _player.isDead = true;

					throwHandItemByDead();

					if(_lastDamageType != WordEntity.Element.BITE)
					{
						SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
					}

					_player.sniperMode.enabled = false;
					enabled = false;
				}
				else
				{
					if(_player.playerAppear.enabled)
					{
						damageWithoutAnimation();
						return;
					}

					// An aiming player plays the held item's sniper damage animation instead of
					// Damage.
					if(!_player.sniperMode.isAiming)
					{
						_player.animationManager.play("Damage", completedDamage);
					}
					else
					{
						_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeDamageAnimation, completedCustomDamage);
					}
				}

			}
			else
			{
				if(_player.health < 1)
				{
					Debug.Log("<color=red>Damage Before Dead</color>");
					_player.isDamage = false;
					showAnimDying();
					throwHandItemByDead();

					// When showEffect returns false, showAnimDeath plays the death animation here
					// instead.
					bool effectDeath = SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);

					if(!effectDeath)
					{
						Debug.Log("<color=red>Damage Show Death</color>");
						showAnimDeath();
					}

					enabled = false;
				}
				else
				{
					Debug.Log("<color=red>showDamage fin</color>");
					if(_player.isAppear)
					{
						return;
					}

					_player.isDamage = true;

					if(_lastDamageType != WordEntity.Element.BITE)
					{
						SystemEffects.instance.showEffect(transform, damageType, _soundController.volEffect);
					}

					if(_player.playerAppear.enabled)
					{
						damageWithoutAnimation();
						return;
					}

					if(!_player.sniperMode.isAiming)
					{
						_player.animationManager.play("Damage", completedDamage);
					}
					else
					{
						_player.animationManager.play(_player.currentHandItem.playerCustomAnimations.sniperModeDamageAnimation, completedCustomDamage);
					}
				}
			}
			// Vibration runs on every path that reaches the end, including a death; the early
			// returns skip it. After a death no damage animation stops it, so it is stopped here.
			_control.setVibration(0.5f);
			if(_player.health < 1) Invoke("stopVibration", .5f);
		}

		public WordEntity.Element lastDamageType
		{
			get
			{
				return _lastDamageType;
			}
		}
	}
}
