/*
 * Keeps one persistent inventory that holds items in three per-type lists and drives the Grid UI.
 * Awake keeps the first instance, carries it across scene loads and destroys later copies; init
 * finds a Grid in the scene or spawns the inventory canvas prefab, then parents and hides the
 * canvas. open shows the canvas, switches input to the Inventory category and shows the weapon
 * panel; while the canvas is active, Update forwards button presses to panel switching and grid
 * navigation.
 */
using UnityEngine;
using LorriFen.Galdano;
using System.Collections.Generic;

namespace LorriFen.Galdano {
	public class Inventory : MonoBehaviour {
		/// <summary>
		/// Set by the first Awake; instance returns null before that.
		/// </summary>
		private static volatile Inventory _singleton = null;
		public Grid _grid;

		public static Inventory instance {
			get {
				return _singleton;
			}
		}
	
		private Canvas _canvas;

		private int _indexPage;
		private int _indexType;
		private Control _control;
		private Dictionary<Item.Type, List<Item>> _listItems;


		private void Awake() {
			if (_singleton == null) {
				_singleton = this;
				// Only the kept instance reaches init, so it alone sets up the canvas.
				DontDestroyOnLoad(this);
				init();
			} else if (this != _singleton) {
				Destroy(gameObject);
			}
		}

		private void init() {
			_control = new Control ();

			_listItems = new Dictionary<Item.Type, List<Item>>();
			
			_listItems.Add(Item.Type.WEAPON, new List<Item>());
			_listItems.Add(Item.Type.ENEMIE, new List<Item>());
			_listItems.Add(Item.Type.COLLECTABLE, new List<Item>());

			// A Grid already in the scene takes priority over the prefab.
			_grid = FindObjectOfType<Grid> ();
			if (_grid == null) {
				GameObject go = Instantiate (Resources.Load("Prefabs/Inventory/CanvasInventory")) as GameObject;
				_canvas = go.GetComponent<Canvas>();
				_grid = _canvas.GetComponentInChildren<Grid>();
			} else {
				_canvas = _grid.GetComponentInParent<Canvas> ();
			} 
			// The canvas is moved under the object kept across scene loads.
			_canvas.transform.parent = this.transform;

			_canvas.gameObject.SetActive (false);
		}

		// Use this for initialization
		void Start () {

		}



		public void open () {
			_canvas.gameObject.SetActive (true);
			_control.setCategory(CategoryControl.Category.Inventory);
			_indexType = 0;
			showPanel (0);
		}

		public void close () {
			_canvas.gameObject.SetActive (false);
		}

		/// <summary>
		/// The Inventory category's actions: types wrap over the three panels, pages and moves go
		/// to the grid.
		/// </summary>
		private void activadoDown () {
			if (_control.detectButtonDown (RewiredActions.TypeLeft)) {
				// Adding 2 modulo 3 steps back one type with wraparound: 0 to 2 to 1 to 0.
				_indexType = (_indexType + 2) % 3;
				showPanel (_indexType);
			}
			if (_control.detectButtonDown (RewiredActions.TypeRight)) {
				_indexType = (_indexType + 1) % 3;
				showPanel (_indexType);
			}
			if (_control.detectButtonDown (RewiredActions.PageLeft)) {
				_grid.pageLeft ();
			}
			if (_control.detectButtonDown (RewiredActions.PageRight)) {
				_grid.pageRight ();
			}
			if (_control.detectButtonDown (RewiredActions.MoveLeftInventory)) {
				_grid.moveLeft ();
			}
			if (_control.detectButtonDown (RewiredActions.MoveRightInventory)) {
				_grid.moveRight ();
			}
			if (_control.detectButtonDown (RewiredActions.MoveUpInventory)) {
				_grid.moveUp ();
			}
			if (_control.detectButtonDown (RewiredActions.MoveDownInventory)) {
				_grid.moveDown ();
			}
			if (_control.detectButtonDown (RewiredActions.SelectItem)) {
				_grid.showCellSelected ();
			}
			if (_control.detectButtonDown (RewiredActions.BackToMenu)) {
				close ();
			}
		}


		// Update is called once per frame
		void Update () {
			// Input is read only while the inventory is open.
			if (_canvas.gameObject.activeSelf) {
				activadoDown ();
			}
		}

		public void addItem (Item itemTemp) {
			List<Item> list = _listItems[itemTemp.type];
			// New items go to the front, so each panel lists the newest first; the reassignment
			// stores the same list object already held.
			list.Insert(0, itemTemp);
			_listItems[itemTemp.type] = list;
		}

		private void showPanel (int index) {
			// On the first call this also sets the grid's hovered cell to index; later calls
			// return early inside Grid.init.
			_grid.init (index);
			Item.Type type = getType (index);
			List<Item> list = _listItems [type];
			_grid.clear ();
			_grid.changePanel (list, type);
		}

		private Item.Type getType (int num) {
			switch (num) {
			case 0: return Item.Type.WEAPON;
			case 1: return Item.Type.ENEMIE;
			case 2:	return Item.Type.COLLECTABLE;
			}
			// Indices outside 0 to 2 fall through to NONE, which has no list in _listItems, so the
			// dictionary indexer in showPanel would throw for it.
			Debug.LogError ("Inventory.getType Not found index: " + num);
			return Item.Type.NONE;
		}

	}

}
