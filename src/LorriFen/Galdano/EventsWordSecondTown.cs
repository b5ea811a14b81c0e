/*
 * Runs the second town events chosen by typeEvent. INIT_SECONDTOWN cuts the player's speed by a
 * factor of 2.5. CHANGE_ROOM fades generalObject's sprite in and loads the snake intro scene.
 * MOM_DEATH plays flickering lights around the player's shock walk and reaction animations, then
 * returns control and multiplies speed by 2.5, which undoes the INIT_SECONDTOWN slowdown only if
 * that ran first.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

namespace LorriFen.Galdano{


public class EventsWordSecondTown:EventsWordsTown{

	public ConversationController firtsConversation;

	protected override void doEvent(){
		switch(this.typeEvent){
		case eventsWords.CHANGE_ROOM:
			changeRoom();
			break;
		case eventsWords.MOM_DEATH:
			MomDeath();
			break;
		case eventsWords.INIT_SECONDTOWN:
			initSecondTown();
			break;
		default:
			break;
		}
	}

	protected virtual void initSecondTown(){
		// For example, a speed of 250 becomes 100, and momDeathEvent multiplies by 2.5 to give 250
		// again; running this twice without that leaves the player slower.
		_playerComponent.speed=_playerComponent.speed/2.5f;
	}

	protected virtual void changeRoom(){
		_playerComponent.setCanMove(false);
		
		StartCoroutine(baldwinConversationEvent());
	}

	protected virtual IEnumerator baldwinConversationEvent(){
		// Alpha starts at 0 and each frame lerps toward 1 by 20 times deltaTime of the remaining
		// gap, stopping within 0.01. At 60 fps each frame closes about a third of the gap.
		float initAlpha=0;
		float endAlpha=1;
		SpriteRenderer tempWall=this.generalObject.GetComponent<SpriteRenderer>();
		Color tempColor=tempWall.color;
		tempColor.a=initAlpha;
		tempWall.color=tempColor;

		while(Mathf.Abs(tempWall.color.a-endAlpha)>0.01f){
			float tempAlpha=Mathf.Lerp(tempWall.color.a,endAlpha,20*Time.deltaTime);
			tempColor.a=tempAlpha;
			tempWall.color=tempColor;
			yield return new WaitForEndOfFrame();
		}

		
		Application.LoadLevel("WordStage_IntroSnake_Baldwin");
		
	}

	protected virtual void MomDeath(){
		_playerComponent.setCanMove(false);
		StartCoroutine(momDeathEvent());
		
	}

	protected virtual IEnumerator momDeathEvent(){
		// Each off/on pair below blanks both lights and hides generalObject for 0.05 seconds,
		// giving three flickers before the slow relight.
		yield return new WaitForSeconds(0.5f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);
		
		
		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);

		


		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		

		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;

		// Adds 0.025 per frame, not per second, so the ramp from 0 to 3 takes 120 frames, about
		// two seconds at 60 fps.
		while(secondLigth.intensity<3f){
			secondLigth.intensity+=0.025f;
			yield return new WaitForEndOfFrame();
		}

		float _distPlayer=0f;
		this._playerComponent.animationManager.play("Haimrik_walkShock");
		// Walks the player right at 100 units per second until x reaches 30, playing the shock
		// walk animation.
		while(this._playerComponent.transform.position.x<30){
			_distPlayer=this._playerComponent.transform.position.x+100*Time.deltaTime;
			_playerComponent.transform.position=new Vector2(_distPlayer,_playerComponent.transform.position.y);
			yield return new WaitForEndOfFrame();
		}
		_playerComponent.animationManager.play("Haimrik_madeleineStart");
		yield return new WaitForSeconds(3f);

		_playerComponent.animationManager.play("Haimrik_madeleineIdle");
		yield return new WaitForSeconds(2.0f);

		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);
		

		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);
		
		
		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);
		yield return new WaitForSeconds(0.05f);
		
		
		
		this.listLigth[0].intensity=1;
		secondLigth.intensity=3;
		this.generalObject.SetActive(true);
		yield return new WaitForSeconds(0.05f);
		
		this.listLigth[0].intensity=0f;
		secondLigth.intensity=0f;
		this.generalObject.SetActive(false);

		_playerComponent.animationManager.play("Idle");

		while(secondLigth.intensity<3f){
			secondLigth.intensity+=0.025f;
			yield return new WaitForEndOfFrame();
		}



		
		// Control comes back only after the second flicker and relight have finished.
		_playerComponent.setCanMove(true);
		flashHideShowObject(this.lisToHide,this.lisToShow);


		this._playerComponent.speed=_playerComponent.speed*2.5f;
	}

}

}
