/*
 * Runs the first phase of a boss fight in darkness. Awake dims the ambient light, parents a dark
 * backdrop and the puff effect to the main camera, and parents point lights to the player. Once
 * the entities exist, init hooks Cooper's AI callbacks into this class and pairs four portals
 * crosswise. Every teleport makes Cooper chase the player, and carrying the torch through a portal
 * places a TorchPortal above the portal used. When Cooper finishes the phase, a puff plays and the
 * next level loads after delays, which restores the lighting and the word material's colour. An
 * achievement unlocks if the player took no damage.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections.Generic;

namespace LorriFen.Galdano
{
    public class LevelCooperBossFirstPhase : MonoBehaviour
    {
        public GameObject puffLevel;
        public Material wordMaterial;
        public Transform darkBlackGround;
        public Transform pointLightsPlayer;
        public GameObject torchFrontPortal;
        public Word _cooperWord;
        public Word torch;
        public Word[] portalsWords;

        private WordsLevel _level;
        private bool _firstReset;

        private CooperFirstPhaseAI _cooper;
        private Player _player;

        private List<PortalAI> _portals = new List<PortalAI>();

        private bool _playerDamaged;

        void Awake()
        {
            // Ambient light stays at 0.2 until loadNextPhaseLevel sets it back to 1.
            RenderSettings.ambientIntensity = 0.2f;
            darkBlackGround.parent = Camera.main.transform;
            _level = GetComponent<WordsLevel>();        
            _level.entitiesCreatedEvent += init;
            _level.initializeEvent += resetLevel;
            // Needs a Player in the scene when Awake runs.
            pointLightsPlayer.parent = FindObjectOfType<Player>().transform;
            pointLightsPlayer.transform.localPosition = Vector3.zero;
            puffLevel.transform.parent = Camera.main.transform;
            puffLevel.transform.localPosition = new Vector3(0, 0, 57);
        }

        private void init(WordsLevel level)
        {
            // Unsubscribes at once, so the wiring below runs once even if entities are created
            // again.
            _level.entitiesCreatedEvent -= init;
            _level.levelsManager.levelAchievedEvent += levelAchieved;

            _cooper = _cooperWord.entitiesData[0].entity.GetComponent<CooperFirstPhaseAI>();
            _cooper.attackPlayerDelegate = damageToPlayerRegisted;
            _playerDamaged = false;
            _cooper.finishPhase = changePhase;
            _cooper.portalEnter = portalEnter;
            _cooper.portalExit = portalExit;
            _cooper.portalUsed = portalActive;

            _player = _level.levelsManager.player;

            for(int i = 0; i < portalsWords.Length; i++)
            {
                _portals.Add(portalsWords[i].entitiesData[0].entity.GetComponent<PortalAI>());
            }
            // Portals 0 and 2 lead to each other, as do 1 and 3. This needs at least four portal
            // words, and the _portals indices follow portalsWords order.
            _portals[0].init(portalsWords[2], actionAfterPortal);
            _portals[1].init(portalsWords[3], actionAfterPortal);
            _portals[2].init(portalsWords[0], actionAfterPortal);
            _portals[3].init(portalsWords[1], actionAfterPortal);        
        }

        private void resetLevel(WordsLevel level)
        {
            // The first initialize only sets the flag. Portal, damage and torch resets run from
            // the second call on, which is a restart.
            if (!_firstReset)
            {
                _firstReset = true;
                return;
            }
            for (int i = 0; i < _portals.Count; i++)
            {
                _portals[i].reset();
            }
            _playerDamaged = false;
            torchFrontPortal.SetActive(false);
            torch.GetComponent<BoxCollider2D>().enabled = true;
        }

        private void levelAchieved(WordsLevel level)
        {
            // The manager's event fires for any level, so other levels are filtered out here.
            if (_level != level)
                return;

            _level.initializeEvent -= resetLevel;
            _level.levelsManager.levelAchievedEvent -= levelAchieved;
        }

        private void actionAfterPortal(PortalAI portalUsed)
        {
            _cooper.chaseAfterPlayerTeleported();
            // The torch only counts if the item in the player's hand is the torch word's entity.
            if(_player.currentHandItem != null && _player.currentHandItem == torch.entitiesData[0].entity)
            {
                _player.discardHandItem();
                // TorchPortal receives Cooper's object and the used portal's first sensor
                // collider, which it disables when it stuns Cooper.
                torchFrontPortal.GetComponent<TorchPortal>().init(_cooper.gameObject, portalUsed.GetComponent<WordEntity>().sensor[0].GetComponent<BoxCollider2D>());
                torchFrontPortal.SetActive(true);
                torchFrontPortal.transform.position = portalUsed.transform.position;
                torchFrontPortal.transform.position += new Vector3(0, 10, 0);
                // The torch collider is turned off so it cannot be picked up again until
                // resetLevel turns it back on.
                torch.GetComponent<BoxCollider2D>().enabled = false;
            }
        }

        /// <summary>
        /// Indices come from Cooper's AI. Entering blocks the player from using that portal, and
        /// portalExit allows it again.
        /// </summary>
        public void portalEnter(int index)
        {
            Debug.Log("portalEnter: " + index);
            _portals[index].disableSensor();
        }

        public void portalExit(int index)
        {
            Debug.Log("portalExit: " + index);
            _portals[index].enableSensor();
        }

        public CooperFirstPhaseAI cooper { get { return _cooper; } }

        public void portalActive(int index)
        {
            Debug.Log("portalActive: " + index);
            _portals[index].showUsePortal();
        }

        public void changePhase()
        {
            Debug.Log("changePhase");
            // The puff shows 2 s after this call, and the next level loads 0.8 s after that, 2.8 s
            // in all.
            Invoke("seePuffChangePhase", 2f);
            if (!_playerDamaged)
            {
                GameController.instance.achievementsManager.unlockAchievement(AchievementsId.LEVEL3_2);
            }
                
        }

        private void seePuffChangePhase()
        {
            puffLevel.SetActive(true);
            Invoke("loadNextPhaseLevel", 0.8f);
        }

        private void loadNextPhaseLevel()
        {
            RenderSettings.ambientIntensity = 1f;
            darkBlackGround.gameObject.SetActive(false);
            pointLightsPlayer.gameObject.SetActive(false);
            // The word material is a shared reference, so its colour is also set back to white in
            // OnDestroy and OnApplicationQuit.
            wordMaterial.SetColor("_Color", Color.white);
            _player.restart();
            _level.levelsManager.activeNextLevelWihtOutFade();
        }

        private void damageToPlayerRegisted()
        {
            _playerDamaged = true;
            Debug.Log("<color=blue>damageToPlayerRegisted</color>");
        }

        // Update is called once per frame
        void Update()
        {
        }

        void OnDestroy()
        {
            wordMaterial.SetColor("_Color", Color.white);
        }

        void OnApplicationQuit()
        {
            wordMaterial.SetColor("_Color", Color.white);
        }
    }
}
