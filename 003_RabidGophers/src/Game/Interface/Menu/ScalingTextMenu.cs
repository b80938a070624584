/*
 * A ScalingTextItem that also carries a left/right picker of named values. The values live in two
 * parallel lists indexed by ItemIndex, with ItemCount tracking their length. Left or right input
 * steps the index, clamping at the ends or wrapping when LoopList is set, and OnItemChange fires
 * only when the index actually moves. Draw renders the selected name beside the base text,
 * interpolating its offset, scale and grey level by SelectionLerp and adding arrows when selected.
 * LoadResources must run before Draw, which needs the arrow texture.
 */
using System.Collections.Generic;
using PrireBex.Game;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Interface.Menu
{
    class ScalingTextMenu : ScalingTextItem
    {
        public delegate void OnItemChangeDelegate();

        /// <summary>
        /// When true, stepping past either end wraps around; when false, the index stops at the
        /// first and last items.
        /// </summary>
        public bool LoopList = false;

        /// <summary>
        /// Index into both lists; stays 0 while the list is empty.
        /// </summary>
        private int ItemIndex = 0;
        /// <summary>
        /// Kept equal to both list lengths; every add, remove and clear updates it together with
        /// the lists.
        /// </summary>
        private int ItemCount = 0;
        /// <summary>
        /// Parallel to ItemValues: entry i of each list belongs to the same item.
        /// </summary>
        private List<string> ItemNames = new List<string>();
        private List<object> ItemValues = new List<object>();

        public ScalingTextMenu.OnItemChangeDelegate OnItemChange;

        /// <summary>
        /// Returns the name of the selected list item.
        /// </summary>
        public string SelectedName
        {
            // Returns null on an empty list instead of indexing.
            get { if (ItemCount == 0) return null; else return ItemNames[ItemIndex]; }
        }

        /// <summary>
        /// Retunrs the value of the selected list item.
        /// </summary>
        public object SelectedValue
        {
            get { if (ItemCount == 0) return null; else return ItemValues[ItemIndex]; }
        }

        /// <summary>
        /// Appends an item to the list with the specified value.
        /// </summary>
        /// <param name="name">The displayed name of the item.</param>
        /// <param name="value">The value of the item.</param>
        public void AddItem(string name, object value)
        {
            // Duplicate names are accepted; SelectItem and RemoveItem act only on the first match.
            ItemCount++;
            ItemNames.Add(name);
            ItemValues.Add(value);
        }

        /// <summary>
        /// Selects the list item with the specified name.
        /// </summary>
        /// <param name="name">The name of the list item.</param>
        public void SelectItem(string name)
        {
            // If no item has this name, the selection is left unchanged.
            for (int i = 0; i < ItemCount; i++)
            {
                if (ItemNames[i] == name)
                {
                    ItemIndex = i;
                    return;
                }
            }
        }

        /// <summary>
        /// Removes the specified item from the list.
        /// </summary>
        /// <param name="name">The name of the item to remove.</param>
        public void RemoveItem(string name)
        {
            // Only the first matching item is removed; no match leaves the list as it is.
            for (int i = 0; i < ItemCount; i++)
            {
                if (ItemNames[i] == name)
                {
                    // If this item is selected, change focus to the previous item; if a later one is, follow it down
                    if ((ItemIndex == i && i > 0) || ItemIndex > i)
                        ItemIndex--;

                    // Example with A, B, C and B selected (1): removing B or A moves the index to
                    // 0, and removing C leaves it at 1; removing a lone item leaves the index at
                    // 0.
                    ItemCount--;
                    ItemNames.RemoveAt(i);
                    ItemValues.RemoveAt(i);
                    return;
                }
            }
        }

        /// <summary>
        /// Clears the entire list, removing all items.
        /// </summary>
        public void Clear()
        {
            ItemNames.Clear();
            ItemValues.Clear();
            ItemCount = 0;
            // Restores the empty-list state, with the index back at 0.
            ItemIndex = 0;
        }

        #region Constructor

        public ScalingTextMenu(string text) : base(text) { }

        #endregion

        #region Load Resources, Input, Update, and Draw

        Texture2D ArrowTexture;
        Vector2 ArrowOrigin;

        /// <summary>
        /// Loads resources.
        /// </summary>
        public override void LoadResources(PrireBex.ResourceManager content)
        {
            base.LoadResources(content);

            ArrowTexture = content.Load<Texture2D>(PrireBex.ResourcePool.Game, "Textures\\Interface\\Menu\\menu_arrow_left");
            // The centre of the texture is the pivot, so scaling and flipping happen about the
            // arrow's middle.
            ArrowOrigin = new Vector2(ArrowTexture.Width * 0.5f, ArrowTexture.Height * 0.5f);
        }

        /// <summary>
        /// Handles input.
        /// </summary>
        public override void HandleInput(PrireBex.Game.PlayerInput inputState)
        {
            // Input is ignored on an empty list, so ValidateIndex never runs with a count of zero.
            if (ItemCount > 0)
            {
                int oldIndex = ItemIndex;

                // Only new stick moves or new d-pad presses step the index, so holding a direction
                // moves one item per press.
                if (inputState.StickLeft.IsNewlyMovedLeft || inputState.DPad.Left.IsNewlyPressed)
                {
                    ItemIndex--;
                    ValidateIndex();
                }
                else if (inputState.StickLeft.IsNewlyMovedRight || inputState.DPad.Right.IsNewlyPressed)
                {
                    ItemIndex++;
                    ValidateIndex();
                }

                // Send a change notice if the index changed
                if (oldIndex != ItemIndex)
                    if (OnItemChange != null)
                        OnItemChange();
            }
        }

        /// <summary>
        /// Ensures a valid selection index.
        /// </summary>
        void ValidateIndex()
        {
            // Clamp example with 3 items: -1 becomes 0 and 3 becomes 2.
            if (!LoopList)
                ItemIndex = (int)MathHelper.Clamp((float)ItemIndex, 0, ItemCount - 1);
            else
            {
                // The index moves one step at a time, so one add or subtract wraps it; with 3
                // items, 3 becomes 0 and -1 becomes 2.
                if (ItemIndex >= ItemCount) ItemIndex -= ItemCount;
                else if (ItemIndex < 0) ItemIndex += ItemCount;
            }
        }

        /// <summary>
        /// Draws this item.
        /// </summary>
        /// <param name="sb">The sprite batch to draw with.</param>
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);

            if (ItemCount > 0)
            {
                // The selected name is drawn relative to the base item's Center, 5 units lower.
                Vector2 position = Center;
                position.Y += 5;

                // Unselected: offset 25, normal colour, scale 1 and no arrows.
                if (SelectionLerp == 0)
                {
                    position.X += 25;
                    sb.DrawString(Font, ItemNames[ItemIndex], position, NormalColor, 0, Vector2.Zero, 1, SpriteEffects.None,
                        1);
                }
                else
                {
                    // Fully selected: offset 65, active colour and the end scale, with arrows.
                    if (SelectionLerp == 1)
                    {
                        position.X += 65;
                        sb.DrawString(Font, ItemNames[ItemIndex], position, ActiveColor, 0, Vector2.Zero,
                            C_SELECTION_EFFECT_END_SCALE,
                            SpriteEffects.None, 1);

                        if (SelectionLerp > 0)
                        {
                            // Measured at the drawn scale so the right arrow sits 10 units past
                            // the end of the scaled text.
                            Vector2 temp = Font.MeasureString(ItemNames[ItemIndex]);
                            temp.X *= C_SELECTION_EFFECT_END_SCALE;
                            temp.Y *= C_SELECTION_EFFECT_END_SCALE;

                            // Arrows are centred vertically on the scaled text height.
                            float height = position.Y + temp.Y * 0.5f;

                            sb.Draw(ArrowTexture, new Vector2(position.X - 10, height), null, ActiveColor, 0,
                                ArrowOrigin, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.None, 1);

                            // The same arrow texture is flipped horizontally so it points the
                            // other way.
                            sb.Draw(ArrowTexture, new Vector2(position.X + temp.X + 10, height), null,
                                ActiveColor, 0, ArrowOrigin, C_SELECTION_EFFECT_END_SCALE,
                                SpriteEffects.FlipHorizontally, 1);
                        }
                    }
                    else
                    {
                        // Part-way through the transition; for example, SelectionLerp 0.5 gives a
                        // scale halfway between 1 and the end scale and an x offset of 45.
                        float scalar = MathHelper.Lerp(1.0f, C_SELECTION_EFFECT_END_SCALE, SelectionLerp);

                        position.X += MathHelper.Lerp(25, 65, SelectionLerp);
                        // The grey level is taken from the red channels only; with R values 100
                        // and 200 at 0.5, R, G and B are all 150.
                        byte colorValue = (byte)MathHelper.Clamp(MathHelper.Lerp(NormalColor.R, ActiveColor.R, SelectionLerp),
                            0, 255);

                        Color color = new Color(colorValue, colorValue, colorValue, (byte)255);

                        sb.DrawString(Font, ItemNames[ItemIndex], position, color, 0, Vector2.Zero, scalar,
                            SpriteEffects.None,
                            1);

                        if (SelectionLerp > 0)
                        {
                            Vector2 temp = Font.MeasureString(ItemNames[ItemIndex]);
                            temp.X *= scalar;
                            temp.Y *= scalar;

                            float height = position.Y + temp.Y * 0.5f;

                            sb.Draw(ArrowTexture, new Vector2(position.X - 10, height), null, color, 0, ArrowOrigin,
                                scalar, SpriteEffects.None, 1);
                            sb.Draw(ArrowTexture, new Vector2(position.X + temp.X + 10, height), null, color, 0,
                                ArrowOrigin, scalar,
                                SpriteEffects.FlipHorizontally, 1);
                        }
                    }
                }
            }
        }

        #endregion
    }
}
