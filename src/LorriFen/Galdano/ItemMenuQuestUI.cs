/*
 * Drives one quest row in an accordion menu. `Awake` caches the `UIAccordionElement`. `init` fills
 * the title and objectives, sets the open state and registers `valueChanged` and `finished`, so
 * accordion toggles and finished transitions reach the callbacks passed to `init`, with this row
 * as the argument. A quest that is not in progress shows `line` and colours its title with
 * `questPassedColor`.
 */
using UnityEngine;
using UnityEngine.Events;
using System;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
	public class ItemMenuQuestUI : MonoBehaviour {

		public Text leftTitle;
		public Text leftContent;
		public Image line;

		public Color questPassedColor;

		private int _id;

		private QuestJson _questJson;
	
		private Action<bool, ItemMenuQuestUI> _cb;

		private UIAccordionElement _accordionElement;

		private UnityAction<ItemMenuQuestUI> _finishedAction;

		public void init(int id, UnityAction<ItemMenuQuestUI> finishedTween, Action<bool, ItemMenuQuestUI> cb, QuestJson questJson, string objectives, bool isInProgress){
			_id = id;
			_cb = cb;
			_finishedAction = finishedTween;
			name = "ItemQuest_" + id;
			_questJson = questJson;
			leftTitle.text = questJson.title;
			leftContent.text = objectives;
			setOn (isInProgress);
			_accordionElement.setUIAccordeon ();
			_accordionElement.onValueChanged.AddListener (valueChanged);
			_accordionElement.addEventFinished (finished);
			if (isInProgress) {
				line.enabled = false;
			} else {
				line.enabled = true;
				leftTitle.color = questPassedColor;
			}
		}

		void Awake(){
			_accordionElement = GetComponent<UIAccordionElement> ();
		}

		public void setOn (bool value)
		{
			// Covers a call made before `Awake` has cached the element, for example while the
			// object is still inactive.
			if (_accordionElement == null) {
				Awake ();
			}
			
			// Writing false before the target value makes each call pass through a false-to-value
			// assignment, even when `isOn` already equals `value`.
			_accordionElement.isOn = false;
			_accordionElement.isOn = value;

			if (!value) {
				setHover (value);
			}
				
		}

		public void setHover(bool value){
			Color color = Color.white;
			if (value) {
				// Highlight colour built from 0–255 RGB values 248, 253, 205; without hover both
				// panels go back to white.
				color = new Color (248/255f, 253/255f, 205/255f);
			}		
			leftTitle.transform.parent.GetComponent<Image>().color = color;
			leftContent.transform.parent.GetComponent<Image>().color = color;
		}

		private void valueChanged (bool isActived){
			_cb (isActived, this);
		}

		private void finished(){
			_finishedAction (this);
		}

		public int id{
			get{return _id;}
			set{_id = value;}
		}

		public QuestJson questJson{ get { return _questJson; } }

		public UIAccordionElement accordionElement{ get { return _accordionElement; } }		
	}
}
