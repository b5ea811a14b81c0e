/*
 * Walks the player through putting out flames with a bucket of mud in three highlighted steps. The
 * bucket is highlighted while the flames word is in danger and alive. Taking the bucket moves the
 * highlight to the mud. Taking the mud, once the combined bucket-with-mud entity exists, clears
 * it.
 */
using UnityEngine;

namespace LorriFen.Galdano {
	public class DreamLevel4Tutorial : WordsLevelTutorial {

        public Word _mud;
        public Word _bucket;
        public Word _flames;
        private WordEntity _bucketWithMud;


        protected override void setWordReferences() {
            // Caches the result entity of the mud word's first requirement, which is the bucket
            // filled with mud. wordTaken checks whether it is initialized.
            _bucketWithMud = _mud.requirementEntities[0].result;
        }
     
		protected override void overDanger(Word word){
            
			if(word == null)
				return;
				
			if(word == _flames && _flames.entitiesData[0].entity.isLive) {
                _bucket.effects.showGlowingEffect(true, 0f);
                _bucket.effects.showBlinkingEffect(true, 0f);
			}
		}

        protected override void wordTaken(Word word) {
            if(word == null)
                return;

            if(word == _bucket && _flames.entitiesData[0].entity.initialized) {
                _mud.effects.showGlowingEffect(true, 0f);
                _mud.effects.showBlinkingEffect(true, 0f);
                _bucket.effects.showGlowingEffect(false, 0f);
                _bucket.effects.showBlinkingEffect(false, 0f);
            }


            // The mud highlight stays on until the combined entity has actually been created.
            if(word == _mud && _bucketWithMud.initialized) {
                _mud.effects.showGlowingEffect(false, 0f);
                _mud.effects.showBlinkingEffect(false, 0f);
            }

        }


    }

}
