/*
 * Builds and maintains a quest objectives HUD. A signboard under the main camera shows one
 * current-objective line, and each quest gets a child container with one row per visible
 * objective, holding a check sprite and a text. init must run first to create the signboard and
 * measure its sprites. createObjectivesUI then registers quests in two dictionaries keyed by quest
 * id, checkObjectiveUI ticks objectives and moves the signboard text on, and removeQuest tears a
 * quest down. Whenever the shown text changes, the middle sign piece is stretched or shrunk in
 * steps until its estimated width fits the text plus a margin.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class QuestUIObjs : MonoBehaviour
    {
        GameController _gameController;
        bool _secondTown;
        public Sprite spriteCheckList;
        public GameObject currentObjective;
        GameObject _instanceCurrentObjective;
        /// <summary>
        /// Maps quest id to a map from objective id to that objective's row object; filled by
        /// createObjectivesUI and read by checkObjectiveUI.
        /// </summary>
        Dictionary<int, Dictionary<int, GameObject>> _idAndDictionary = new Dictionary<int, Dictionary<int, GameObject>>();
        /// <summary>
        /// Maps quest id to the quest's container object; createObjectivesUI also uses it to reject
        /// a quest id that is already registered.
        /// </summary>
        Dictionary<int, GameObject> _idAndGameObject = new Dictionary<int, GameObject>();

        int i = 1, j = 1;
        /// <summary>
        /// Sibling index of the quest container treated as shown; checkObjectiveUI hides any other
        /// container again after ticking it.
        /// </summary>
        int _selectQuest;
        TextMesh _textCurrentObjective;
        GameObject _finalSprite, _middleSprite, _firstSprite;
        /// <summary>
        /// Set for two seconds by rewardChangeText, so that setCurretnTextObjective leaves the
        /// reward text in place.
        /// </summary>
        bool _isEnter;
        /// <summary>
        /// Widths of the left and middle sign pieces in sprite pixels; _totalSize is 80% of their
        /// sum and is compared with the text width plus _offsetTextSize.
        /// </summary>
        float _sizeFirtImage, _sizeLastImage = 0f, _sizeMiddleImage = 0f, _totalSize = 0f, _sizeText = 0f;
        float _offsetTextSize = 25f;

        public void init()
        {
            if (_gameController == null)
            {
                _gameController = GameController.instance;
            }

            // Read once here; createObjectivesUI and createObjective use it to add a z of 900 to
            // the objects they create.
            _secondTown = _gameController.secondTown;
            var objectCurrent = Instantiate(currentObjective) as GameObject;
            _instanceCurrentObjective = objectCurrent;
            // The signboard is parented to the main camera so it moves with it; a perspective
            // camera gets a local z of 900 so the board sits at a distance along its view.
            objectCurrent.transform.parent = Camera.main.transform;
            if (Camera.main.orthographic)
            {
                objectCurrent.transform.localPosition = new Vector3(-114f, 470f, 0);
            }
            else
            {
                objectCurrent.transform.localPosition = new Vector3(-114f, 470f, 900);
            }

            // Children are told apart by component or by name: the TextMesh child becomes the
            // current-objective text, and the three ObjectiveHud pieces record their sprite
            // widths.
            foreach (Transform child in objectCurrent.transform)
            {
                if (child.GetComponent<TextMesh>() != null)
                {
                    _textCurrentObjective = child.GetComponent<TextMesh>();
                    child.GetComponent<MeshRenderer>().sortingLayerName = "FirstPlane";
                    _textCurrentObjective.anchor = TextAnchor.MiddleCenter;
                    _textCurrentObjective.fontSize = 40;
                }
                else if (child.name == "ObjectiveHudRight")
                {
                    _finalSprite = child.gameObject;
                    _sizeLastImage = _finalSprite.GetComponent<SpriteRenderer>().sprite.rect.size.x;
                }
                else if (child.name == "ObjectiveHudCenter")
                {
                    _middleSprite = child.gameObject;
                    _sizeMiddleImage = _middleSprite.GetComponent<SpriteRenderer>().sprite.rect.size.x;
                }
                else if (child.name == "ObjectiveHudLeft")
                {
                    _firstSprite = child.gameObject;
                    _sizeFirtImage = _firstSprite.GetComponent<SpriteRenderer>().sprite.rect.size.x;
                }
            }

            // Only the left and middle widths count; for example left 40 and middle 100 give 140,
            // scaled to 112.
            _totalSize = _sizeFirtImage + _sizeMiddleImage;
            _totalSize = (80f * _totalSize) / 100f;

            // The board stays hidden while there is no objective text to show.
            if (_textCurrentObjective == null || _textCurrentObjective.text.ToString().Length <= 0)
            {
                _instanceCurrentObjective.SetActive(false);
            }
            else
            {
                _instanceCurrentObjective.SetActive(true);
            }
        }

        public void rewardChangeText(int idTxt, int idQuest)
        {
            // Blocks setCurretnTextObjective until restarEnter clears the flag, so a following
            // objective check cannot overwrite this text.
            _isEnter = true;
            Invoke("restarEnter", 2f);
            // The text comes from the localized quest node, looked up by quest id and objective
            // text id, rather than from the objective rows.
            _textCurrentObjective.text = GameController.locationQuestNode["GeneralQuests"][idQuest]["Objectives"][idTxt]["name"];
            _sizeText = _textCurrentObjective.GetComponent<MeshRenderer>().bounds.size.x;

            // Equal sizes leave the sign as it is; otherwise it grows or shrinks step by step.
            if (_totalSize < _sizeText + _offsetTextSize)
            {
                adjustCurretObject();
            }
            else if (_totalSize > _sizeText + _offsetTextSize)
            {
                adjustNegativeCurretObject();
            }
        }

        public void hideSignboard()
        {
            _instanceCurrentObjective.SetActive(false);
        }

        void restarEnter()
        {
            _isEnter = false;
            // CancelInvoke without arguments cancels every pending Invoke on this component, not
            // only this one.
            CancelInvoke();
        }

        void adjustCurretObject()
        {
            // Each step widens the middle piece by 0.1 in scale and moves each end piece 0.05
            // outward, so the sign grows evenly on both sides.
            _middleSprite.transform.localScale += new Vector3(0.1f, 0f, 0f);
            _finalSprite.transform.localPosition += new Vector3(0.05f, 0f, 0f);
            _firstSprite.transform.localPosition -= new Vector3(0.05f, 0f, 0f);


            // Bookkeeping adds 10 pixels per step. For example, with left 40 and middle 100 the
            // total is 112; after one step it is (40 + 110) × 0.8 = 120, which covers a target of
            // 118, so one step is enough.
            _sizeMiddleImage += 10f;
            _totalSize = _sizeFirtImage + _sizeMiddleImage;
            _totalSize = (80 * _totalSize) / 100;

            // Recurses until the estimate reaches the text width plus margin; each call raises the
            // estimate by 8 (10 pixels at 80%).
            if (_totalSize < _sizeText + _offsetTextSize)
            {
                adjustCurretObject();
            }

            // Visibility is re-evaluated after every step, so empty text hides the board.
            if (_textCurrentObjective == null || _textCurrentObjective.text.ToString().Length <= 0)
            {
                _instanceCurrentObjective.SetActive(false);
            }
            else
            {
                _instanceCurrentObjective.SetActive(true);
            }
        }

        void adjustNegativeCurretObject()
        {
            // Mirror of the growing step: narrows the middle piece by 0.1 and pulls each end piece
            // 0.05 inward.
            _middleSprite.transform.localScale -= new Vector3(0.1f, 0f, 0f);
            _finalSprite.transform.localPosition -= new Vector3(0.05f, 0f, 0f);
            _firstSprite.transform.localPosition += new Vector3(0.05f, 0f, 0f);

            _sizeMiddleImage -= 10f;
            _totalSize = _sizeFirtImage + _sizeMiddleImage;
            _totalSize = (80 * _totalSize) / 100;

            // Stops once the estimate is no longer above the target. For example, a total of 120
            // and a target of 115 give one step down to 112, so the result can end up to 8 below
            // the target.
            if (_totalSize > _sizeText + _offsetTextSize)
            {
                adjustNegativeCurretObject();
            }

            if (_textCurrentObjective == null || _textCurrentObjective.text.ToString().Length <= 0)
            {
                _instanceCurrentObjective.SetActive(false);
            }
            else
            {
                _instanceCurrentObjective.SetActive(true);
            }
        }

        public void createObjectivesUI(List<Objective> objectives, int questId)
        {
            if (_gameController == null)
            {
                _gameController = GameController.instance;
            }

            GameObject questGO;
            // A quest id that is already present is logged and ignored, and its earlier rows stay
            // untouched.
            if (_idAndGameObject.TryGetValue(questId, out questGO))
            {
                Debug.Log("<color=red>Esta Quest ya esta asignada, Id " + questId + " repetida</color>");
                return;
            }

            // The container is a child of this object, so its sibling index is the position used
            // by showObjectives, hideObjectives, _selectQuest and setCurretnTextObjective.
            GameObject qu = new GameObject("Quest_" + questId);
            qu.transform.parent = transform;
            if (!_secondTown)
            {
                qu.transform.localPosition = new Vector2(0f, 0f);
            }
            else
            {
                qu.transform.localPosition = new Vector3(0f, 0f, 900f);
            }

            qu.transform.localScale = new Vector2(1f, 1f);

            Dictionary<int, GameObject> idGameObject = new Dictionary<int, GameObject>();

            // createObjective skips invisible and duplicate objectives, so idGameObject can hold
            // fewer rows than there are objectives.
            foreach (Objective o in objectives)
            {
                createObjective(o, qu, idGameObject, questId);
            }

            // Both maps are filled before the checks below, because checkObjectiveUI looks the
            // quest up in _idAndDictionary.
            _idAndDictionary.Add(questId, idGameObject);
            _idAndGameObject.Add(questId, qu);
            // Reads objectives[0], so an empty list throws here.
            Debug.Log("---->questId:" + objectives[0].name);

            Debug.Log("---->Va a cambiar el texto del objetivo por createObjectivesUI: " + GameController.locationQuestNode["GeneralQuests"][questId]["Objectives"][0]["name"]);
            // The board first shows the text of the quest's objective 0; checkObjectiveUI below
            // may replace it with the first unchecked row.
            _textCurrentObjective.text = GameController.locationQuestNode["GeneralQuests"][questId]["Objectives"][0]["name"];

            // Objectives that are already cleared get ticked, so a restored quest shows its
            // progress.
            foreach (Objective o in objectives)
            {
                if (!o.isInvisible)
                {
                    if (o.state == Quest.QuestState.CLEARED)
                    {
                        checkObjectiveUI(questId, o.id);
                    }
                }
            }

            // The width is measured from the rendered bounds of whatever text the steps above left
            // on the board.
            _sizeText = _textCurrentObjective.GetComponent<MeshRenderer>().bounds.size.x;

            if (_totalSize < _sizeText + _offsetTextSize)
            {
                adjustCurretObject();
            }
            else if (_totalSize > _sizeText + _offsetTextSize)
            {
                adjustNegativeCurretObject();
            }
            // The new container ends up hidden, and _selectQuest is reset to 0, so the first
            // container counts as selected.
            qu.SetActive(false);
            _selectQuest = 0;
        }

        private void createObjective(Objective objective, GameObject quest, Dictionary<int, GameObject> idGameObject, int questId)
        {
            if (_gameController == null)
            {
                _gameController = GameController.instance;
            }

            // Invisible objectives get no row, so checkObjectiveUI later finds no entry for them.
            if (objective.isInvisible)
            {
                Debug.Log("Objetivo invisible con Id " + objective.id);
                return;
            }

            GameObject objectiveGO;
            if (idGameObject.TryGetValue(objective.id, out objectiveGO))
            {
                Debug.LogError("Este Objetivo ya esta asignado, Id " + objective.id + " repetida");
                return;
            }

            GameObject obj = new GameObject("Objective_" + objective.id);
            obj.transform.parent = quest.transform;
            // Rows stack downward from y 3 in steps of 1.5 by sibling index: the first row sits at
            // 3, the second at 1.5, the third at 0.
            if (!_secondTown)
            {
                obj.transform.localPosition = new Vector2(0f, (1.5f * -obj.transform.GetSiblingIndex()) + 3f);
            }
            else
            {
                obj.transform.localPosition = new Vector3(0f, (1.5f * -obj.transform.GetSiblingIndex()) + 3f, 900f);
            }

            obj.transform.localScale = new Vector2(1f, 1f);

            // The check sprite starts empty; setCurretnTextObjective treats a null sprite as an
            // unchecked objective, and Check must stay child 0 for that lookup.
            GameObject check = new GameObject("Check");
            check.transform.parent = obj.transform;
            if (!_secondTown)
            {
                check.transform.localPosition = new Vector2(-5.5f, 0f);
            }
            else
            {
                check.transform.localPosition = new Vector3(-5.5f, 0f, 900f);
            }

            check.transform.localScale = new Vector2(1f, 1f);
            SpriteRenderer sprR = check.AddComponent<SpriteRenderer>() as SpriteRenderer;
            sprR.sortingLayerName = "FirstPlane";
            sprR.sortingOrder = 1;

            // The text object must stay child 1 of the row, because setCurretnTextObjective reads
            // it by that index.
            GameObject text = new GameObject("Text");
            text.transform.parent = obj.transform;
            if (!_secondTown)
            {
                text.transform.localPosition = new Vector2(0f, 0f);
            }
            else
            {
                text.transform.localPosition = new Vector3(0f, 0f, 900);
            }

            text.transform.localScale = new Vector2(0.5f, 0.5f);

            TextMesh txt = text.AddComponent<TextMesh>();
            txt.anchor = TextAnchor.MiddleCenter;
            txt.color = Color.black;
            txt.fontSize = 20;
            txt.GetComponent<MeshRenderer>().sortingLayerName = "FirstPlane";
            txt.GetComponent<MeshRenderer>().sortingOrder = 1;

            Debug.Log("---->objective.text: " + objective.text);
            Debug.Log("---->questId: " + questId);
            Debug.Log("---->objective.id: " + objective.id);
            Debug.Log("---->GameController.locationQuestNode[\"GeneralQuests\"][questId][\"Objectives\"][objective.id]: " + GameController.locationQuestNode["GeneralQuests"][questId]["Objectives"][objective.id]["name"]);

            // The row text also comes from the localized quest node, indexed by objective id.
            txt.text = GameController.locationQuestNode["GeneralQuests"][questId]["Objectives"][objective.id]["name"];

            idGameObject.Add(objective.id, obj);
        }

        public void checkObjectiveUI(int questId, int objectiveId)
        {
            // This new dictionary is replaced by TryGetValue's out value.
            Dictionary<int, GameObject> d = new Dictionary<int, GameObject>();
            Debug.Log("la Quest en la lista de Objetivos con Id " + questId);
            if (_idAndDictionary.TryGetValue(questId, out d))
            {
                GameObject objectiveGO;
                if (d.TryGetValue(objectiveId, out objectiveGO))
                {
                    (objectiveGO.transform.parent).gameObject.SetActive(true);
                    // The first SpriteRenderer below the row is the Check. The container was
                    // activated just before because GetComponentInChildren skips inactive objects
                    // by default.
                    objectiveGO.GetComponentInChildren<SpriteRenderer>().sprite = spriteCheckList;
                    // Any container other than the selected sibling index is hidden again after
                    // the tick.
                    if (_selectQuest != objectiveGO.transform.parent.GetSiblingIndex())
                    {
                        (objectiveGO.transform.parent).gameObject.SetActive(false);
                    }

                    // Moves the board text to the first unchecked objective, starting the search
                    // at this quest.
                    setCurretnTextObjective(objectiveGO.transform.parent);
                }
                else
                {
                    Debug.Log("<color=red>No se encontro el Objetivo con el Id " + objectiveId + " en la Quest existente con Id </color>" + questId);
                }
            }
            else
            {
                Debug.Log("<color=red>No se encontro la Quest en la lista de Objetivos con Id </color>" + questId);
            }
        }

        private void setCurretnTextObjective(Transform questGO)
        {
            // While rewardChangeText's two-second flag is set, the board text stays as it is.
            if (_isEnter)
            {
                return;
            }
            else
            {
                // Rows are scanned in order, and the first one whose Check sprite is still null
                // supplies the board text, after which the sign is resized.
                foreach (Transform objective in questGO)
                {
                    if (objective.GetChild(0).GetComponent<SpriteRenderer>().sprite == null)
                    {
                        Debug.Log("---->Va a cambiar el texto del objetivo por: " + objective.GetChild(1).GetComponent<TextMesh>().text);
                        Debug.Log("---->ObjectiveGO.name: " + objective.name);
                        _textCurrentObjective.text = objective.GetChild(1).GetComponent<TextMesh>().text;
                        _sizeText = _textCurrentObjective.GetComponent<MeshRenderer>().bounds.size.x;

                        if (_totalSize < _sizeText + _offsetTextSize)
                        {
                            adjustCurretObject();
                        }
                        else if (_totalSize > _sizeText + _offsetTextSize)
                        {
                            adjustNegativeCurretObject();
                        }

                        return;
                    }
                }

                // When every row is checked, the search moves on to the next container by sibling
                // index; past the last one the board text is cleared.
                if (transform.childCount > questGO.GetSiblingIndex() + 1)
                {
                    setCurretnTextObjective(transform.GetChild(questGO.GetSiblingIndex() + 1));
                }
                else
                {
                    _textCurrentObjective.text = null;
                }
            }
        }

        public void removeQuest(int questId)
        {
            GameObject questGO;
            if (_idAndGameObject.TryGetValue(questId, out questGO))
            {
                // With only this container left there is nothing else to show, so the text is
                // cleared.
                if (transform.childCount > 1)
                {
                    // Destroy takes effect only at the end of the frame, so index 1 still holds
                    // the next quest while its text is read.
                    if (questGO.transform.GetSiblingIndex() == 0)
                    {
                        setCurretnTextObjective(transform.GetChild(1));
                        // The selected quest 1 moves up to index 0 once this one is gone.
                        _selectQuest = 0;
                    }
                    else
                    {
                        // Detaching first makes index 0 refer to the first remaining quest even
                        // before Destroy takes effect.
                        questGO.transform.SetParent(null);
                        setCurretnTextObjective(transform.GetChild(0));
                    }
                }
                else
                {
                    _textCurrentObjective.text = null;
                }

                Destroy(questGO);
                // Both maps drop the id, so the same quest id can be registered again later.
                _idAndDictionary.Remove(questId);
                _idAndGameObject.Remove(questId);
                Debug.Log("Borrando Quest en la lista de Objetivos con Id " + questId);
            }
            else
            {
                Debug.LogError("No se encontro la Quest en los Objetivo con el Id " + questId);
            }
        }

        public void showObjectives(int pos)
        {
            // pos is a sibling index. This call marks that container as selected for
            // checkObjectiveUI but does not hide the previously shown one.
            transform.GetChild(pos).gameObject.SetActive(true);
            _selectQuest = pos;
        }

        public void hideObjectives(int pos)
        {
            // Leaves _selectQuest unchanged.
            transform.GetChild(pos).gameObject.SetActive(false);
        }

        void Update()
        {
        }

        public GameObject instanceCurrentObjective
        {
            get
            {
                return _instanceCurrentObjective;
            }
        }
    }
}
