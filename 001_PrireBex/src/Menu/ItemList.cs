/*
 * Keeps a list of menu items with one selected entry. The selection is tracked by index and
 * mirrored in each item's IsSelected flag. Every change clears the old item's flag, sets the new
 * one's, then raises OnSelectionChanged with the new item. Add, Remove and RemoveAt hide the List
 * versions, so they run only when called through an ItemList reference.
 */
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;

namespace PrireBex.Menu
{
    using PrireBex.Game;

    public class ItemList : List<Item>
    {
        public delegate void SelectionChangedCallback(Item newItem);

        private GameModule ParentModule;
        public event SelectionChangedCallback OnSelectionChanged;
        
        public ItemList(GameModule module)
            : base()
        {
            ParentModule = module;
        }

        /// <summary>
        /// Starts at 0. Add selects the first item as soon as one exists.
        /// </summary>
        private int m_selected_index = 0;
        public int SelectedIndex
        {
            get
            {
                return m_selected_index;
            }
            private set
            {
                m_selected_index = value;
            }
        }

        public bool Select(Item itemToSelect)
        {
            // Returns false only when the list is empty.
            if (Count == 0)
                return false;
            else
            {
                this[m_selected_index].IsSelected = false;
                m_selected_index = IndexOf(itemToSelect);
                this[m_selected_index].IsSelected = true;

                if (OnSelectionChanged != null)
                    OnSelectionChanged(this[SelectedIndex]);

                return true;
            }
        }

        /// <summary>
        /// Select an item in the list by index.
        /// </summary>
        /// <param name="index">Index of the item.</param>
        /// <returns>true/false of whether index given is in the bounds of Items.</returns>
        public bool Select(int index)
        {
            // An out-of-range index leaves the selection unchanged and returns false.
            if (index < 0 || index >= Count)
                return false;
            else
            {
                this[m_selected_index].IsSelected = false;
                m_selected_index = index;
                this[index].IsSelected = true;

                if (OnSelectionChanged != null)
                    OnSelectionChanged(this[SelectedIndex]);

                return true;
            }
        }

        /// <summary>
        /// Changes the selection from its current position by an offset.
        /// Items that are not selectable are skipped.
        /// </summary>
        /// <param name="change">The number to change the selection by (can be negative).</param>
        /// <returns>true if the selection changed; false if the change would go past the first or last item.</returns>
        public bool ChangeSelection(int change)
        {
            // Unselectable items are skipped by retrying with a step one larger in the same
            // direction. From index 2 with change 1 and item 3 unselectable, the retry uses change
            // 2 and lands on 4. Running past either end returns false and leaves the selection
            // unchanged.
            int newSel = m_selected_index + change;
            if (newSel < 0 || newSel >= Count)
                return false;
            else if (!this[newSel].IsSelectable)
                return ChangeSelection(change + (change < 0 ? -1 : 1));
            else
            {
                this[m_selected_index].IsSelected = false;
                m_selected_index = newSel;
                this[newSel].IsSelected = true;

                if (OnSelectionChanged != null)
                    OnSelectionChanged(this[SelectedIndex]);

                return true;
            }

        }

        public new void Add(Item item)
        {
            // Each item is given the list's module before it is stored.
            item.ParentModule = ParentModule;
            base.Add(item);
            if (this.Count == 1)
            {
                Select(0);
            }
        }

        public new void Remove(Item item)
        {
            // Removing the selected item first moves the selection to the item that is index 0
            // afterwards, and the index then follows its item down past the removed one.
            int index = this.IndexOf(item);
            if (m_selected_index == index)
                Select(index == 0 ? 1 : 0);

            base.Remove(item);
            if (index >= 0 && index < m_selected_index)
                m_selected_index--;
        }

        public new void RemoveAt(int index)
        {
            if (m_selected_index == index)
                Select(index == 0 ? 1 : 0);

            base.RemoveAt(index);
            if (index < m_selected_index)
                m_selected_index--;
        }

    }
}
