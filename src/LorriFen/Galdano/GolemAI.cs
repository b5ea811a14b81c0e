/*
 * Drives a two-phase golem boss that reacts to words touching its detector, to named trigger
 * objects touching its defense collider, and to elemental hits. Word matches pick one of three
 * reactions: a volley of three rocks from a pool of 12, an earthquake that drops level words and
 * falling rocks, or an armor that cuts earth damage to a tenth. Reaching exactly 90 hit points
 * starts the second phase, which freezes the player for 3 seconds. Touching the level limit makes
 * the golem vanish and reappear behind the player. Most timing uses Invoke and coroutines, and
 * cancelAttacks stops all of them together with any rocks in flight.
 */
using System.Collections;
using UnityEngine;
namespace LorriFen.Galdano
{
    public class GolemAI : MobAI
    {
        public ColliderEventsController _wordsDetector;
        public GameObject rockPrefab;
        public Transform puffs;
        /// <summary>
        /// Cleared after an attack animation and at the level limit. While false, idleState will
        /// not start a chase.
        /// </summary>
        private bool _canMove = true;
        /// <summary>
        /// Gate for word detection, and also used to ignore repeated limit hits while a
        /// reappearance is pending.
        /// </summary>
        private bool _canDetectWord = true;
        private CircleCollider2D _colliderComponent;
        private WordsReferenceGolem _wordsGolem;
        private GolemLevelController _witterController;
        private CameraWordsLevel _camera;
        private FallingRocks _fallingRocks;
        private bool _hasArmor;
        /// <summary>
        /// Sub-state index passed with every proposed state. putArmor sets it to 2 so later
        /// animations use the armored variant.
        /// </summary>
        private int _animState;
        private GameObject _poolThrowRocks;
        /// <summary>
        /// Set while an earthquake attack runs, so the attack animation trigger skips its short
        /// camera shake in favour of the longer earthquake shake.
        /// </summary>
        private bool _earthQuakeAttack;
        /// <summary>
        /// True from the "initAttack" trigger until the attack animation ends. While true, earth
        /// hits do damage but do not interrupt the attack with HURT.
        /// </summary>
        private bool _isAttacking;
        private Coroutine _attackDecoy;
        /// <summary>
        /// Captured in Start. Its y and z are the ground line used by jumpHole and by the limit
        /// reset.
        /// </summary>
        private Vector3 _initPos;
        private float _velocity;
        private Coroutine _jumpHole;
        private Coroutine _attackEarthquake;

        private void Awake()
        {
            base.Awake();
            _colliderComponent = GetComponent<CircleCollider2D>();
            // Wires the first defense collider and the word detector to this class's handlers. The
            // four-argument detectWord overload matches the handler signature.
            _entity.defense[0].triggerEventHandler = collisionWithDefense;
            _wordsDetector.triggerEventHandler = detectWord;
            _poolThrowRocks = new GameObject("PoolThrowRocks");
            // Pre-builds 12 inactive rocks under one parent. Each volley takes three, so about
            // four volleys can be in flight at once, given a 4 second lifetime.
            for (int i = 0; i < 12; i++)
            {
                GameObject rock = Instantiate(rockPrefab);
                rock.transform.parent = _poolThrowRocks.transform;
                rock.GetComponent<Rock>().setLifeTime(4);
                rock.SetActive(false);
            }
        }

        /// <summary>
        /// Plays the first puff particle system that is not already playing. If every one is busy,
        /// nothing plays.
        /// </summary>
        private void playPuff()
        {
            foreach (Transform puff in puffs)
            {
                if (!puff.GetComponent<ParticleSystem>().isPlaying)
                {
                    puff.GetComponent<ParticleSystem>().Play();
                    break;
                }
            }
        }

        /// <summary>
        /// Only save the the second phase life
        /// </summary>
        public void secondPhase(Vector3 pos){
            // Re-initializes the entity at pos, then removes 90 points, and matches the life bar
            // and word colour to that loss. For example, an entity that initializes with 180
            // points would resume at 90.
            _entity.initialize(pos, string.Empty);
            _entity.modifyHitPoints(-90);
            if (_lifeBar != null)
            {
                _lifeBar.cropSprite(90);
            }
            _changeColorWord.updateDamageMobWord(90);            
        }

        /// <summary>
        /// All rocks with player
        /// </summary>
        public void eventPlayerDeath(){
            // While the player is dead, pooled rocks move to the "EntityPhysic" layer. resetGolem
            // moves them back to "Projectile".
            if(_poolThrowRocks != null){
                foreach(Transform poolRock in _poolThrowRocks.transform){
                    poolRock.gameObject.layer = LayerMask.NameToLayer("EntityPhysic");
                }
            }

            if(_fallingRocks != null){
                _fallingRocks.eventPlayerDeath();
            }
        }


        protected override void initializeFSM()
        {
            // Passes this instance twice: once as the generic AI and once as the golem-specific
            // reference.
            _statesMachine = new GolemFSM(_entity, this, _animations, _movement, _sounds, this);
        }

        protected override void animationCompletedEvent(string animationName)
        {
            base.animationCompletedEvent(animationName);
            switch(animationName){
                case "attack":
                    // After an attack the golem stands still, then startMovement lets it chase
                    // again 0.5 seconds later.
                    _canMove = false;
                    _isAttacking = false;
                    Invoke("startMovement", 0.5f);
                    break;
                case "appear":
                    Debug.Log("finish appear");
                    // Word detection resumes once the appear animation finishes, as well as from
                    // the timed detectWord in chaseUnderground.
                    _canDetectWord = true;
                    break;
                case "jump":
                    this.proposeNextState(WordEntityState.IDLE, currentSubStateId);
                    break;
                default:
                    break;
            }
            // Restores normal speed after the 0.8, 0.7 or 0.5 speeds set by the rock attack, the
            // earthquake attack and the phase change.
            _animations.animator.speed = 1;
        }

        protected override void animationTriggerEvent(string animationName, int triggerIndex)
        {
            base.animationTriggerEvent(animationName, triggerIndex);
            switch(animationName){
                case "initAttack":
                    _isAttacking = true;
                    break;
                case "attack":
                    if(!_earthQuakeAttack){
                        _camera.startEartquakeEffect(22, 22, 0.3f, 0.1f);
                    }
                    break;
                case "appear":
                    _camera.startEartquakeEffect(22, 22, 0.3f, 0.1f);
                    break;
                case "shake":
                    // Drops the main camera 10 units, and returnShake raises it by the same amount
                    // 0.1 seconds later.
                    Camera.main.transform.position += new Vector3(0,-10,0);
                    Invoke("returnShake", 0.1f);
                    break;
                default:
                    break;
            }
        }

        private void returnShake(){
            Camera.main.transform.position += new Vector3(0,10,0);
        }        

        public void resetGolem(){
            // Pending attacks are stopped first, so no scheduled Invoke or coroutine can change
            // the flags after they are reset below.
            cancelAttacks();
            resetEartQuake();
            _animState = 0;
            _hasArmor = false;
            _canMove = true;
            _canDetectWord = true;
            // Without a pool there are no rocks to restore, so the falling rocks reset is skipped
            // as well.
            if(_poolThrowRocks == null){
                return;
            }
            
            foreach(Transform poolRock in _poolThrowRocks.transform){
                poolRock.gameObject.layer = LayerMask.NameToLayer("Projectile");
            }
            if(_fallingRocks != null){
                _fallingRocks.resetCollider();
            }
        }

        private void cancelAttacks(){
            if(_attackEarthquake != null){
                StopCoroutine(_attackEarthquake);
            }
            if(_attackDecoy != null){                
                StopCoroutine(_attackDecoy);
            }
            // CancelInvoke drops every pending Invoke on this component, including startMovement,
            // chaseUnderground, launchRock, afterEarthquake and halfLife.
            CancelInvoke();
            if(_poolThrowRocks == null){
                return;
            }
            foreach(Transform poolRock in _poolThrowRocks.transform){
                poolRock.GetComponent<Rock>().dissaperRock();
            }
            if(_fallingRocks != null){
                _fallingRocks.cancelRocks();
            }
        }

        protected override void hitWithElement(float points, WordEntity.Element element, WordEntity hitEntity=null){
            // Armor only reduces earth damage. For example, an earth hit of 30 points becomes 3,
            // while other elements pass through unchanged.
            if(_hasArmor && element == WordEntity.Element.EART){
                points = points/10;
            }
            playPuff();
            // Non-lethal branch: the damage is applied to the word colour, the life bar and the
            // hit points before any state change.
            if(_entity.hitPoints - points > 0){ //Entity Hit
                Debug.Log("<color=red>El enemigo recibe daño: </color>" + points);
                Debug.Log("vida enemigo: "+ _entity.hitPoints);
                if (_changeColorWord != null)
                {
                    _changeColorWord.updateDamageMobWord(points);
                }
                if (_lifeBar != null)
                {
                    _lifeBar.cropSprite(points);
                }
                _entity.modifyHitPoints(-points);
                // Needs exact equality, so the phase change happens only if a hit lands the total
                // on 90. For example, 100 minus 10 triggers it, but 95 minus 10 gives 85 and skips
                // the change.
                if(_entity.hitPoints == 90){ //Change to second phase
                    // Clears running attacks and restores player and level speeds, then plays a
                    // slowed taunt with a 3 second camera quake.
                    cancelAttacks();
                    resetEartQuake();
                    afterEarthquake();
                    _witterController.transformLevelText();
                    _animations.animator.speed = 0.5f;                    
                    this.proposeNextState(WordEntityState.TAUNT, _animState);
                    _camera.startEartquakeEffect(22, 22, 3f, 0.1f);
                    _player.throwItem();
                    _player.setCanMove(false);
                    _player.GetComponent<DashMove>().canForceDash = false;
                    _player.showCover();
                    _canMove = false;
                    _witterController.removeHudRocks();
                    _isAttacking = false;
                    foreach(Word slingshot in _witterController.slingshots){
                        slingshot.GetComponent<BoxCollider2D>().enabled = false;
                    }
                    _witterController.setSecondPhase();
                    // Scheduled after cancelAttacks has already run CancelInvoke, so this release
                    // of the player is not cancelled by it.
                    Invoke("halfLife", 3);
                    return;
                }
                // Metal always interrupts with HURT and also stops any decoy attack that is
                // running. Earth interrupts only when no attack is in progress.
                if(element == WordEntity.Element.METAL){
                    proposeNextState(WordEntityState.HURT, _animState);
                    if(_attackDecoy != null){
                        StopCoroutine(_attackDecoy);
                    }
                }else if(!_isAttacking && element == WordEntity.Element.EART){
                    proposeNextState(WordEntityState.HURT, _animState);
                }
            }else{
                // The lethal damage is applied only if the FSM accepts DYING, so a refused
                // transition leaves the hit points untouched.
                if(this.proposeNextState(WordEntityState.DYING, 0)){
                    _entity.modifyHitPoints(-points);
                    if (_changeColorWord != null)
                    {
                        _changeColorWord.updateDamageMobWord(points);
                    }
                    if (_lifeBar != null)
                    {
                        _lifeBar.cropSprite(points);
                    }
                    _witterController.golemDie();
                }
            }
        }

        /// <summary>
        /// Ends the second-phase freeze: the golem and the player can move and dash again, and the
        /// player's cover is dropped.
        /// </summary>
        private void halfLife(){
            _canMove = true;
            _player.setCanMove(true);
            _player.GetComponent<DashMove>().canForceDash = true;
            _player.isCover = false;
            _player.showIdle();
        }

        private void Start(){
            // All level-side helpers are looked up on the entity's level object, so they are only
            // ready once Start has run.
            _wordsGolem = _entity.level.GetComponent<WordsReferenceGolem>();
            _witterController = _entity.level.GetComponent<GolemLevelController>();
            _camera = Camera.main.GetComponent<CameraWordsLevel>();
            _fallingRocks = _entity.level.GetComponentInChildren<FallingRocks>();
            _initPos = transform.position;
        }

        public override void finalize()
        {
            _detectedPlayers.Remove(_player);
            base.finalize();
            // Restores the collider and kinematic body after the base finalize.
            GetComponent<CircleCollider2D>().enabled = true;
            GetComponent<Rigidbody2D>().isKinematic = true;
        }

        protected override void idleState()
        {
            // The golem waits in IDLE until _canMove is true again, then always starts chasing.
            if (_canMove == false)
            {
                return;
            }
            proposeNextState(WordEntityState.CHASE, _animState);
        }
        protected override void chaseState()
        {
            // While chasing, the golem only attacks when the player is in the attack zone, and
            // otherwise keeps its current chase.
            if (_perception.playerInAttackZone)
            {
                proposeNextState(WordEntityState.ATTACK, _animState);
                return;
            }

        }

        private void chaseUnderground()
        {
            Debug.Log("chaseUnderground");
            _canMove = true;
            _isAttacking = false;
            this.proposeNextState(WordEntityState.APPEAR, _animState);
            // Reappears 1000 units to the left of the player on its own height. Word detection is
            // re-enabled 2 seconds later.
            transform.position = new Vector3(_player.transform.position.x - 1000, transform.position.y, transform.position.z);
            playPuff();
            Invoke("detectWord", 2);
        }

        private void detectWord(){
            _canDetectWord = true;
        }

        private void collisionWithDefense(bool isTrigger, bool onEnter, GameObject collidedObject, int id)
        {
            if(!onEnter){
                return;
            }
            Debug.Log("<color=magenta>Golem Defense Col: </color>" + collidedObject.name);
            // Object names select the reaction: "JumpGolem" starts a jump, "GolemLimit" sends the
            // golem underground, and a decoy clone is attacked.
            if(collidedObject.name == "JumpGolem"){
                proposeNextState(WordEntityState.JUMPING, _animState);
                _jumpHole = StartCoroutine(jumpHole());
            }
            if(collidedObject.name == "GolemLimit"){
                // A false gate means a limit reset is already pending, so repeated contacts are
                // ignored.
                if(_canDetectWord == false){
                    return;
                }
                if(currentState == WordEntityState.APPEAR){ //Prevents a bug when ppayer runs too fast
                    return;
                }
                _canMove = false;
                _canDetectWord = false;

                if(_jumpHole != null){
                    StopCoroutine(_jumpHole);
                }
                // Drops to ground height at once, since the jump coroutine that would have landed
                // it is stopped above.
                transform.position = new Vector3(transform.position.x, _initPos.y, _initPos.z);
                Invoke("chaseUnderground", 1.5f);
            }
            if(collidedObject.name == "Decoy(Clone)"){
                _attackDecoy = StartCoroutine(attackDecoy(collidedObject));
            }
            
        }

        /// <summary>
        /// Moves along a hand-built arc. It rises until 160 units above the ground while _velocity,
        /// starting at 1, loses 1.2 per second, then falls with _velocity growing again. Either
        /// loop stops early if the golem enters APPEAR.
        /// </summary>
        private IEnumerator jumpHole(){
            _velocity = 1;
            while(transform.position.y < _initPos.y+160f && currentState != WordEntityState.APPEAR){
                transform.position += new Vector3(700*Time.deltaTime, 500*Time.deltaTime, 0) * _velocity;
                _velocity = _velocity - (1.2f * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            while(transform.position.y > _initPos.y && currentState != WordEntityState.APPEAR){
                transform.position += new Vector3(700*Time.deltaTime, -500*Time.deltaTime, 0) * _velocity;
                _velocity = _velocity + (1.2f * Time.deltaTime);
                yield return new WaitForEndOfFrame();
            }
            // Snaps exactly onto the ground, since the last frame step can overshoot it.
            transform.position = new Vector3(transform.position.x, _initPos.y, _initPos.z);
        }

        private IEnumerator attackDecoy(GameObject decoy){
            // Waits out APPEAR so the attack proposals are not made while the golem is emerging.
            yield return new WaitUntil(() => currentState != WordEntityState.APPEAR);
            proposeNextState(WordEntityState.ATTACK, _animState);
            yield return new WaitForSeconds(1);
            decoy.GetComponent<Decoy>().changeMoveDecoy(200, 50);
            yield return new WaitForSeconds(1);
            proposeNextState(WordEntityState.ATTACK, _animState);
            yield return new WaitForSeconds(1);
            // After two attacks about 2 seconds apart, the summon owning the decoy is finalized.
            decoy.GetComponentInParent<Summon>().finalize();
        }

        private void startMovement(){
            _canMove = true;
        }

        private void detectWord(bool isTrigger, bool onEnter, GameObject collidedObject, int id)
        {
            // Only reacts to the start of contact with objects tagged "Word". Matching is checked
            // in order rock, earthquake, armor, and the first list that holds the word wins.
            if(!_canDetectWord){
                return;
            }
            if(!onEnter || collidedObject.tag !="Word"){
                return;
            }
            Word word = collidedObject.GetComponent<Word>();
            if(isEqualToWordArray(word, _wordsGolem.rockWords)){
                attackRock();
            }else if (isEqualToWordArray(word, _wordsGolem.earthquakeWords)){
                attackEarthquake(word);
            }else if(isEqualToWordArray(word, _wordsGolem.armor)){
                putArmor();
            }

        }

        /// <summary>
        /// Matches by object identity, not by text. An empty array always returns false.
        /// </summary>
        private bool isEqualToWordArray(Word word, Word[] wordArray){
            for (int i = 0; i < wordArray.Length; i++){
				if (word == wordArray[i]){
					return true;
				}
			}
            return false;
        }

        private void attackRock(){
            _animations.animator.speed = 0.8f;
            this.proposeNextState(WordEntityState.ATTACK, _animState);
            // The rocks leave 0.9 seconds into the slowed attack animation.
            Invoke("launchRock", 0.9f);            
        }

        /// <summary>
        /// Takes the first inactive pooled rock, places it 100 units above the golem and registers
        /// it with the level controller. Returns null when all 12 are active.
        /// </summary>
        private GameObject getRock(){
            foreach(Transform rock in _poolThrowRocks.transform){
                if(rock.gameObject.activeSelf == false){
                    rock.gameObject.SetActive(true);
                    rock.transform.position = transform.position;
                    rock.transform.position += new Vector3(0,100,0);
                    _witterController.addObject(rock.transform, 4);
                    return rock.gameObject;
                }
            }
            return null;
        }
        
        private void launchRock(){
            GameObject rock = getRock();
            // Two large rocks, at scale 100 with box colliders, are flung up and forward with
            // different impulses. The third, at scale 70 with a circle collider, is thrown forward
            // and down.
            rock.GetComponent<Rigidbody2D>().AddForce(new Vector2(1100, 1500), ForceMode2D.Impulse);
            rock.GetComponent<CircleCollider2D>().enabled = false;
            rock.GetComponent<BoxCollider2D>().enabled = true;
            rock.transform.localScale = new Vector3(100,100,0);
            rock.GetComponent<Rock>().setFallingRock(true, false, false, 4, _witterController);            

            GameObject rock2 = getRock();
            rock2.GetComponent<Rigidbody2D>().AddForce(new Vector2(1300, 1800), ForceMode2D.Impulse);
            rock2.GetComponent<CircleCollider2D>().enabled = false;
            rock2.GetComponent<BoxCollider2D>().enabled = true;
            rock2.transform.localScale = new Vector3(100,100,0);
            rock2.GetComponent<Rock>().setFallingRock(true, false, false, 4, _witterController);
            
            GameObject rock3 = getRock();
            rock3.GetComponent<Rigidbody2D>().AddForce(new Vector2(1500, -1500), ForceMode2D.Impulse);
            rock3.GetComponent<CircleCollider2D>().enabled = true;
            rock3.GetComponent<BoxCollider2D>().enabled = false;
            rock3.transform.localScale = new Vector3(70,70,0);
            rock3.GetComponent<Rock>().setFallingRock(false, false, false, 4, _witterController);           
        }

        private void attackEarthquake(Word word){
            _earthQuakeAttack = true;
            _animations.animator.speed = 0.7f;
            this.proposeNextState(WordEntityState.ATTACK, _animState);
            // The handle is kept so cancelAttacks can stop the earthquake before it fires.
            _attackEarthquake = StartCoroutine(launchEarthquake(word));
        }

        private IEnumerator launchEarthquake(Word word){
            // Waits 1.2 seconds into the attack before shaking the camera and dropping 8 falling
            // rocks.
            yield return new WaitForSeconds(1.2f);
            _camera.startEartquakeEffect(22, 22, 2.5f, 0.1f);
            _fallingRocks.attackFallingRocks(8);

            Invoke("resetEartQuake", 2);            
            // Slows the player to 300 and the level to 400 only if the player is on the ground.
            // afterEarthquake restores 500 and 800 after 2.5 seconds.
            if(!_player.isJump){ //If the earthquake starts
                _player.speed = 300;
                _witterController.speed = 400;
                Invoke("afterEarthquake",2.5f);
            }
            int numWords = 0;
            foreach(Word fallingWord in _witterController.fallingWords){
                // Breaks up to two words on the same line that come after the hit word by id. Each
                // one is made a dynamic body with gravity 50, and the two siblings right after it
                // in the hierarchy get their colliders enabled. The first sibling also plays the
                // broken floor animation.
                if(fallingWord.lineIndex == word.lineIndex && numWords < 2 && fallingWord.id > word.id){
                    fallingWord.GetComponent<Rigidbody2D>().gravityScale = 50;
                    fallingWord.GetComponent<Rigidbody2D>().isKinematic = false;
                    Transform earthQuake =fallingWord.transform.parent.GetChild(fallingWord.transform.GetSiblingIndex()+1);
                    earthQuake.GetComponent<BoxCollider2D>().enabled = true;
                    earthQuake.GetComponentInChildren<Animator>().Play("brokefloorSP");
                    fallingWord.transform.parent.GetChild(fallingWord.transform.GetSiblingIndex()+2).GetComponent<BoxCollider2D>().enabled = true;
                    numWords ++;
                }
            }
        }

        private void resetEartQuake(){
            _earthQuakeAttack = false;
        }

        private void afterEarthquake(){
            _player.speed = 500;
            _witterController.speed = 800;
        }

        /// <summary>
        /// Armor is put on only once per reset, and it switches all later animations to sub-state
        /// 2.
        /// </summary>
        private void putArmor(){
            if(_hasArmor){
                return;
            }
            _animState = 2;
            _hasArmor = true;
            this.proposeNextState(WordEntityState.TAUNT, _animState);
            playPuff();
        }

        public bool hasArmor{
            get{
                return _hasArmor;
            }
        }

        public bool canDetectWord{
            get{
                return _canDetectWord;
            }
        }


    } //end class
}
