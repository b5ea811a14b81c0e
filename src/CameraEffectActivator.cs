/*
 * Starts a camera move when the player enters this object's 2D trigger. Awake caches the camera
 * component, OnTriggerEnter2D filters by tag, and activateEffect picks the action from effectType.
 */
using UnityEngine;
using LorriFen.Galdano;

public class CameraEffectActivator : MonoBehaviour 
{
    public enum EffectType
    {
        GOTO_AND_AIM,
        ZOOM_TO_POINT,
        EARTHQUAKE                
    }

    public EffectType effectType;
    public Transform cameraPosition;
    public Transform cameraTarget;
    public float zoomDuration;

    public bool activateOnce;

    CameraWordsLevel _camera;

    bool _activated;

    void Awake()
    {
        // Looked up once from the MainCamera-tagged camera, which must exist and carry
        // CameraWordsLevel at Awake.
        _camera = Camera.main.GetComponent<CameraWordsLevel>();        
    }

    void OnTriggerEnter2D(Collider2D collider)
    {
        if(_activated)
        {
            return;
        }

        if(collider.tag == "Player")
        {
            activateEffect();
        }      
    }

    void activateEffect()
    {
        switch(effectType)
        {
            case EffectType.GOTO_AND_AIM:

                _camera.gotoAndAim(cameraPosition, cameraTarget,zoomDuration);
                // Once this is set, later trigger entries return early, so the move plays at most
                // once.
                _activated = true;

                break;

            case EffectType.ZOOM_TO_POINT:

                break;

            case EffectType.EARTHQUAKE:
                break;
        }
    }          
}
