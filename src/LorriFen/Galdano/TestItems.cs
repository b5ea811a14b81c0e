/*
 * Fills the Inventory singleton at start: the first item is added nine times, followed by one each
 * of the second, third and fourth. The list must hold at least four items, and Inventory.instance
 * must already be set when this Start runs.
 */
using System.Collections.Generic;
using UnityEngine;

namespace LorriFen.Galdano
{
    public class TestItems : MonoBehaviour
    {
        public List<Item> list;

        int i;
        // Use this for initialization
        void Start()
        {

            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[0]);
            Inventory.instance.addItem(list[1]);
            Inventory.instance.addItem(list[2]);
            Inventory.instance.addItem(list[3]);
        }

        // Update is called once per frame
        void Update()
        {
            
        }
    }
}
