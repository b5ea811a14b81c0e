using UnityEngine;
using System.Collections;

public class TimeSlower : MonoBehaviour
{		
	//The end timescale to reach, we can modify this in the inspector if we want
	public float endTimescale = 0.3f;
	
	//The delay in seconds between the time slow effect starting to reach
	//the end of the effect, we can modify this in the inspector if we want
	public float slowDelay = 1.0f;
	
	//Smooth out the timescale by this amount each update
	//We can modify this in the inspector if we want
	public float changeSpeed = 6.0f;
	
	void OnTriggerEnter2D(Collider2D collider)
	{
		//If the player enters the collider we start the effect
		if(collider.tag == "Player"){
			
			//StartCoroutine is like StartFunction but when using it in this manner we can use IEnumerators
			//and WaitForSeconds to use.
			StartCoroutine("slowTimeEffect");
		}
	}
	
	IEnumerator slowTimeEffect()
	{	
		//We cache this to that we are not generating rubbish with creating a new one
		//Whenever we use "yield return new WaitForSeconds(0.1f);"
		WaitForSeconds waitSeconds = new WaitForSeconds(0.1f);
		
		//We are going to loop through this until the value hts the end timescale
		while(Time.timeScale > endTimescale){
			
			//We need to smooth out the slow transition, so subtract the changeSpeed
			//by time whenever we do it.
			Time.timeScale-=(changeSpeed * Time.deltaTime);
			
			//We are basically saying "Wait 0.1 seconds, but do the code in between" - return goes
			//to the place we must return to, in this case its to continue to do everything in between
			//the while statement
			yield return waitSeconds;
		}
		
		//Once we've reached the slowdown set endspeed, we want to wait for a little bit, so we say 
		//"Wait 1 second, but carry on doing everything in between"
		yield return new WaitForSeconds(slowDelay);
		
		//Once the slowDelay has ended, we start the transition back to normal
		while(Time.timeScale < 1){
			
			//Again smooth out the transition.
			Time.timeScale+=(changeSpeed * Time.deltaTime);

			//Again wait for 0.1 seconds until we continue to do everything in between the while loop
			yield return waitSeconds;
		}
		
		//When we reach the end of the while loop, we set the timescale back to the start
		Time.timeScale = 1;
	}
}
