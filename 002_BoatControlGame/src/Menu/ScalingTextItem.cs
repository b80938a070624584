/*
 * A menu item that draws a text string which grows and changes color while selected. OnSelect
 * starts an Animator tween of SelectionLerp toward 1 or 0, SelectionAnimationID tracks the running
 * tween so a later selection change can cancel it, and Draw maps SelectionLerp to scale and color.
 * LoadResources must run before Draw, because it loads the font and the bounce curve and measures
 * the text.
 */
using System;

using PrireBex;
using PrireBex.Animation;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace BoatControl.Game.Menu
{
    class ScalingTextItem : Item, IAnimatable
    {
        protected const float C_SELECTION_EFFECT_SPEED_UP = 0.5f;
        protected const float C_SELECTION_EFFECT_SPEED_DOWN = 0.25f;
        protected const float C_SELECTION_EFFECT_START_SCALE = 1.0f;
        protected const float C_SELECTION_EFFECT_END_SCALE = 1.1f;

        protected SpriteFont Font = null;
        protected string Text = null;
        protected Vector2 TextSize, TextOrigin;

        public Color ActiveColor = Color.White, NormalColor = Color.White;
        /// <summary>
        /// Zero means no selection tween is running; any other value is the Animator id to cancel.
        /// </summary>
        protected uint SelectionAnimationID = 0;
        protected float SelectionLerp = 0.0f;
        protected Curve SelectionCurve;
        
        string[] m_animatable_fields = { "SelectionLerp" };
        public string[] AnimatableFields { get { return m_animatable_fields; } }
        public void Animate(string property, float value)
        {
            if (property == m_animatable_fields[0]) // SelectionLerp
                SelectionLerp = value;

            else
                throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector2 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector3 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector4 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public ScalingTextItem(string text)
        {
            Text = text;
        }

        protected override void OnSelect()
        {
            // Cancelling first lets a quick select and deselect reverse from the current
            // SelectionLerp instead of leaving two tweens writing the same field.
            if (SelectionAnimationID != 0)
            {
                ParentModule.Animator.CancelAnimation(SelectionAnimationID);
                SelectionAnimationID = 0;
            }

            // Durations scale with the distance still to cover. From SelectionLerp 0.4, growing
            // takes 0.5 * 0.6 = 0.3 s using the bounce curve, and shrinking takes 0.25 * 0.4 = 0.1
            // s with no curve.
            if (IsSelected == true && SelectionLerp < 1.0f)
            {
                SelectionAnimationID = ParentModule.Animator.Animate(this, "SelectionLerp", SelectionLerp, 1.0f,
                                                                     C_SELECTION_EFFECT_SPEED_UP * (1 - SelectionLerp),
                                                                     SelectionAnimationFinished, SelectionCurve);
            }
            else if (IsSelected == false && SelectionLerp > 0.0f)
            {
                SelectionAnimationID = ParentModule.Animator.Animate(this, "SelectionLerp", SelectionLerp, 0.0f,
                                                                     C_SELECTION_EFFECT_SPEED_DOWN * SelectionLerp,
                                                                     SelectionAnimationFinished);
            }
        }

        private void SelectionAnimationFinished()
        {
            // Clearing the id on completion keeps OnSelect from cancelling a tween that has
            // already ended.
            SelectionAnimationID = 0;
        }

        public override void LoadResources(ResourceManager content)
        {
            Font = content.Load<SpriteFont>(ResourcePool.GLOBAL, "Fonts\\Pericles_24");
            SelectionCurve = content.Load<Curve>(ResourcePool.GLOBAL, "Curves\\bounce_in");
            TextSize = Font.MeasureString(Text);
            TextOrigin = Vector2.Zero;
            // The origin is left-aligned and vertically centred, so Center marks the text's left
            // edge at mid-height, and scaling grows the text rightwards and equally up and down.
            TextOrigin.Y = TextSize.Y * 0.5f;
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);
        }

        public override void Draw(SpriteBatch sb)
        {
            // The endpoints draw exactly NormalColor at scale 1 or ActiveColor at 1.1; in between,
            // the scale is interpolated, so SelectionLerp 0.5 gives 1.05.
            if (SelectionLerp == 0.0f)
            {
                sb.DrawString(Font, Text, Center, NormalColor, 0.0f,
                                   TextOrigin, 1.0f, SpriteEffects.None, 1.0f);
            }
            else if (SelectionLerp == 1.0f)
            {
                sb.DrawString(Font, Text, Center, ActiveColor, 0.0f,
                                   TextOrigin, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.None, 1.0f);
            }
            else
            {
                float scale = MathHelper.Lerp(1.0f, C_SELECTION_EFFECT_END_SCALE, SelectionLerp);
                // Only the red channel is interpolated, and it is copied to green and blue with
                // full alpha. The clamp keeps the byte within 0 to 255 if SelectionLerp leaves the
                // 0 to 1 range.
                byte rb = (byte)MathHelper.Clamp(MathHelper.Lerp(NormalColor.R,
                                                                ActiveColor.R,
                                                                SelectionLerp), 0.0f, 255);
                var color = new Color(rb, rb, rb, (byte)255);

                sb.DrawString(Font, Text, Center, color, 0.0f,
                                   TextOrigin, scale, SpriteEffects.None, 1.0f);
            }
        }
    }
}
