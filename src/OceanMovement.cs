/*
 * Scrolls the textures of the first two children's renderers horizontally in opposite directions,
 * either steadily over time or back and forth along a sine. It needs at least two children with
 * Renderers.
 */
using UnityEngine;

    public class OceanMovement : MonoBehaviour
    {
        public enum MovementType { LINEAL, SINUSOIDAL };
        public MovementType movementType;

        public float speed;
        public float amplitude;
        private float _offset;

        private Renderer _oceanOpaque, _oceanTransparent;
        
        private void Start()
        {
            _oceanOpaque = transform.GetChild(0).GetComponent<Renderer>();
            _oceanTransparent = transform.GetChild(1).GetComponent<Renderer>();
        }

        private void Update()
        {
            if (movementType == MovementType.LINEAL)
            {
                // The LINEAL offset grows without bound: speed 0.1 at 10 seconds gives 1.
                _offset = Time.time * speed;
            }
            else
            {
                // Swings between -amplitude and +amplitude; for example, amplitude 0.2 stays
                // within ±0.2.
                _offset = amplitude * Mathf.Sin(Time.time * speed);
            }

            // Renderer.material gives each renderer its own material instance, so the shared
            // material asset is not changed.
            _oceanOpaque.material.SetTextureOffset("_MainTex", new Vector2(_offset, 0));
            _oceanTransparent.material.SetTextureOffset("_MainTex", new Vector2(-_offset, 0));
        }
    }
