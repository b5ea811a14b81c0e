using UnityEngine;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Lights up the crossbow once any archer is alive and hovered, then the arrows once the
    /// crossbow runs dry, and grants the GaldanoDead achievement on level completion.
    /// </summary>
    public class DreamLevel5Tutorial : WordsLevelTutorial
    {
        // Entidades referenciadas en Unity
        public Word _crossbow;              // Crossbow word reference.
        public Word _arrows;                // Arrows word reference.
        public Word _archers;               // Archers word reference.

        // Referencias privadas
        private SummoningWaveController _summongWaves;
        private LongRangeWeapon _crossbowEntity;

        // Control de entidades ya activadas
        private bool _archersActivated = false;
        private bool _crossbowTaken = false;
        private bool _arrowsTaken = false;

        protected override void setWordReferences()
        {
            // Only the first entity of the crossbow word is tracked, so ammunition and
            // initialization checks ignore any other entities it has.
            _crossbowEntity = _crossbow.entitiesData[0].entity.ToLongRangeWeapon();
            _levelManager.levelAchievedEvent += levelAchieved;
            // This handler removes itself on the first call, so the arrows hint fires at most once
            // per level.
            _crossbowEntity.outOfAmmunition += outOfAmmunition;
        }

        protected override void overDanger(Word word)
        {
            if (word == null) return;

            // Si en el nivel hay algún arquero vivo y se sobrevuela le damos la ballesta
            if (word == _archers && !_archersActivated && !_crossbowEntity.initialized && anyArcherAlive())
            {
                _archersActivated = true;
                _crossbow.effects.showGlowingEffect(true, 0f);
                _crossbow.effects.showBlinkingEffect(true, 0f);
            }
        }

        protected override void wordTaken(Word word)
        {
            if (word == null) return;

            // Each pickup turns off its own hint once; later pickups of the same word do nothing.
            if (word == _crossbow && !_crossbowTaken)
            {
                _crossbowTaken = true;
                _crossbow.effects.showGlowingEffect(false, 0f);
                _crossbow.effects.showBlinkingEffect(false, 0f);
            }
            else if (word == _arrows && !_arrowsTaken)
            {
                _arrowsTaken = true;
                _arrows.effects.showGlowingEffect(false, 0f);
                _arrows.effects.showBlinkingEffect(false, 0f);
            }
        }

        private void outOfAmmunition(WordEntity weapon)
        {
            _crossbowEntity.outOfAmmunition -= outOfAmmunition;
            _arrows.effects.showGlowingEffect(true, 0f);
            _arrows.effects.showBlinkingEffect(true, 0f);
        }

        private void levelAchieved(WordsLevel level)
        {
            // The manager event is shared by every level, so completions of other levels are
            // ignored.
            if (level != _level) return;

            // The controller is looked up lazily on the archers word, on first completion only.
            if (_summongWaves == null) _summongWaves = _archers.GetComponent<SummoningWaveController>();

            // Logro matar solo un arquero
            if (!GameController.instance.achievementsManager.isAchievementUnlocked(AchievementsId.GaldanoDead) &&
                !_summongWaves.wasKillingOne)
            {
                GameController.instance.achievementsManager.unlockAchievement(AchievementsId.GaldanoDead);
            }

            // Unsubscribing here covers the case where the crossbow never ran out of ammunition.
            _crossbowEntity.outOfAmmunition -= outOfAmmunition;
            _levelManager.levelAchievedEvent -= levelAchieved;
        }

        // Devuelve si algun arquero de las oleadas de Galdano está vivo
        private bool anyArcherAlive()
        {
            // Assumes the archers word has at least four entities; fewer throws an index error.
            return _archers.entitiesData[0].entity.isLive ||
                _archers.entitiesData[1].entity.isLive ||
                _archers.entitiesData[2].entity.isLive ||
                _archers.entitiesData[3].entity.isLive;
        }
    }
}
