/*
 * Menu entries built on Element recolour their first child Text for normal, hover, selected and
 * disabled looks. They can also toggle an attached Button's interactable flag. The value hooks are
 * empty in the base class; ElSlider overrides them to step currentVal inside 0..max and fire its
 * add or remove event. ElSelectable fires its event when shown as selected. Awake caches the
 * Selectable, Text and Button components that the colour methods use.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;

namespace LorriFen.Galdano
{
    /// <summary>
    /// Runs the base recolour first and then invokes _event.
    /// </summary>
    public class ElSelectable : Element
    {
        public UnityEvent _event;

        public override void showSeleted()
        {
            base.showSeleted();
            _event.Invoke();
        }

    }

    public class ElSlider : Element
    {
        public int max;
        public UnityEvent addEvent;
        public UnityEvent removeEvent;
        public Transform feather;

        /// <summary>
        /// Increments first and then checks the result. addEvent fires only when the new value is
        /// still at or below max; otherwise the value is pulled back to max with no event. For
        /// example, with max 5 a value of 5 becomes 6, is reset to 5, and nothing fires.
        /// </summary>
        public override void addVal()
        {
            currentVal++;

            if (currentVal <= max)
            {
                addEvent.Invoke();
               
            }
            else
            {
                currentVal = max;
            }
            Debug.Log("AddVal Slider: " + currentVal);

        }

        /// <summary>
        /// Mirrors addVal with a floor of 0. From 0 the value drops to -1, is reset to 0, and
        /// removeEvent is not raised.
        /// </summary>
        public override void removeVal()
        {
            currentVal--;
            if (currentVal >= 0)
            {
                removeEvent.Invoke();
            }
            else
            {
                currentVal = 0;
            }

            Debug.Log("removeVal Sound slider: " + currentVal);
        }

        /// <summary>
        /// A pointer x left of the feather transform's x steps down. Anything else, including an
        /// equal x, steps up.
        /// </summary>
        public override void selectToRemoveOrAdd()
        {
            Debug.Log("selectToRemoveOrAdd Input.mousePosition: " + Input.mousePosition);
            Debug.Log("selectToRemoveOrAdd feather: " + feather.position);
            if (Input.mousePosition.x < feather.position.x )
            {
                removeVal();
            }
            else
            {
                addVal();
            }
        }
        /// <summary>
        /// The label shows the raw float, but currentVal keeps it truncated toward zero. For
        /// example, 3.7 displays "3.7" and stores 3.
        /// </summary>
        public override void updateValue(float value)
        {
            if(textVal != null)
            {
                textVal.text = value.ToString();
            }

            currentVal = (int)value;
        }

        /// <summary>
        /// Changes only the label; currentVal is left unchanged.
        /// </summary>
        public override void updateValue(string value)
        {
            if (textVal != null)
            {
                textVal.text = value;
            }
        }
    }

    [System.Serializable]
    public class Element : MonoBehaviour
    {
        public enum TypeEl
        {
            SLIDER,
            SELECTABLE
        }

        public int currentVal;
        Text _text;
        public Text textVal;
        int _index;

        AudioSource _audioMusic;
        protected bool canSelect;
        public bool isEnabled = true;

        protected SoundController _soundController;
        protected Button _buttonComponent;
        public UnityEvent OnInit;

        public Color normal;
        public Color selected;
        public Color disabled;
        public bool selectedButton;
        Selectable _selectableComp;

        /// <summary>
        /// _text is the first Text found on this object or its children, and every colour method
        /// writes to it.
        /// </summary>
        private void Awake()
        {
            _selectableComp = GetComponent<Selectable>();
            _text = GetComponentInChildren<Text>();
            _buttonComponent = GetComponent<Button>();
        }

        private void Start()
        {
        }

        public void showWhite()
        {
            _text.color = Color.white;
        }

        /// <summary>
        /// Besides recolouring, this moves UI focus to this element's Selectable.
        /// </summary>
        public void showHover()
        {
            _text.color = selected;
            _selectableComp.Select();
        }

        public void open()
        {

            OnInit.Invoke();
        }


        /// <summary>
        /// The colour is reset first. Elements without a Button get only that reset.
        /// </summary>
        public void isInteractButton(bool isInteract)
        {
            showNormal();
            if(_buttonComponent == null)
            {
                return;
            }
            _buttonComponent.interactable = isInteract;
        }

        /// <summary>
        /// Elements with a Button always show white; those without one use the normal colour.
        /// </summary>
        public void showNormal()
        {
            if(_buttonComponent == null)
            {
                _text.color = normal;
            }
            else
            {
                showWhite();
            }
        }

        public void showDisableColor()
        {
            _text.color = disabled;
        }

        public void showDisable()
        {
            // showNormal inside this call resets the colour to white or normal, so the disabled
            // colour is set after it.
            isInteractButton(false);
            _text.color = disabled;
        }

        /// <summary>
        /// Returns this element when it is flagged selectedButton, and null otherwise.
        /// </summary>
        public Element getButtonSelect()
        {
            if(selectedButton)
            {
                return this;
            }
            return null;
        }

        /// <summary>
        /// These value hooks do nothing in the base class; ElSlider overrides them.
        /// </summary>
        public virtual void addVal()
        {

        }

        public virtual void removeVal()
        {

        }

        public virtual void updateValue(float value)
        {

        }

        public virtual void updateValue(string value)
        {

        }

        public virtual void selectToRemoveOrAdd()
        {

        }

        /// <summary>
        /// The base selection only recolours the label; ElSelectable adds its event after this.
        /// </summary>
        public virtual void showSeleted()
        {
            _text.color = selected;
            
        }




    }
}
