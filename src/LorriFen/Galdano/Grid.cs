/*
 * Drives an inventory page of UI cells laid out by a GridLayoutGroup in rows of two, with eight
 * items per page. init collects the child Cells and must run before the other methods use the cell
 * list. changePanel takes one type's item list, works out the page count and fills the cells;
 * pageLeft and pageRight refill through fillGrid and getPageItems. The move methods shift the
 * hovered index with wraparound, and showCellHover tints that cell and shows its item's large
 * sprite, name and description.
 */
using UnityEngine;
using System.Collections.Generic;
using LorriFen.Galdano;
using UnityEngine.UI;

namespace LorriFen.Galdano {
	public class Grid : MonoBehaviour {
		public Grid mainGrid;
        public int index;
		
        private const int MAX_ROWS = 4;
        private const int MAX_COlS = 2;
        private const int MAX_CELL = 8;
        
        /// <summary>
        /// Page count, ceil(items / 8); e.g. 17 items give 3 pages.
        /// </summary>
        private int _maxPage = 1;
    
        private Item.Type _currentType;
        private List<Item> _listItems;
        
        private int _indexPage;
        private Canvas _canvas;
        private bool _init;
        private Inventory _inventory;
        private GridLayoutGroup _grid;
        private List<Cell> _listGrid;
	    
        private void Start() {
            Debug.Log("Start.Init");
            // Set in the inspector to self-initialize with cell 0 hovered.
            if (initStart) {
                init(0);
            }
        }

        public void init(int valueIndex) {
            // Later calls do nothing until disable() clears _init.
            if (_init) {
                return;
            }

            listItems = new List<Item>();
            _canvas = FindObjectOfType<Canvas>();
            _grid = GetComponent<GridLayoutGroup>();
            
            // Without a GridLayoutGroup this returns before _init is set, leaving _listGrid null,
            // so a later call tries again.
            if (_grid == null) {
                return;
            }
			Debug.Log ("<color=yellow>Inventory.Init Control</color>");

			// Cells are taken in child hierarchy order; the move math reads each consecutive pair
			// as one row.
			Cell[] cellList = _grid.transform.GetComponentsInChildren<Cell>();
            _listGrid = new List<Cell>(cellList);
            
            index = valueIndex;
            showCellHover(index);
            _init = true;
        }

        public void disable() {
            _init = false;
        }

        public void showCellHover(int cellIndex) {
            // Does nothing before init or when the index is past the last cell.
            if (_listGrid == null || cellIndex > _listGrid.Count - 1) {
                return;
            }
            
            if (_listGrid.Count > 0) {
                _listGrid [cellIndex].hover();
                if (_listGrid[cellIndex].item != null) {
                    itemView.sprite = _listGrid[cellIndex].item.lgSprite;
                    descriptionText.text = _listGrid[cellIndex].item.description;
                    nameText.text = _listGrid[cellIndex].item.name;
                } else {
                    // An empty cell clears the large sprite but leaves the previous name and
                    // description text.
                    itemView.sprite = null;
                }
            }
        }

        public void hideCellHover() {
            _listGrid [index].hide (); 
        }
            
        public void showCellSelected() {
            _listGrid [index].selected();
        }

        public Item getItem(string keyName) { 
            // List.Find returns the first item with that nameId, or null.
            return listItems.Find(item => item.nameId == keyName);
        }


        public void addItem(Item item) {
            Debug.Log("Se agrego: " + item);
            // Duplicates are detected by name, not nameId, and are dropped.
            if (!exist(item)) {
                listItems.Add (item);
            }
        }

        public void changePanel(List<Item> list, Item.Type type) {
            int index = 0;
            _listItems = list;
            getPageItems();
            // Float division before rounding up, so 17 / 8.0 = 2.125 becomes 3.
            _maxPage = Mathf.CeilToInt(_listItems.Count / (float)(MAX_ROWS * MAX_COlS));

            clear();
            // Cells past the end of the list stay empty after clear().
            foreach (Cell cell in _listGrid) {
                if (index <= list.Count - 1) {
                    cell.setItem(list[index]);
                }
                index++;
            }
            
            _currentType = type;
            typeText.text = type.ToString();
            // this.index is the field; the local index above only counts cells.
            showCellHover(this.index);
        }
        
        public Image itemView;
        public Text typeText;
        public Text descriptionText;
        public Text nameText;
        
        public List<Item> listItems;
        public bool initStart;

        public void fillGrid() {
            int index = 0;
            clear();
            // At most eight items of the current page; cells past them stay empty after clear().
            List<Item> items = getPageItems();
            
            Debug.Log("FillGrid: " + items.Count);
            foreach (Cell cell in _listGrid) {
                if (index <= items.Count - 1) {
                    cell.setItem(items[index]);
                } else {
                    break;
                }

                index++;
            }
            
            showCellHover(this.index);
        }
	
        private void orderItems() {
            listItems.Sort();
            int index = 0;
            foreach (Item item in listItems) {
                index++;
            }

        }

        public bool exist(Item itemTemp) {
            return listItems.Exists(x => x.name == itemTemp.name);
        }

        public void moveLeft() {
            // The old cell's tint is reset before the index moves.
            hideCellHover();
            index--;
            // Stepping left out of column 0 lands on an odd number and jumps to column 1 of the
            // same row: 2 goes to 1 then 3, and 0 goes to -1 then 1; from column 1 it stays, 3 to
            // 2.
            if (index % MAX_COlS != 0) {
                index += 2;
            } 
            
            showCellHover(index);
        }

        public void moveRight() {
            hideCellHover();
            index++;
            // Stepping right past column 1 lands on an even number and wraps back: 1 goes to 2
            // then 0, and 3 goes to 4 then 2.
            if (index % MAX_COlS == 0) {
                index -= 2;
            } 
            showCellHover(index);
        }
	
        public void moveUp() {
            hideCellHover();
            index -= 2;
            if(index < 0) {
                // With eight cells, up from 0 gives -2 and wraps to 6, the same column on the last
                // row.
                index += _listGrid.Count;
            }
            showCellHover(index);
        }
	
        public void moveDown() {
            hideCellHover();
            index += 2;
            if (index > _listGrid.Count - 1) {
                // With eight cells, down from 6 gives 8 and wraps to 0.
                index -= _listGrid.Count;
            }
            showCellHover(index);
        }
        
        public void clear() {
            if (_listGrid == null) {
                return;
            }
            
            foreach (Cell cell in _listGrid) {
                cell.clear();
            }
        }

        public void pageRight() {
            _indexPage++;

            // Past the last page the index is pulled back and the grid is not refilled; e.g. with
            // 3 pages, page 2 goes to 3 and back to 2.
            if (_indexPage >= _maxPage) {
                _indexPage = Mathf.Max(_maxPage - 1, 0);
                return;
            }
            
            fillGrid();
        }
	
        public void pageLeft() {
            _indexPage--;

            // Before the first page the index stays at 0 and the grid is not refilled.
            if (_indexPage < 0) {
                _indexPage = 0;

                return;
            }
            
            fillGrid();
        }

        public List<Item> getPageItems() {
            int index = 0;

            // An index at or past the page count returns the whole list instead of a slice.
            if (_indexPage >= _maxPage) {
                return _listItems;
            }

            // With 17 items, page 1 takes indices 8 to 15 and page 2 takes only 16.
            int initIndex = _indexPage * (MAX_COlS * MAX_ROWS);
            List<Item> newList = new List<Item>();
            for (int i = initIndex; i < (initIndex + (MAX_COlS * MAX_ROWS)); i++) {
                if (_listItems.Count > i) {
                    newList.Add(_listItems[i]);
                } else {
                    break;
                }
            }

	        return newList;
        }
    }

}
