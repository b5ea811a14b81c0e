/*
 * A lightning spell in the boss level whose outcome depends on the boss's state when invoke runs.
 * The code deactivates the spell if the boss is already damaged. If the boss is down at the rod,
 * it hides the spell and strikes 1.2 s later with the rod flag set. If the boss holds an entity
 * rod, it strikes at once with the flag set. Otherwise it strikes without the flag, either at once
 * when the rod sprite is active and fully opaque, or after 1.2 s. Each strike passes attack to
 * LightingAI, which triggers the boss's damage display. initialize must run first, because it
 * fetches the rod word and the boss from BossLevelManager.
 */
using UnityEngine;
using LorriFen.Galdano;

namespace LorriFen.Galdano
{
    public sealed class LightingBossLevel : TargetSpell
    {
        private LightingAI _lightingAI;
        private SpriteRenderer _rodSpriteRenderer;
        private Boss _boss;
        private Transform _rodWord;

        public LightingBossLevel()
            : base()
        {
        }


        protected override void Awake()
        {
            base.Awake();
            _lightingAI = GetComponent<LightingAI>();
        }

        public override void initialize(string instanceParameters = "")
        {
            base.initialize(instanceParameters);
            _rodWord = level.GetComponent<BossLevelManager>().rodWord;
            _boss = _level.GetComponent<BossLevelManager>().bossInstance;
        }


        public override void finalize()
        {

            base.finalize();
            gameObject.SetActive(false);
            if ( _ai != null )
            {
                _ai.finalize();
            }
            
        }

        public override void invoke()
        {
            if(_rodSpriteRenderer == null)
            {
                // Looked up once and cached, from the sprite under word 20 of the level's word
                // list.
                _rodSpriteRenderer = _level.wordList[20].transform.GetComponentInChildren<SpriteRenderer>();
            }
             if(_boss.isDamage)
            {
                gameObject.SetActive(false);
                return;
            }
            if(_boss.isDownInRod)
            {
                // lightBoss reactivates this object before starting the strike.
                Invoke("lightBoss", 1.2f);
                gameObject.SetActive(false);
                // Clears the flag so the next invoke does not take this delayed path again.
                _boss.isDownInRod = false;
                return;
            }
            if(_boss.getCurrentEntityRod())
            {
                _lightingAI.init(_boss.gameObject, _rodWord, _level.wordlines[0].words, attack, true);
            }
            else
            {
                if(_rodSpriteRenderer != null && _rodSpriteRenderer.gameObject.activeSelf
                    && _rodSpriteRenderer.material.color.a == 1)
                {
                    _lightingAI.init(_boss.gameObject, _rodWord, _level.wordlines[0].words, attack, false);
                }
                else
                {
                    Invoke("failLightBoss", 1.2f);
                    gameObject.SetActive(false);
                }

            }

        }

        private void failLightBoss()
        {
            gameObject.SetActive(true);
            _lightingAI.init(_boss.gameObject, _rodWord, _level.wordlines[0].words, attack, false);
        }

        private void lightBoss()
        {
            gameObject.SetActive(true);
            _lightingAI.init(_boss.gameObject,_rodWord, _level.wordlines[0].words, attack, true);
        }

        /// <summary>
        /// Called back by LightingAI with the struck object. The target is ignored and the boss
        /// always shows damage.
        /// </summary>
        private void attack(GameObject target)
        {

            _boss.showDamage();

        }
        
    }
}
