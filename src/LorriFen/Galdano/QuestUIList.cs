/*
 * Draws the player's quests as a column of rows under its own transform. Each row is a background
 * sprite with a name label, keyed by quest id. It drives a QuestUIObjs panel that shows the
 * objectives of the selected row. Rows are addressed by sibling index, which also sets their
 * height: y = 3 − 1.5 × index. Selecting a row swaps its sprite and shows the matching objectives,
 * and every add or remove reselects the top row and resets QuestUI's cursor.
 */
namespace LorriFen.Galdano
{    
	using UnityEngine;
	using System.Collections.Generic;
	using Rewired;


	public class QuestUIList : MonoBehaviour
	{

		public Sprite spriteQuestFond;
		public Sprite spriteSelectQuest;
		public GameObject questObjts;

        private QuestUIObjs _questObjts;
		private int _selectQuest;
        private QuestUI _parent;

        private Dictionary<int, GameObject> _idAndGameObject = new Dictionary<int, GameObject>(); 

        /// <summary>
        /// Creates the objectives panel under the main camera and keeps the QuestUI on parent so
        /// its cursor can be reset.
        /// </summary>
        public void init(GameObject parent)
        {
            GameObject questsObjs = Instantiate(questObjts) as GameObject;
            questsObjs.transform.parent = Camera.main.transform;
            _questObjts = questsObjs.GetComponent<QuestUIObjs>();
            _questObjts.init();
            _parent = parent.GetComponent<QuestUI>();

        }

        

        public void createQuestUI(Quest quest)
        {
			// Inactive or invisible quests, and ids already shown, get no row.
			if(quest.infoQuest.state == ((int)(Quest.QuestState.INACTIVED)).ToString() || quest.infoQuest.isInvisible)
			{
				Debug.Log("Quest inactiva o invisoble con Id " + quest.id);
				return;
			}
			GameObject _questUIObj;
			if(_idAndGameObject.TryGetValue(quest.id, out _questUIObj))
			{
				Debug.Log("<color=red>Esta Quest ya esta asignada, Id " + quest.id + " repetida (QuestUIList)</color>");
				return ;
			}

            GameObject goQuest = new GameObject("Quest_" + quest.id);
            goQuest.transform.parent = transform;
            // The new row is the last child, so the third row (index 2) sits at y = 3 − 3 = 0.
            goQuest.transform.localPosition = new Vector2(0, 1.5f * (-(goQuest.transform.GetSiblingIndex())) + 3f);
			goQuest.transform.localScale = new Vector2(10f, 2f);
			SpriteRenderer sr = goQuest.AddComponent<SpriteRenderer>();
			sr.sprite = spriteQuestFond;
			sr.sortingLayerName = "FirstPlane";
			sr.sortingOrder = 1;

            GameObject go = new GameObject("Text");
            go.transform.parent = goQuest.transform;
            go.transform.localPosition = new Vector2(0, 0);
            go.transform.localScale = new Vector2(0.05f, 0.05f);
            TextMesh tm = go.AddComponent<TextMesh>();
            tm.anchor = TextAnchor.MiddleCenter;
            tm.color = Color.black;
            tm.fontSize = 20;
            go.GetComponent<MeshRenderer>().sortingLayerName = "FirstPlane";
            go.GetComponent<MeshRenderer>().sortingOrder = 2;
            tm.text = quest.name;

            // The objectives are built under the same id, then the highlight moves to row 0.
            _idAndGameObject.Add(quest.id, goQuest);
            _questObjts.createObjectivesUI(quest.listObj, quest.id);
			unSelectQuest(_selectQuest);
			selectQuest(0);
            _selectQuest = 0;
            _parent.resetPos();
        }

        public void removeQuestUI(int id)
        {              
			GameObject _questUIObj;
            if(_idAndGameObject.TryGetValue(id, out _questUIObj))
            {
                int currentPos = _questUIObj.transform.GetSiblingIndex();
                // With other rows left, the highlight moves: removing row 0 highlights row 1,
                // otherwise row 0 is highlighted.
                if (transform.childCount > 1)
                {
                    unSelectQuest(_selectQuest);
                    if (_questUIObj.transform.GetSiblingIndex() == 0)
                    {
                        selectQuest(1);
                        // Row 1 moves up to index 0 once the removed row is gone.
                        _selectQuest = 0;
                    }
                    else
                    {
                        selectQuest(0);
                    }

                }
			
    			Destroy(_questUIObj);
                // Destroy takes effect at the end of the frame, so the removed row still counts in
                // childCount. The rows after it are shifted up one slot by index: the child at
                // index 3 moves to y = 3 − 1.5 × 2 = 0.
                for(int index = currentPos + 1; index< transform.childCount; index++)
                {
                    transform.GetChild(index).transform.localPosition = new Vector2(0, 1.5f * (-(index - 1)) + 3f); ;
                }
                            

                _idAndGameObject.Remove(id);
                _questObjts.removeQuest(id);
                _parent.resetPos();
            }
            else
            {
                Debug.Log("<color=red>No se pudo borrar la Quest, no se encontro la Id </color>" + id);
            }

		}

		/// <summary>
		/// pos is a child index and must exist; the row's own SpriteRenderer is found before the
		/// label's, since the label has none.
		/// </summary>
		public void selectQuest(int pos)
		{
			transform.GetChild(pos).GetComponentInChildren<SpriteRenderer>().sprite = spriteSelectQuest;
			_questObjts.showObjectives(pos);
			_selectQuest = pos;
		}

		public void unSelectQuest(int pos)
		{
			transform.GetChild(pos).GetComponentInChildren<SpriteRenderer>().sprite = spriteQuestFond;
			_questObjts.hideObjectives(pos);
		
		}

        /// <summary>
        /// Counts registered rows, which QuestUI uses as the upper bound for its cursor.
        /// </summary>
        public int getChilds()
        {
            return _idAndGameObject.Count;
        }

		public QuestUIObjs getQuestObjtv()
		{
			return _questObjts;
		}
	}
}
