/*
 * Makes the bell react when something enters its 3D trigger: it plays a sound, restarts the damage
 * animation and tells the fakir and shoemaker AIs to get up. Awake subscribes to the level events
 * and sets the night skybox. init runs once, after the level creates its entities, to fetch both
 * AIs from each Word's first entity. levelAchieved drops the subscriptions once this level is
 * achieved.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
    public class BellTower : MonoBehaviour
    {

        public Word fakir;
        public Word shoeMaker;
        public WordsLevel level;

        public Material skyBoxNight;

        FakirAI _fakirAI;
        Crossbow _crossBow;
        Animator _bellAnimator;
        AnimationEventsController _animationController;
        ShoeMakerAI _shoeMakerAI;

        AudioSource _audio;


        void Awake()
        {
            // init must run before any trigger entry, because OnTriggerEnter uses the AI
            // references it fills in.
            level.entitiesCreatedEvent += init;
            level.initializeEvent += resetLevel;

            _bellAnimator = GetComponentInChildren<Animator>();

            _animationController = _bellAnimator.GetComponent<AnimationEventsController>();
            // Registers completeAnimation as the completion callback; no trigger callback is
            // given.
            _animationController.initialize(completeAnimation, null);
            _audio = GetComponent<AudioSource>();

            // cambiamos la skybox al skyBoxNight, para la noche de los carretables.
            RenderSettings.skybox = skyBoxNight;
        }


        void init(WordsLevel level)
        {
            // Unsubscribes itself so that this setup runs only once.
            level.entitiesCreatedEvent -= init;

            _fakirAI = fakir.entitiesData[0].entity.GetComponent<FakirAI>();
            _shoeMakerAI = shoeMaker.entitiesData[0].entity.GetComponent<ShoeMakerAI>();
            GetComponent<IndependentSound>().initSound();

            level.levelsManager.levelAchievedEvent += levelAchieved;
        }

        void resetLevel(WordsLevel level)
        {
        }


        void levelAchieved(WordsLevel level)
        {
            // The levels manager raises this event for every level, so events for other levels are
            // ignored.
            if (this.level != level)
                return;

            level.initializeEvent -= resetLevel;
            level.levelsManager.levelAchievedEvent -= levelAchieved;
        }

        void completeAnimation(string animationName)
        {
            switch (animationName)
            {
                // Only the end of "damage" is handled, which returns the bell to idle; other names
                // are ignored.
                case "damage":
                    _bellAnimator.Play("bell_idle");
                    break;
            }
        }

        void OnTriggerEnter(Collider col)
        {
            _audio.Play();
            // Layer 0 and normalized time 0 restart the damage clip even while it is already
            // playing.
            _bellAnimator.Play("bell_damage", 0, 0);
            _fakirAI.showGetUp();
            _shoeMakerAI.showGetUp();
        }

    }
}
