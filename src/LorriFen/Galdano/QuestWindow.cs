/*
 * Shows the available quests as a list of rows with a detail panel, driven by buttons polled each
 * frame. OnEnable routes input to the quest category and calls init. init pairs pooled
 * ItemMenuQuestUI rows with quests from the converter's shared list, puts the rows it shows into
 * _listItems and selects one. up and down move _currentIndex through _listItems, and changePosY
 * tweens the list while _isMoving blocks input. init reverses the shared list in place and
 * OnDisable reverses it again, then recreates the control and the row list so the next enable
 * rebuilds everything.
 */
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace LorriFen.Galdano
{
    public class QuestWindow : MonoBehaviour
    {
        public GameObject content;
        public GameObject itemQuest;
        public Text detailTitle;
        public Text detailContent;
        public Scrollbar scrollbarLeft;
        public Scrollbar scrollbarRight;

        public Image stateImg;
        /// <summary>
        /// Cards for objectives that return an item; setContentPanelRight resets them all, then
        /// fills them in order.
        /// </summary>
        public List<ObjectiveCard> listImgObj;
        public Image img;

        private Transform _newPos;
        private bool _isMoving;
        private UIAccordion _accordion;
        /// <summary>
        /// Index into _listItems, not into the pooled rows or the quest list; the two differ when
        /// earlier quests are skipped.
        /// </summary>
        private int _currentIndex;
        private Control _control;
        /// <summary>
        /// Rows actually shown, in display order; only Awake, also run from OnDisable, replaces it
        /// with an empty list.
        /// </summary>
        private List<ItemMenuQuestUI> _listItems;
        private bool _isInit;


        private List<ItemMenuQuestUI> _listObjItemQuest;

        /// <summary>
        /// Also called from OnDisable, so each enable starts with a fresh Control and an empty row
        /// list.
        /// </summary>
        void Awake()
        {
            _control = new Control();
            _listItems = new List<ItemMenuQuestUI>();
        }

        //Mueve la posici√≥n de Items en la lista hacia un Rect inicial
        private void setInitPosContainer()
        {
            _listObjItemQuest = new List<ItemMenuQuestUI>(GetComponentsInChildren<ItemMenuQuestUI>(true));
            // Expects at least one row; the container holding the first row is moved onto its own
            // parent's position.
            _listObjItemQuest[0].transform.parent.position = _listObjItemQuest[0].transform.parent.parent.position;
        }

        void init()
        {
            // _isInit is set only at the end, so an early return lets init run again on the next
            // enable.
            if (_isInit || !GlobalValues.getBool(ConstValues.CAN_SHOW_QUEST)) return;

            Debug.Log("Lista de Quest disponible");

            setInitPosContainer();

            var description = string.Empty;
            ItemMenuQuestUI item = null;
            List<QuestJson> listTemp = ConverterJson.instance().currentQuestList;

            // TrueForAll is true on an empty list, so an empty list closes the window like a list
            // whose quests are all in state "0".
            if (listTemp == null || listTemp.TrueForAll(q => q.state == "0"))
            {
                Debug.Log("No se encontraron Quest disponibles");
                close(string.Empty);
                return;
            }

            stateImg.enabled = true;

            //Se resetan los valores 
            _listObjItemQuest.ForEach(itemAux => { itemAux.gameObject.SetActive(false); });
            listImgObj.ForEach(card => { card.finalice(); });

            // Reverses the converter's own list, so every other reader sees the new order.
            listTemp.Reverse();

            var onSelectDefault = false;
            var index = 0;
            // Pooled row i is paired with quest i; with 5 rows and 8 quests, quests 5 to 7 are
            // never shown.
            for (var i = 0; i < _listObjItemQuest.Count; i++)
            {
                if (i >= listTemp.Count) continue;

                // Only quests in state "2" or "4" get a row; state "4" also marks the row to
                // select.
                if (listTemp[i].state != 2.ToString() && listTemp[i].state != 4.ToString()) continue;

                if (listTemp[i] == null || listTemp[i].isInvisible) continue;
                item = _listObjItemQuest[i];
                item.transform.parent = content.transform;

                description = asignQuestObjective(listTemp[i]);
                var onSelect = listTemp[i].state == 4.ToString();
                _listItems.Add(item);
                // The row gets i, the quest slot, while the selection uses index, the count of
                // rows shown so far: if quests 0 and 1 are skipped, quest 2 gets i 2 and index 0.
                item.init(i, completeTween, onChangedItem, listTemp[i], description, onSelect);
                item.gameObject.SetActive(true);
                if (onSelect)
                {
                    // With several state "4" quests each is set on, but the last one becomes
                    // _currentIndex.
                    _currentIndex = index;
                    onSelectDefault = onSelect;

                    item.setOn(true);
                    item.setHover(true);

                    setContentPanelRight(item);
                }

                index++;
            }

            // With no row shown the window closes, as it does when no quest is available.
            if (_listItems.Count == 0)
            {
                close(string.Empty);
                return;
            }

            if (!onSelectDefault)
            {
                _currentIndex = 0;
                _listObjItemQuest[_currentIndex].setOn(true);

                setContentPanelRight(_listItems[_currentIndex]);
            }

            _accordion = GetComponent<UIAccordion>();
            _isInit = true;
        }

        // retorna el texto a ser asignado en la descripcion del Quest correspondiente
        private string asignQuestObjective(QuestJson qJson)
        {
            // Visible objectives in state "2" are wrapped in red rich-text tags, those in "0" or
            // "4" are added plain, and other states are left out: A in "2", B in "0" and C in "1"
            // give "<color=red>A</color> \nB\n".
            var description = string.Empty;
            foreach (var questAux in qJson.objectives)
            {
                if (questAux.isInvisible) continue;

                if (questAux.stateObj == 2.ToString())
                    description += "<color=red>" + questAux.descriptionObj + "</color> \n";
                else if (questAux.stateObj == 0.ToString() || questAux.stateObj == 4.ToString())
                    description += questAux.descriptionObj + "\n";
            }

            return description;
        }

        //Recorre la lista Json, agrega cada quest a la lista recibida
        //y la retorna
        private List<QuestJson> processQuest(List<QuestJson> listTemp)
        {
            // Appends every quest of the converter's list to the given list and returns that same
            // list; the current quest and the parsed id do not change the result.
            var currentQuest = QuestController.instance().getCurrentQuest();

            foreach (var quest in ConverterJson.instance().currentQuestList)
            {
                var id = 0;
                int.TryParse(quest.id, out id);

                listTemp.Add(quest);
            }

            return listTemp;
        }

        void onChangedItem(bool value, ItemMenuQuestUI item)
        {
            Debug.Log("<color=lime>OnChabgedItem</color>");
        }

        private void OnEnable()
        {
            _control.setCategory(CategoryControl.Category.Quest);
            if (!_isInit) init();
        }

        void OnDisable()
        {
            // Clearing _isInit makes the next OnEnable rebuild the rows.
            _isInit = false;

            Awake();
            if (ConverterJson.instance().currentQuestList != null)
                ConverterJson.instance().currentQuestList.Reverse();
            _control.setCategory(CategoryControl.Category.Default);
        }

        void close(string name)
        {
            // Hiding the parent disables this window too, which runs OnDisable.
            transform.parent.gameObject.SetActive(false);
        }

        // Update is called once per frame
        void Update()
        {
            _control.detectButtonDown(RewiredActions.Back, close, false);
            _control.detectButtonDown(RewiredActions.ItemDown, down, false);
            _control.detectButtonDown(RewiredActions.ItemUp, up, false);
            _control.detectButtonDown(RewiredActions.SelectItemQuest, selectItem, false);
        }

        void selectItem(string name)
        {
            if (_isMoving) return;
            // openItem is invoked by name, so renaming it breaks selection.
            Invoke("openItem", 0.2f);
        }

        void changePosY()
        {
            var item = _listItems[_currentIndex].transform;
            var listContent = item.parent;
            var newPos = listContent.position;
            var itemPos = item.position;
            var topPanelPos = listContent.parent.position;
            var heightContainer = listContent.parent.GetComponent<RectTransform>().sizeDelta.y;

            // Shifts the list by the gap between the panel top and the selected row: panel top y
            // 500, row y 300 and list y 500 give a target of 700.
            var changePos = topPanelPos.y - itemPos.y;
            newPos.y += changePos;

            var newPosAux = topPanelPos.y + listContent.GetComponent<RectTransform>().sizeDelta.y - heightContainer;
            img.transform.position = topPanelPos;

            // The move happens only while the target stays below top + list height - panel height;
            // with heights 800 and 400 the limit is 900, so 700 moves and 950 would not.
            if (newPos.y < newPosAux)
            {
                _isMoving = true;
                iTween.MoveTo(listContent.gameObject, iTween.Hash("position", newPos, "time", 0.3F, "easetype",
                    iTween.EaseType.easeOutQuad, "oncomplete", "test", "oncompletetarget", gameObject));
            }
        }

        void test()
        {
            Debug.Log("QuestWindows.Test");
            // iTween completion callback named in changePosY; clearing the flag re-enables up,
            // down and select.
            _isMoving = false;
        }

        void up(string name)
        {
            Debug.Log("QuestWindows.Up Current Index: " + _currentIndex);
            if (_currentIndex == 0 || _isMoving) return;

            // With the current row's accordion open, a press only closes it; the next press moves
            // the selection.
            if (_listItems[_currentIndex].accordionElement.isOn)
            {
                Debug.Log("QuestWindows.Up: " + _currentIndex);
                _listItems[_currentIndex].accordionElement.isOn = false;
                return;
            }

            var old = _currentIndex;
            _currentIndex--;

            if (_currentIndex < 0)
                _currentIndex = 0;

            changeHoverAndPos(old);
        }


        void down(string name)
        {
            if (_currentIndex == _listItems.Count - 1 || _isMoving) return;
            if (_listItems[_currentIndex].accordionElement.isOn)
            {
                Debug.Log("QuestWindows.Down: " + _currentIndex);
                _listItems[_currentIndex].accordionElement.isOn = false;
                return;
            }

            var old = _currentIndex;
            _currentIndex++;

            if (_currentIndex == _listItems.Count - 1)
            {
                _currentIndex = _listItems.Count - 1;
            }

            changeHoverAndPos(old);
        }

        void changeHoverAndPos(int index)
        {
            // The old row is turned off and the new one only hovered; selectItem opens it later.
            _listItems[index].setOn(false);
            _listItems[_currentIndex].setHover(true);
            changePosY();
        }

        void openItem()
        {
            Debug.Log("OpenItem: " + _listItems[_currentIndex].accordionElement.isOn);
            _listItems[_currentIndex].setOn(true);
            setContentPanelRight(_listItems[_currentIndex]);
        }

        void completeTween(ItemMenuQuestUI item)
        {
            // The right scrollbar always goes to 1; the left one goes to 0 only on the last row.
            if (_currentIndex == _listItems.Count - 1)
            {
                scrollbarLeft.value = 0f;
            }

            scrollbarRight.value = 1f;
        }

        void setContentPanelRight(ItemMenuQuestUI item)
        {
            detailTitle.text = item.leftTitle.text;
            detailContent.text = item.questJson.description;
            stateImg.enabled = item.line.enabled;
            // Cards are reset before refilling, so cards from a previous quest do not remain.
            listImgObj.ForEach(card => { card.finalice(); });
            if (item.questJson == null) return;
            foreach (var objAux in item.questJson.objectives)
            {
                if (!objAux.returnItem) continue;
                foreach (var card in listImgObj)
                {
                    // Each returnItem objective takes the first card whose GameObject is inactive
                    // at that moment, then the inner loop breaks.
                    if (card.gameObject.activeSelf) continue;

                    var currentSprite = FindObjectOfType<SpriteCollection>().find(objAux.spriteName);
                    // A card is flagged when its objective is in state "2".
                    var getObjStatus = objAux.stateObj == 2.ToString();
                    card.init(currentSprite, objAux.spriteName, getObjStatus);
                    break;
                }
            }
        }
    }
}
