/*
 * Highlights the rain word while the fire word is in danger and its first entity is alive. The
 * highlight is switched off when that fire entity dies. No word references need setting up.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class DreamLevel2Tutorial : WordsLevelTutorial {

        public Word _rain;
        public Word _fire;

        protected override void setWordReferences() {}
     
		protected override void overDanger(Word word){
            
			if(word == null)
				return;
				
			if(word == _fire && _fire.entitiesData[0].entity.isLive){
				_rain.effects.showGlowingEffect(true, 0f);
				_rain.effects.showBlinkingEffect(true, 0f);
				// The death handler is attached here, on the first entity of the fire word, and
				// killedEntities detaches it.
				_fire.entitiesData[0].entity.ToAutonomousEntity().deadEvent += new entityEventDelegate(killedEntities);
			}
		}

        protected override void killedEntities(WordEntity entity) {
            if(entity.word == _fire) {
                // Unsubscribing first means a later death event of this entity no longer reaches
                // the handler.
                _fire.entitiesData[0].entity.ToAutonomousEntity().deadEvent -= new entityEventDelegate(killedEntities);
                _rain.effects.showGlowingEffect(false, 0f);
                _rain.effects.showBlinkingEffect(false, 0f);
            }

		}

    }

}
