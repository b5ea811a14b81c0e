/*
 * Fades a logo in and then scrolls this object upward until an end marker rises above world y = 0,
 * then raises eventAfterCredits one second later. init starts the coroutine, which fades the logo,
 * waits scrollingDelay and then sets the _isScrolling flag that Update polls each frame.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.Events;

public sealed class CreditsBehaviour : MonoBehaviour
{
	#region variables

	public float logoAppearDelay;
    public float appearLogoSpeed;
    public float scrollingDelay;
    public float scrollingSpeed;
    public SpriteRenderer _haimrikLogo;
    public Transform endIndicator;
    public SpriteRenderer _blackSquareThanks;
    private bool _isScrolling;

    public UnityEvent eventAfterCredits;

	#endregion // variables

	#region public methods

    public void init()
    {
        _haimrikLogo.color = new Color(255, 255, 255, 0);
        StartCoroutine("startLogoAppearing");
    }

    IEnumerator startLogoAppearing()
    {
        yield return new WaitForSeconds(logoAppearDelay);

        while(_haimrikLogo.color.a < 0.99f)
        {
            // Each frame Lerp closes a share of appearLogoSpeed × deltaTime of the remaining gap,
            // so alpha only approaches 1. The loop stops at 0.99 and the colour is then set to
            // exactly white.
            _haimrikLogo.color = Color.Lerp(_haimrikLogo.color, Color.white,
                                            appearLogoSpeed * Time.deltaTime);
            yield return new WaitForEndOfFrame();
        }

        _haimrikLogo.color = Color.white;
        yield return new WaitForSeconds(scrollingDelay);

        _isScrolling = true;
    }

    void Update()
    {
        if(_isScrolling)
        {
            transform.Translate(0, scrollingSpeed * Time.deltaTime, 0);

            // The test uses the marker's world y, not this object's. The flag is cleared before
            // the Invoke is scheduled, so the event is scheduled only once.
            if(endIndicator.position.y > 0f)
            {
                _isScrolling = false;
                Debug.Log(" --- Scrolling Finalizados --- ");
                Invoke("creditsFinalized", 1.0f);
            }
        }
    }

    void creditsFinalized()
    {
        if(eventAfterCredits != null)
        {
            eventAfterCredits.Invoke();
        }
    }

	#endregion // public methods
}
