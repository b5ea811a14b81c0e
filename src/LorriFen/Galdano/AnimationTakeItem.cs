/*
 * Plays the card animations for getting, replacing, fusing or failing to get an item, and swaps
 * the sprites shown in two item slots and on their card backs. The public item methods store the
 * incoming sprites, colors and orientation flags. They then play the matching sound and set one
 * Animator trigger after resetting the other three. The setImage and unsetImage methods apply or
 * clear that stored state when they are called. A timed call clears a playing flag, and while that
 * flag is set Update cancels everything if all three stored sprites are null. Audio pauses and
 * resumes with the menu pause event.
 */
using UnityEngine;

namespace LorriFen.Galdano{
	public class AnimationTakeItem : MonoBehaviour {

		private Animator anim; 

		/// <summary>
		/// Filled by the item methods: slot 1 holds the old or obtained image, slot 2 the new one
		/// and slot 3 the fusion result.
		/// </summary>
		private Sprite _miniImage1, _miniImage2, _miniImage3;

		private Color _newColorimg1, _newColorimg2, _newColorimg3;

		/// <summary>
		/// When true, the horizontal card back is used instead of the normal one.
		/// </summary>
		private bool _isHoriImg1, _isHoriImg2, _isHoriImg3;

		/// <summary>
		/// Taken in Start from the parents of item1 and item2; they show the card back behind each
		/// item.
		/// </summary>
		private SpriteRenderer cardItem1, cardItem2;

		public SpriteRenderer item1;
		public SpriteRenderer item2;

		public Sprite fail;

		public Sprite normalCard;
		public Sprite horizontalCard;
		public Sprite goldCard;
		public Sprite horizontalGoldCard;

		private AudioSource _audioSource;
		public AudioClip soundObtained;
		public AudioClip soundFusion;
		public AudioClip soundReplace;
		public AudioClip soundFail;

		private SoundController _soundController;

		/// <summary>
		/// Set by the item methods that schedule playingAnimFinish and cleared by it; Update checks
		/// for empty images only while it is true.
		/// </summary>
		private bool _isPlayingAnim;


		private void Start () 
		{
			// The card and its item both go up by two sorting steps, so the item keeps its order
			// relative to its card.
			cardItem1=item1.transform.parent.GetComponent<SpriteRenderer>();
			if(cardItem1!=null)
				cardItem1.sortingOrder+=2;

			if(item1!=null)
				item1.sortingOrder+=2;

			cardItem2=item2.transform.parent.GetComponent<SpriteRenderer>();
			if(cardItem2!=null)
				cardItem2.sortingOrder+=2;

			if(item2!=null)
				item2.sortingOrder+=2;

			anim=GetComponent<Animator>();

			_audioSource=GetComponent<AudioSource>();
			_soundController=SoundController.Instance;
			// Without an AudioSource the start volume setup is skipped.
			if(_audioSource==null)
				return;
			_audioSource.UnPause();
			_audioSource.volume=_soundController.volEffect;
		}

		private void OnEnable () 
		{
			// Subscribing here and unsubscribing in OnDisable keeps one handler per enable.
			MenuActions.PauseEvent += changeVolume;
			if(_audioSource==null)
				return;
			_audioSource.UnPause();
			_audioSource.volume=_soundController.volEffect;
		}

		private void OnDisable()
		{
			MenuActions.PauseEvent -= changeVolume;
		}

		/// <summary>
		/// When enter is true the effect sound is paused; when false it resumes and the current
		/// effect volume is applied again.
		/// </summary>
		private void changeVolume(bool enter)
		{
			if(_audioSource==null)
				return;
			if(enter)
				_audioSource.Pause();
			else
			{
				_audioSource.UnPause();
				_audioSource.volume=_soundController.volEffect;
			}
		}

		public void setImage1()
		{
			item1.sprite=_miniImage1;
			item1.color=_newColorimg1;
			if(!_isHoriImg1){
				cardItem1.sprite=normalCard;
			}else{
				cardItem1.sprite=horizontalCard;
			}
		}

		public void setImage1Replace()
		{
			item1.sprite=_miniImage2;
			item1.color=_newColorimg2;
			if(!_isHoriImg2){
				cardItem1.sprite=normalCard;
			}else{
				cardItem1.sprite=horizontalCard;
			}
		}

		public void setImage1Fusion()
		{
			// The result image is applied only while the Animator's base layer is in the
			// Item_fusion state, so a call from any other state leaves slot 1 unchanged.
			if(anim.GetCurrentAnimatorStateInfo(0).IsName("Item_fusion"))
			{
				item1.sprite=_miniImage3;
				item1.color=_newColorimg3;
				// Fusion results use the gold card backs instead of the normal ones.
				if(!_isHoriImg3){
					cardItem1.sprite=goldCard;
				}else{
					cardItem1.sprite=horizontalGoldCard;
				}
			}
		}

		public void setImage2()
		{			
			item2.sprite=_miniImage2;
			item2.color=_newColorimg2;
			if(!_isHoriImg2){
				cardItem2.sprite=normalCard;
			}else{
				cardItem2.sprite=horizontalCard;
			}
		}

		public void unsetImage1()
		{
			item1.sprite=null;
			cardItem1.sprite=null;
		}
		public void unsetImage2()
		{
			item2.sprite=null;
			cardItem2.sprite=null;
		}

		public void itemObtained(Sprite miniImage, Color imgColor,bool isHorizontal){
					
			// Drops any pending playingAnimFinish so that the new 1.5 second timer is the only one
			// running.
			CancelInvoke();

			_miniImage1=miniImage;
			_newColorimg1=imgColor;
			_isHoriImg1=isHorizontal;

			_isPlayingAnim=true;

			Invoke("playingAnimFinish",1.5f);

			if(soundObtained!=null){
				_audioSource.clip=soundObtained;
				_audioSource.loop=false;
				_audioSource.Play();
			}

			// Clearing the other triggers keeps one that is still queued from firing after this
			// one.
			anim.ResetTrigger("fusion");
			anim.ResetTrigger("replace");
			anim.ResetTrigger("fail");
			anim.SetTrigger("obtained");
		}

		/// <summary>
		/// Unlike the longer overload, this one keeps the earlier colors and orientation flags and
		/// sets neither the playing flag nor the timer.
		/// </summary>
		public void itemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage)
		{
			_miniImage1=oldImage;
			_miniImage2=newImage;
			_miniImage3=resultImage;

			if(soundFusion!=null){
				_audioSource.clip=soundFusion;
				_audioSource.loop=false;
				_audioSource.Play();
			}

			anim.ResetTrigger("obtained");
			anim.ResetTrigger("replace");
			anim.ResetTrigger("fail");
			anim.SetTrigger("fusion");

		}

		public void itemFusion(Sprite newImage, Sprite oldImage, Sprite resultImage,Color colorNewImg,Color coloroldImg,Color colorResultImg,bool newHori,bool oldHori,bool resulHori)
		{	
			CancelInvoke();

			_miniImage1=oldImage;
			_miniImage2=newImage;
			_miniImage3=resultImage;
			_newColorimg1=coloroldImg;
			_newColorimg2=colorNewImg;
			_newColorimg3=colorResultImg;
			_isHoriImg1=oldHori;
			_isHoriImg2=newHori;
			_isHoriImg3=resulHori;

			Debug.Log("---->color de la imagen uno: "+_newColorimg1);
			Debug.Log("---->color de la imagen dos: "+_newColorimg2);
			Debug.Log("---->color de la imagen tres: "+_newColorimg3);

			// If all three images are null, the animation is reset at once, but the fusion trigger
			// below is still set afterwards.
			if(_miniImage1==null && _miniImage2==null && _miniImage3==null)
			{
				Debug.Log("<color=white>---->Coloco pero las imagenes estan vacias</color>");

				cancelAnimations();
			}


			_isPlayingAnim=true;

			// The flag stays set for 3.5 seconds for fusion, 2.5 for replace, 1.5 for obtained and
			// 1 for fail.
			Invoke("playingAnimFinish",3.5f);


			if(soundFusion!=null){
				_audioSource.clip=soundFusion;
				_audioSource.loop=false;
				_audioSource.Play();
			}

			anim.ResetTrigger("obtained");
			anim.ResetTrigger("replace");
			anim.ResetTrigger("fail");
			anim.SetTrigger("fusion");
		}

		public void itemReplace(Sprite newImage, Sprite oldImage)
		{
			_miniImage1=oldImage;
			_miniImage2=newImage;

			if(soundReplace!=null){
				_audioSource.clip=soundReplace;
				_audioSource.loop=false;
				_audioSource.Play();
			}

			anim.ResetTrigger("fusion");
			anim.ResetTrigger("obtained");
			anim.ResetTrigger("fail");
			anim.SetTrigger("replace");
		}

		public void itemReplace(Sprite newImage, Sprite oldImage,Color newColorImg,Color oldColorImg,bool newIsHori,bool oldIsHori)
		{
			CancelInvoke();

			_miniImage1=oldImage;
			_miniImage2=newImage;

			_newColorimg1=oldColorImg;
			_newColorimg2=newColorImg;

			_isHoriImg1=oldIsHori;
			_isHoriImg2=newIsHori;

			_isPlayingAnim=true;

			Invoke("playingAnimFinish",2.5f);

			if(soundReplace!=null){
				_audioSource.clip=soundReplace;
				_audioSource.loop=false;
				_audioSource.Play();
			}

			anim.ResetTrigger("fusion");
			anim.ResetTrigger("obtained");
			anim.ResetTrigger("fail");
			anim.SetTrigger("replace");
		}

		public void itemFail()
		{
			CancelInvoke();
			// Only slot 1 changes, to the fail sprite; slots 2 and 3 keep their earlier values.
			_miniImage1=fail;

			_isPlayingAnim=true;

			Invoke("playingAnimFinish",1);

			if(soundFail!=null){
				_audioSource.clip=soundFail;
				_audioSource.loop=false;
				_audioSource.Play();
			}


			anim.ResetTrigger("fusion");
			anim.ResetTrigger("obtained");
			anim.ResetTrigger("replace");
			anim.SetTrigger("fail");
		}

		public void cancelAnimations()
		{
			item1.sprite=null;
			item2.sprite=null;
			_miniImage1=_miniImage2=_miniImage3=null;
			cardItem1.sprite=cardItem2.sprite=null;
			// Sends the Animator straight to the state named New State.
			anim.Play("New State");
		}

		public void playingAnimFinish()
		{
			_isPlayingAnim=false;
		}

		private void Update () 
		{
			// For example, calling itemFusion with three null sprites sets the flag, so
			// cancelAnimations runs every frame until playingAnimFinish clears the flag 3.5
			// seconds later.
			if(anim!=null)
				if(_isPlayingAnim && _miniImage1==null && _miniImage2==null && _miniImage3==null)
				{
					cancelAnimations();
				}
		}

	}	
}
