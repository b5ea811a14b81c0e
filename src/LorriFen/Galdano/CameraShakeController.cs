/*
 * Shakes the main camera's parent object through iTween, using per-event presets set in the
 * inspector. Each preset Vector3 packs the x amplitude, the y amplitude and the duration in z.
 * Awake keeps the first awakened component as the static instance and destroys the game object of
 * any later one, and GetInstance hands that instance to callers. The shakes started with a name
 * (shakeBeam and shake) can be ended early by passing the same name to stopShakeByName.
 */
using UnityEngine;
using System;

namespace LorriFen.Galdano
{
    public class CameraShakeController : MonoBehaviour
    {
        private static CameraShakeController instance = null;

        /// <summary>
        /// In every preset, x and y are the iTween shake amounts per axis and z is the duration in
        /// seconds.
        /// </summary>
        public Vector3 infoPistol;
        public Vector3 infoShotGun;
        public Vector3 infoEnemyExplo;
        public Vector3 infoDoor;
        public Vector3 infoBarrel;
        public Vector3 infoBeam;
        public Vector3 infoBeamExplosion;

        public static CameraShakeController GetInstance()
        {
            if (instance == null)
            {
                instance = new CameraShakeController();
            }
            return instance;
        }

        void Awake()
        {
            if (instance == null)
            {
                instance = this;
            }
            else if (instance != this)
            {
                // The whole game object is destroyed, not just this component, so anything else on
                // it goes too.
                GameObject.Destroy(this.gameObject);
            }
        }

        public void shakePistol()
        {
            // Targets the camera's parent, so Camera.main must have a parent transform or this
            // throws.
            iTween.ShakePosition(Camera.main.transform.parent.gameObject, 
            iTween.Hash("x", infoPistol.x, "y", infoPistol.y, "time", infoPistol.z));
        }

        public void shakeShotgun()
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("x", infoShotGun.x, "y", infoShotGun.y, "time", infoShotGun.z));
        }

        public void shakeEnemyExplo()
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("x", infoEnemyExplo.x, "y", infoEnemyExplo.y, "time", infoEnemyExplo.z));
        }

        public void shakeDoor()
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("x", infoDoor.x, "y", infoDoor.y, "time", infoDoor.z));
        }

        public void shakeBarrel()
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("x", infoBarrel.x, "y", infoBarrel.y, "time", infoBarrel.z));
        }

        public void shakeBeam(String name)
        {
            // The tween name lets a later stopShakeByName call end this shake before its time runs
            // out.
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("name", name, "x", infoBeam.x, "y", infoBeam.y, "time", infoBeam.z));
        }

        public void shakeBeamExplosion()
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("x", infoBeamExplosion.x, "y", infoBeamExplosion.y, "time", infoBeamExplosion.z));
        }

        public void shake(float x, float y, float time , String tweenName)
        {
            iTween.ShakePosition(Camera.main.transform.parent.gameObject,
            iTween.Hash("name", tweenName, "x", x, "y", y, "time", time));
        }
        public void stopShakeByName(String name)
        {

            // Returns without touching iTween when there is no main camera.
            if(Camera.main == null || Camera.main.gameObject == null)
            {
                return;
            }

            iTween.StopByName(name);
        }
    }
}
