/*
 * Shows a value as a horizontal bar by scaling a sprite's X axis in proportion to current over
 * maximum value. Awake records the bar's starting width. initialize sets the maximum and enables
 * updates, and updateValue rescales the bar and can make it visible. Visibility is set by giving
 * the bar and frame materials an alpha of 0 or 1.
 */
using UnityEngine;


    public class GenericSlideBar : MonoBehaviour
    {
        [SerializeField] private SpriteRenderer _bar;

        [SerializeField] private SpriteRenderer _frame;

        private int _pointsLife;
        private float _initialScaleX;

        private float _currentValue;
        private float _maxValue;
        private bool _initialized;

        private void Awake()
        {
            // Full-width scale; a value equal to the maximum maps back to exactly this width.
            _initialScaleX= this._bar.transform.localScale.x;
        }

        public void initialize(float maxValue, bool show= false)
        {
            _maxValue= maxValue;
            // The bar is not rescaled here, so it keeps its current scale until the next
            // updateValue.
            _currentValue= maxValue;

            if(!show) hideBar();

            _initialized= true;
        }

        public void finalize()
        {
            _initialized= false;
            hideBar();
        }

        public void updateValue(float newValue, bool show= true)
        {
            // Calls made before initialize, or after finalize, are logged and ignored.
            if(!_initialized)
            {
                Debug.Log("<color=red>Debe inicializar primero el componente GenericLifeBar antes de usarlo.</color>");
                return;
            }

            // Values outside 0 to maxValue are rejected without changing the bar.
            if(newValue<0 || newValue> _maxValue)
            {
                Debug.Log("<color=red>El parametro health no puede ser negativo o mayor a _maxHealth</color>");
                return;
            }
            Debug.Log("<color=red>updateValue: </color>" + newValue);
            _currentValue= newValue;

            updateBarScale();

            if(show) showBar();
        }

        public void hideBar()
        {
            _bar.material.color= new Color(1,1,1,0);
            _frame.material.color= new Color(1,1,1,0);
        }

        private void showBar()
        {
            _bar.material.color= new Color(1,1,1,1);
            _frame.material.color= new Color(1,1,1,1);
        }

        private void updateBarScale()
        {
            // E.g. start scale 2 with value 30 of 120 gives 2 * 0.25 = 0.5; Y and Z keep their
            // current values.
            float newScaleX= _initialScaleX * ( _currentValue/_maxValue );

            _bar.transform.localScale= new Vector3(newScaleX, 
                                                    _bar.transform.localScale.y, 
                                                    _bar.transform.localScale.z);
        }
    }
