using UnityEngine;

namespace LorriFen.Galdano
{
	[RequireComponent(typeof(MoveCamereTown))]
	public class MainCamera: MonoBehaviour 
	{

		private float _ratioWidth;
		private float _sizeCamara;

		void Start()
		{
			//ajuste de la camara para que quede tal cual al resto de niveles de la 8va generacion
			Camera camara = GetComponent<Camera>();
			camara.orthographic = true;
			// A negative near plane also draws objects placed in front of the camera along z.
			camara.nearClipPlane = -100f;
			camara.farClipPlane = 100f;
			_ratioWidth = UnitySpaceUtils.getWidthRatio();
			// Half the screen height in pixels divided by the width ratio; for example height 1080
			// and ratio 1 gives size 540. Integer division happens before the float divide.
			_sizeCamara =  Screen.height/2/ _ratioWidth;
			Camera.main.orthographicSize = _sizeCamara;
		}
	}
}
