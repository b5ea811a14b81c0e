/*
 * Extends the combo attack. When the held item matches the wand from the level's
 * Sheryan2Controller, Attack1 fires that controller's beam. Otherwise each animation's completion
 * callback comes back here with the next step's name and moves through the normal combo. initForce
 * must be called to find the controller; until then every attack takes the normal path.
 */
namespace LorriFen.Galdano{
	public class PlayerAttackMurdock : PlayerAttack {

		private WordsLevelsManager _wordsLevelManager;
		private WordsLevel _level;
		private Sheryan2Controller _sheryanController;
		private HandEquipment wandItem;

		public void initForce (){
			Debug.Log("------>Entro a llamar el initialceForce");
			_wordsLevelManager = WordsLevelsManager.getInstance();
			Debug.Log("------>Entro a llamar el initialceForce 2: " +_wordsLevelManager);
			// Assumes the level at index 1 of the manager's list holds the controller.
			_sheryanController = _wordsLevelManager.levels[1].GetComponent< Sheryan2Controller>();
			Debug.Log("------>Entro a llamar el initialceForce 3: " +_sheryanController);
			_level = _sheryanController.GetComponent <WordsLevel>();
			// Each initForce call adds another handler to this event.
			_level.finalizeEvent += this.finalice;
		}

		public void finalice(WordsLevel level){
			this.wandItem = null;
		}

		protected override void completedAttack1 (string message)
		{
			if(_sheryanController == null){
				this.normalAttack (message);
				return;
			}
			// The wand is read again from the first entity on every completion, so the null set by
			// finalice lasts only until the next attack.
			this.wandItem = _sheryanController.wandWord.entitiesData[0].entity.ToHandEquipment();
			Debug.Log("_player.currentHandItem: "+_player.currentHandItem+"  wandItem: "+wandItem);
			if (_player.currentHandItem != null && _player.currentHandItem == this.wandItem) {
				// Only "Attack1" is handled here; other messages in the wand branch neither play
				// nor reset.
				switch (message) {
				case "Attack1": 
					_sheryanController.attackBeam ();
					_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
					_sheryanController.attackBeam ();
					resetAttack();
					break;
				}
			} else {
				normalAttack (message);
			}
		}

		private void normalAttack(string message){
				Debug.Log("---->normalAttack ");
				switch (message) {
					case "Attack1":
						// Going on to the second step needs _counter above 1 and a held item;
						// otherwise the combo resets. For example, with _counter 2, Attack2 plays,
						// and its completion returns as "Attack2", which needs _counter above 2.
						if (_counter > 1 && _player.currentHandItem != null) {
							_player.currentHandItem.activateDamage(true);
							_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
							_player.animationManager.play("Attack2", completedAttack1);
						} else {
							resetAttack ();
						}
						break;
					case "AttackHand1":
						if (_counter > 1) {
							_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
							_player.animationManager.play("AttackHand2", completedAttack1);
							// Hand damage is triggered by name 0.1 seconds after the animation
							// starts.
							Invoke ("handDamage", 0.1f);
						} else {
							resetAttack ();
						}
						break;
					case "Attack2":
						if (_counter > 2 && _player.currentHandItem != null) {
							_player.currentHandItem.activateDamage(true);
							_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
							_player.animationManager.play("Attack3", completedAttack1);
						} else {
							resetAttack ();
						}
						break;
					case "AttackHand2":
						if (_counter > 2) {
							_player.soundControllerEntity.play(WordEntityState.ATTACK, 0);
							_player.animationManager.play("AttackHand3", completedAttack1);
							Invoke ("handDamage", 0.1f);
						} else {
							resetAttack ();
						}
						break;
					case "Attack3":
					case "AttackHand3":
						// The last steps reset only when _counter is at least 3; below that
						// nothing happens.
						if (_counter >= 3) {
							resetAttack ();
						}
						break;
				}
			}
	}
}
