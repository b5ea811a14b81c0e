/*
 * Sets up a town scene when init is called. It wires up the player, fade and audio, chooses music
 * and attaches an optional starting item to the hand. It then either restores saved music
 * (skipStartTown) or runs one of three intros: an initAnim animation followed by afterinitAnim, an
 * opening conversation, or a plain fade followed by functionEvent. Awake makes the player
 * kinematic, and afterinitAnim is the method here that sets it back to Dynamic. CAN_SHOW_QUEST is
 * cleared during faded intros and set again in finishFade.
 */
using UnityEngine;
using System.Collections;

namespace LorriFen.Galdano{
	public class StartTown : MonoBehaviour {
		#region public atributes
		const string OUT_BOOK = "Galdano_bookOut";
		const string GET_UP = "Down";
		public enum NPCAnimation{OUT_MAGIC_BOOK=0, PLAYER_GET_UP=1};
		
		public GameObject itemStart;
		
		/// <summary>
		/// The init animation to play
		/// </summary>
		public Animator initAnim;
		
		/// <summary>
		/// The type animation to init
		/// </summary>
		public NPCAnimation startAnimation;
		
		/// <summary>
		/// When active it shows and fade after animation
		/// </summary>
		public bool haveFade;
		/// <summary>
		/// Activa fade principio.
		/// </summary>
		public bool fadeInAnimInit;
		
		/// <summary>
		/// The delay finish animation.
		/// </summary>
		public float delayFinishAnim;
		
		/// <summary>
		/// Tendraal esta escena alguna conversacion para NPC
		/// </summary>
		public bool haveConversation;
		public ConversationController _initConversation;
		public bool cancelMove;
		public WorldController _worldController;
		public AudioClip musicTown;
		public bool forceMusicRoom;
		public bool noMusicRoom;
		public bool disappear;
		public UnityEngine.Events.UnityEvent functionEvent;
		#endregion
		#region private atributes
		private GameController _gamecontroller;
		private Player _playerComponet;
		private GameObject _playerObject;
		private GameObject _hand;
		private Fade _fade;
		private FunctionsStartTown _functionStartTown;
		private AudioSource _musicAudioS;
		private AudioSource _ambientAudioS;
		#endregion
		#region public methods
		private void Awake (){
			// este cambio es necesario, cuando spawee el personaje segun el puerto, la posicion se puede modificar de sus rigibody
			FindObjectOfType<Player>().GetComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			Debug.Log("Player set to Kinematic");
		}
		/// <summary>
		/// Needs GameController.instance and its player to exist. It replaces any _worldController
		/// set in the inspector with the one on this GameObject.
		/// </summary>
		public void init(){
			Debug.Log("StartTown init");
			_gamecontroller = GameController.instance;
			_worldController = gameObject.GetComponent<WorldController>();
			_playerObject = _gamecontroller.player;
			_playerComponet = _playerObject.GetComponent<Player>();
			_playerComponet.unMute();
			_fade = Camera.main.GetComponent<Fade>();	
			_musicAudioS = Camera.main.GetComponent<AudioSource>();
			// The ambient source is the first direct child of the main camera that has an
			// AudioSource. If there is none, _ambientAudioS stays null.
			foreach (Transform item in Camera.main.transform) {
				if(item.GetComponent<AudioSource>() != null){
					_ambientAudioS = item.GetComponent<AudioSource>();
					break;
				}				
			}
			_hand = GameObject.Find("ItemBone");
			AudioListener.volume = 1f;
			// With forceMusicRoom, the room's own soundRoom wins over musicTown and starts at
			// once, while musicTown goes through the volume ramp in transitionMusic.
			if(forceMusicRoom && musicTown != null){
				if(_worldController.currentRoom.soundRoom == null){
					_musicAudioS.clip = musicTown;
					_musicAudioS.loop = true;
					StartCoroutine(transitionMusic());
				}else{
					_musicAudioS.clip = _worldController.currentRoom.soundRoom;
					_musicAudioS.loop = true;
					_musicAudioS.Play();
					if(_worldController.currentRoom.audioSourceAmbient != null && 
				   	  _worldController.currentRoom.ambientSoundRoom != null){
						_worldController.currentRoom.audioSourceAmbient.clip = _worldController.currentRoom.ambientSoundRoom;
						_worldController.currentRoom.audioSourceAmbient.loop = true;
						_worldController.currentRoom.audioSourceAmbient.Play();
					}					
				}				
			}
			
			// se modifica el scale, rotate y position de los items especiales
			if(itemStart != null){
				itemStart.transform.parent = _hand.transform;
				itemStart.transform.localPosition = Vector3.zero;
				itemStart.transform.localScale = new Vector3(1,1,1);
				itemStart.transform.localRotation = Quaternion.identity;
			}
			Debug.Log("<color=red>StartTown.skipStartTown: </color>"+GameController.skipStartTown);
			////////// FUNCION TEMPORAL PARA SALTARSE EL START RÁPIDAMENTE
			if(GameController.skipStartTown){
				_fade.startFade(true,5f,0f,new System.Action(finishFade),null);
				if(GlobalValues.getString(ConstValues.MUSIC) != string.Empty && 
				   GlobalValues.getString(ConstValues.MUSIC)	 != null){
					_musicAudioS.clip = Resources.Load("Sound/Escenes/Compilado musica/"+
				                               		   GlobalValues.getString(ConstValues.MUSIC)) as AudioClip;
					_musicAudioS.loop = true;
					_musicAudioS.Play();		
				}
				if(GlobalValues.getString(ConstValues.AMBIENT_SOUND) != string.Empty && 
				   GlobalValues.getString(ConstValues.AMBIENT_SOUND)	 != null){
					_ambientAudioS.clip = Resources.Load("Sound/Escenes/Ambient/"+
				                               		   GlobalValues.getString(ConstValues.AMBIENT_SOUND)) as AudioClip;
					_ambientAudioS.loop = true;
					_ambientAudioS.Play();
				}
			}else{
				// A normal start clears the player's quest list.
				QuestController.instance().listQuestPlayer.Clear();
				if(!noMusicRoom){
					// A room soundRoom replaces musicTown when present. With no musicTown, the
					// room clip is used alone, and with neither, no music starts.
					if(musicTown != null){
						if(_worldController.currentRoom.soundRoom == null){
							_musicAudioS.clip = musicTown;
							_musicAudioS.loop = true;
							StartCoroutine(transitionMusic());
						}else{
							_musicAudioS.clip = _worldController.currentRoom.soundRoom;
							_musicAudioS.loop = true;
							StartCoroutine(transitionMusic());
							if(_worldController.currentRoom.audioSourceAmbient != null && 
							   _worldController.currentRoom.ambientSoundRoom != null){
								_worldController.currentRoom.audioSourceAmbient.clip = _worldController.currentRoom.ambientSoundRoom;
								_worldController.currentRoom.audioSourceAmbient.loop = true;
								_worldController.currentRoom.audioSourceAmbient.Play();
							}
						}
					}else if(_worldController.currentRoom.soundRoom != null){
						_musicAudioS.clip = _worldController.currentRoom.soundRoom;
						_musicAudioS.loop = true;
						StartCoroutine(transitionMusic());
						if(_worldController.currentRoom.audioSourceAmbient != null && 
						   _worldController.currentRoom.ambientSoundRoom != null){
							_worldController.currentRoom.audioSourceAmbient.clip = _worldController.currentRoom.ambientSoundRoom;
							_worldController.currentRoom.audioSourceAmbient.loop = true;
							_worldController.currentRoom.audioSourceAmbient.Play();
						}

					}
				}
				_functionStartTown = GetComponent<FunctionsStartTown>();
				if(_functionStartTown != null){
					_functionStartTown.init();
				}
				if(haveConversation && _initConversation != null){
					_initConversation.GetComponent<TownNPC>().init(null);
				}
				
				if(initAnim != null){
					// se anima la escena acorde al que se agregó
					_playerComponet.setCanMove(false);					
					if(!disappear){
						_playerComponet.activeAnimator(false);
					}else{
						_playerComponet.animationManager.play("Idle",null);
					}
					// Flips the player only when its facing disagrees with
					// WorldController.playerFlip.
					if(!_playerComponet.isLeft && _worldController.playerFlip == WorldController.PlayerFlip.LEFT){
						_playerComponet.setFlip();
					}else if(_playerComponet.isLeft && _worldController.playerFlip == WorldController.PlayerFlip.RIGHT){
						_playerComponet.setFlip();
					}
					// Both branches end in afterinitAnim: through the fade callback when haveFade
					// is set, or through Invoke after delayFinishAnim seconds otherwise. In the
					// first case quests stay hidden until finishFade runs after afterinitAnim's
					// fade-in.
					if(haveFade){
						GlobalValues.set(ConstValues.CAN_SHOW_QUEST,false);
						_fade.startFade(false,3f,delayFinishAnim,afterinitAnim,null);	
					}else{
						_fade.startFade(true,1.55f,0.1f,null,null);
						Invoke("afterinitAnim",delayFinishAnim); 	
					}
					// This extra fade does not depend on haveFade, and it sets CAN_SHOW_QUEST back
					// through finishFade.
					if(fadeInAnimInit){
						_fade.startFade(true,1f,0.1f,new System.Action(finishFade),null);	
					}
					// initAnim's parent is shown for the intro and hidden again in afterinitAnim.
					initAnim.transform.parent.gameObject.SetActive(true);
					switch (startAnimation) {
						case NPCAnimation.OUT_MAGIC_BOOK:
						initAnim.Play(OUT_BOOK);
						break;
						case NPCAnimation.PLAYER_GET_UP:
						initAnim.Play(GET_UP);
						break;			
						default:
						Debug.Log("<color=yellow> no encontro animacion");
						break;
					}
					
				}else if(haveConversation && _initConversation != null){
					Debug.Log("<color=yellow> aca se mostraria conversacion... </color>");
					_initConversation.canShowConversationEvent = true;
					_initConversation.showConversation(string.Empty);
				}else{
					// Without an intro animation or conversation, the scene fades in and
					// functionEvent runs immediately.
					_fade.startFade(true,1f,0.1f,new System.Action(finishFade),null);
					functionEvent.Invoke();
				}
			}
		}
		#endregion
		
		#region private methods
		/// <summary>
		/// Ends the intro: restores physics and the animator, gives movement back unless cancelMove
		/// is set, and hides the intro object. functionEvent runs last.
		/// </summary>
		private void afterinitAnim(){
			Debug.Log("afterinitAnim");
			_playerComponet.rigibody.bodyType = RigidbodyType2D.Dynamic;
			_playerComponet.activeAnimator(true);
			if(!cancelMove){
				// The argument here is always true, because this line runs only when cancelMove is
				// false.
				_playerComponet.setCanMove(!cancelMove);	
			}			
			_playerComponet.animationManager.play("Idle",null);	
			initAnim.transform.parent.gameObject.SetActive(false);
			if(haveFade){
				_fade.startFade(true,3f,0.1f,new System.Action(finishFade),null);	
			}
			if(haveConversation && _initConversation != null){
				Debug.Log("<color=yellow> aca se mostraria conversacion... </color>");
				_initConversation.canShowConversationEvent = true;
				_initConversation.showConversation(string.Empty);
			}
			functionEvent.Invoke();
		}
		private void finishFade(){
			GlobalValues.set(ConstValues.CAN_SHOW_QUEST,true);
		}
		#endregion
		#region private corroutines
		/// <summary>
		/// Starts the current clip from silence and raises AudioListener.volume, which affects all
		/// audio, by 0.25 per second until it passes 0.9, about 3.6 s. It runs one frame after init
		/// sets the volume to 1, overrides that value, and stops just above 0.9.
		/// </summary>
		private IEnumerator transitionMusic(){
			yield return new WaitForEndOfFrame();
			AudioListener.volume = 0;
			_musicAudioS.Play();
			while(AudioListener.volume < 0.9f){
				AudioListener.volume = AudioListener.volume + 0.25f*Time.deltaTime;
				yield return new WaitForEndOfFrame();
			}
		}
		
		#endregion
	}
}
