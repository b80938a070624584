/*
 * Base for a menu entry: subclasses supply resource loading and drawing, and may override input
 * handling, the per-frame update, the selection hook and whether the entry can be selected.
 * Selection is held in a private flag whose setter always runs the OnSelect hook. Use invokes the
 * OnUse delegate only while Enabled is true.
 */
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;

namespace PrireBex.Menu
{
    public abstract class Item
    {
        public delegate void ItemEventDelegate();

        #region Fields

        private bool m_selected = false;

        public ItemEventDelegate OnUse;
        public GameModule ParentModule;
        public object Tag;

        public Vector2 Center;
        public Vector2 Size;

        // Whether or not this item is enabled.
        public bool Enabled = true;

        #endregion

        #region Abstract Methods

        /// <summary>
        /// Loads all resources for this item.
        /// </summary>
        public abstract void LoadResources(ResourceManager content);

        /// <summary>
        /// Draws this item to the screen.
        /// </summary>
        public abstract void Draw(SpriteBatch sb);

        #endregion

        #region Methods

        #region Update Methods

        /// <summary>
        /// The 'item selectable' status of an item.
        /// Is different from IsSelected.
        /// </summary>
        public virtual bool IsSelectable
        {
            // By default only enabled items are selectable, and overrides can refuse selection
            // independently of Enabled.
            get { return Enabled; }
        }

        /// <summary>
        /// Whether or not this item is currently selected.
        /// </summary>
        public bool IsSelected
        {
            get { return m_selected; }
            // OnSelect runs on every assignment, true or false and even when the value is
            // unchanged. It runs after the flag is stored, so overrides can read IsSelected.
            set { m_selected = value; OnSelect(); }
        }

        /// <summary>
        /// Called when an item is selected.
        /// </summary>
        protected virtual void OnSelect()
        {

        }

        /// <summary>
        /// Uses the item.
        /// </summary>
        public virtual void Use()
        {
            // A disabled item, or one with no handler, ignores Use without error.
            if (OnUse != null && Enabled)
                OnUse();
        }

        #endregion

        #region Input Handling

        /// <summary>
        /// Handles the input for this item.
        /// </summary>
        public virtual void HandleInput(PlayerInput inputState) { }

        /// <summary>
        /// Updates this item.
        /// </summary>
        public virtual void Update(float elapsed) { }

        #endregion

        #endregion
    }
}
