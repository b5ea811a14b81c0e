/*
 * On the first collider entering this trigger, this freezes the player and fades out. showMsg then
 * shows the message object, starts a fade back in that restores movement, and 2 s later hides the
 * message, the goblins and masamba. desappearItems deactivates every listed item and re-enables
 * jumping.
 */
using UnityEngine;

namespace LorriFen.Galdano
{
public class WorldWordCave : MonoBehaviour {
    Player _playerComponent;
    Fade _fade;
    bool _isEnter;
    public GameObject msgTemp;
    public GameObject goblins;
    public GameObject masamba;
    public GameObject[] itemsToDesapear;
    public Transform finalWall;

	// Use this for initialization
	void Start () {
        _playerComponent = FindObjectOfType<Player>();
        _fade = Camera.main.GetComponent<Fade>();
	}

    void OnTriggerEnter2D(Collider2D col)
    {
        if (!_isEnter)
        {
			_playerComponent.setCanMove(false);
            _isEnter = true;
            _fade.startFade(false, 3, 0, showMsg);
            
        }
        
    }

    void showMsg()
    {
        msgTemp.SetActive(true);
        _fade.startFade(true, 3, 3, afterFade);
        Invoke("removeMsg", 2);
    }

    void afterFade()
    {
        _playerComponent.setCanMove(true); 
    }

    void removeMsg()
    {
        msgTemp.SetActive(false);
        goblins.SetActive(false);
        masamba.SetActive(false);
    }

    public void desappearItems()
    {
        for (int j = 0; j < itemsToDesapear.Length; j++)
        {
            itemsToDesapear[j].SetActive(false);
        }
        // Looks the player up here if Start has not run yet when desappearItems is called.
        if(_playerComponent == null)
        {
            _playerComponent = FindObjectOfType<Player>();
        }
        _playerComponent.canJump = true;
    }
}
}
