/*
 * Highlights the sword word while the soldier word is in danger and its first entity is alive. The
 * highlight is switched off when that soldier entity dies. No word references need setting up.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class DreamLevel3Tutorial : WordsLevelTutorial {

        public Word _sword;
        public Word _soldier;

        protected override void setWordReferences() { }

		protected override void overDanger(Word word){
            
			if(word == null)
				return;
				
			if(word == _soldier && _soldier.entitiesData[0].entity.isLive){
				_sword.effects.showGlowingEffect(true, 0f);
				_sword.effects.showBlinkingEffect(true, 0f);
				// Hooks the soldier entity's death so killedEntities can clear the sword
				// highlight.
				_soldier.entitiesData[0].entity.ToAutonomousEntity().deadEvent += new entityEventDelegate(killedEntities);
			}
		}

        protected override void killedEntities(WordEntity entity) {
            if(entity.word == _soldier) {
                // Only the soldier's death matters. The handler detaches itself before clearing
                // the highlight.
                _soldier.entitiesData[0].entity.ToAutonomousEntity().deadEvent -= new entityEventDelegate(killedEntities);
                _sword.effects.showGlowingEffect(false, 0f);
                _sword.effects.showBlinkingEffect(false, 0f);
            }

		}

    }

}
