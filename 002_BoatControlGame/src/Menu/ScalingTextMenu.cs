using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Drawing;
using PrireBex.Drawing.Sprites;
using PrireBex.Game;
using System.Collections.Generic;
using System.Linq;


namespace BoatControl.Game.Menu
{
    //This class stores a list of game menu items and supports arrays
    //Developers must provide a reference to the method that should fire when the value of this menu item changes
    class ScalingTextMenu : ScalingTextItem
    {
        public bool LoopList = false;

        public delegate void OnItemChangeDelegate();
        public OnItemChangeDelegate OnItemChange;

        private int ItemIndex = 0;
        private int ItemCount = 0;
        private List<string> ItemNames = new List<string>();
        private List<object> ItemValues = new List<object>();

        //Resources
        private Texture2D ArrowTexture;
        private Vector2 ArrowOrigin;


        /// <summary>
        /// The name of the currently selected menu item
        /// </summary>
        public string SelectedName
        {
            get
            {
                if (ItemCount == 0)
                    return null;

                return ItemNames[ItemIndex];
            }
        }

        /// <summary>
        /// The value of the currently selected menu item
        /// </summary>
        public object SelectedValue
        {
            get
            {
                if (ItemCount == 0)
                    return null;

                return ItemValues[ItemIndex];
            }
        }


        public ScalingTextMenu(string text)
            : base(text)
        {
        }


        /// <summary>
        /// Load resources for this element
        /// </summary>
        /// <param name="content"></param>
        public override void LoadResources(ResourceManager content)
        {
            base.LoadResources(content);
            ArrowTexture = content.Load<Texture2D>(ResourcePool.GameContent, "Textures\\Interface\\Menu\\menu_arrow_left");
            ArrowOrigin = new Vector2(ArrowTexture.Width * .5f, ArrowTexture.Height * .5f);
        }

        /// <summary>
        /// Add a new item to the end of this menu's list
        /// </summary>
        /// <param name="name">Named displayed as the index</param>
        /// <param name="value">Value stored as the index</param>
        public void AddItem(string name, object value)
        {
            ItemCount++;
            ItemNames.Add(name);
            ItemValues.Add(value);
        }

        /// <summary>
        /// Selects an item by its name
        /// </summary>
        /// <param name="name"></param>
        public void SelectItem(string name)
        {
            for (int i = 0; i < ItemCount; ++i)
            {
                if (ItemNames[i] == name)
                {
                    ItemIndex = i;
                    return;
                }
            }
        }

        public void RemoveItem(string name)
        {
            for (int i = 0; i < ItemCount; ++i)
            {
                if (ItemNames[i] == name)
                {
                    if ((ItemIndex == i && i > 0) || ItemIndex > i)
                        --ItemIndex;

                    --ItemCount;
                    ItemNames.RemoveAt(i);
                    ItemValues.RemoveAt(i);
                    return;
                } 
            }
        }

        /// <summary>
        /// Clear the current list of items
        /// </summary>
        public void Clear()
        {
            ItemNames.Clear();
            ItemValues.Clear();
            ItemCount = 0;
            ItemIndex = 0;
        }

        /// <summary>
        /// Accept input from a player's controller instance. The length of time this is called is determined on instantiation.
        /// </summary>
        /// <param name="inputState">Reference to the player's controller instance</param>
        public override void HandleInput(PlayerInput inputState)
        {
            if (ItemCount <= 0)
                return;

            int old = ItemIndex;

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

            if (old != ItemIndex && OnItemChange != null)
                OnItemChange();
                
        }

        /// <summary>
        /// Ensure the current item index does not exceed the bounds of the array
        /// </summary>
        void ValidateIndex()
        {
            if (!LoopList)
                ItemIndex = (int)MathHelper.Clamp(ItemIndex, 0, ItemCount - 1);
            else if (ItemIndex >= ItemCount)
                ItemIndex -= ItemCount;
            else if (ItemIndex < 0)
                ItemIndex += ItemCount;
        }

        /// <summary>
        /// Render the text element
        /// </summary>
        /// <param name="sb"></param>
        public override void Draw(SpriteBatch sb)
        {
            base.Draw(sb);

            if (ItemCount > 0)
            {
                //Store the center and offset the Y position slightly for visual balance
                Vector2 posCenter = Center;
                posCenter.Y += 5;

                //If the selection lerp is 0, the menu element is currently lerping toward being deselected...
                if (SelectionLerp == 0)
                {
                    //...so draw the smaller font
                    posCenter.X += 25;
                    sb.DrawString(Font, ItemNames[ItemIndex], posCenter, NormalColor, 0f, Vector2.Zero, 1f, SpriteEffects.None, 1f);
                }

                //If selection lerp is 1, the element fully selected...
                else if (SelectionLerp == 1)
                {
                    //...so draw the larger font and an arrow on both sides
                    posCenter.X += 65;
                    sb.DrawString(Font, ItemNames[ItemIndex], posCenter, ActiveColor, 0f, Vector2.Zero, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.None, 1f);

                    if (SelectionLerp > 0)
                    {
                        Vector2 measure = Font.MeasureString(ItemNames[ItemIndex]);
                        measure.X *= C_SELECTION_EFFECT_END_SCALE;
                        measure.Y *= C_SELECTION_EFFECT_END_SCALE;
                        
                        float centerY = posCenter.Y + measure.Y * .5f;
                        sb.Draw(ArrowTexture, new Vector2(posCenter.X - 10, centerY), null, ActiveColor, 0f, ArrowOrigin, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.None, 1f);
                        sb.Draw(ArrowTexture, new Vector2(posCenter.X + measure.X + 10, centerY), null, ActiveColor, 0f, ArrowOrigin, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.FlipHorizontally, 1f);
                    }
                }

                //Otherwise, the element is resizing to be selected
                else
                {
                    float textScale = MathHelper.Lerp(1, C_SELECTION_EFFECT_END_SCALE, SelectionLerp);

                    posCenter.X += MathHelper.Lerp(25, 65, SelectionLerp);

                    byte fade = (byte)MathHelper.Clamp(MathHelper.Lerp(NormalColor.R, ActiveColor.R, SelectionLerp), 0, 255);
                    Color c = new Color(fade, fade, fade, (byte)255);

                    sb.DrawString(Font, ItemNames[ItemIndex], posCenter, c, 0f, Vector2.Zero, textScale, SpriteEffects.None, 1f);

                    if (SelectionLerp > 0)
                    {
                        Vector2 measure = Font.MeasureString(ItemNames[ItemIndex]);
                        measure.X *= textScale;
                        measure.Y *= textScale;

                        float centerY = posCenter.Y + measure.Y * .5f;
                        sb.Draw(ArrowTexture, new Vector2(posCenter.X - 10, centerY), null, c, 0f, ArrowOrigin, textScale, SpriteEffects.None, 1f);
                        sb.Draw(ArrowTexture, new Vector2(posCenter.X + measure.X + 10, centerY), null, c, 0f, ArrowOrigin, textScale, SpriteEffects.FlipHorizontally, 1f);
                    }
                }
            }
        }



    }
}
