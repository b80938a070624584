/*
 * Draws a menu entry's text and animates one SelectionLerp value between 0 and 1 whenever its
 * selection changes. OnSelect asks the parent module's animator to tween that value, and the
 * animator writes it back through Animate. Draw turns the value into a scale between 1 and 1.1 and
 * a gray between NormalColor and ActiveColor. LoadResources must run before Draw, since it loads
 * the font and measures the text.
 */
using System;
using System.Xml.Serialization;
using PrireBex.Animation;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace RabidGophers.Game.Interface.Menu
{
    class ScalingTextItem : Item, IAnimatable
    {

        #region [> INTERFACE PROPERTIES <]

        /// <summary>
        /// Names accepted by Animate; index 0 is also the name passed to the animator in OnSelect,
        /// so the two must stay the same string.
        /// </summary>
        private string[] m_animatable_fields = new string[]
        {
            "SelectionLerp"
        };
        public string[] AnimatableFields { get { return m_animatable_fields; } }

        #endregion

        #region [> INTERFACE MEMBERS <]

        public void Animate(string property, float value)
        {
            // Only this float overload is wired up; any other name throws, as do the vector
            // overloads below.
            if (property == m_animatable_fields[0])
                this.SelectionLerp = value;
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

        #endregion

        #region [> FIELDS <]

        /// <summary>
        /// Multiplied by the distance still to travel in OnSelect, so the value passed to the
        /// animator shrinks when a tween is resumed part way.
        /// </summary>
        protected const float C_SELECTION_EFFECT_SPEED_UP = 0.5f;
        protected const float C_SELECTION_EFFECT_SPEED_DOWN = 0.25f;

        protected const float C_SELECTION_EFFECT_START_SCALE = 1f;
        protected const float C_SELECTION_EFFECT_END_SCALE = 1.1f;

        protected SpriteFont Font;
        protected string Text;

        public Color ActiveColor = Color.White;
        public Color NormalColor = Color.Gray;
        protected Vector2 TextSize;
        protected Vector2 TextOrigin;

        protected uint SelectionAnimationID = 0;
        protected Curve SelectionCurve;
        protected float SelectionLerp = 0f;

        #endregion

        #region [> CONSTRUCTION <]

        public ScalingTextItem(string text)
            : base()
        {
            this.Text = text;
        }

        #endregion

        protected override void OnSelect()
        {
            // A running tween is cancelled first so two tweens never write SelectionLerp at once;
            // the finish callback clears the ID for tweens that end on their own.
            if (SelectionAnimationID != 0)
            {
                ParentModule.Animator.CancelAnimation(SelectionAnimationID);
                SelectionAnimationID = 0;
            }

            if (IsSelected && SelectionLerp < 1f)
            {
                // From SelectionLerp 0.4, the value passed after the target is 0.5 × 0.6 = 0.3;
                // going back down from 0.4 it is 0.25 × 0.4 = 0.1.
                SelectionAnimationID = ParentModule.Animator.Animate(this, m_animatable_fields[0], SelectionLerp, 1f, C_SELECTION_EFFECT_SPEED_UP * (1f - SelectionLerp), SelectionAnimationFinished, SelectionCurve);
            }
            else if (!IsSelected && SelectionLerp > 0f)
            {
                SelectionAnimationID = ParentModule.Animator.Animate(this, m_animatable_fields[0], SelectionLerp, 0f, C_SELECTION_EFFECT_SPEED_DOWN * (SelectionLerp), SelectionAnimationFinished, SelectionCurve);
            }
        }

        private void SelectionAnimationFinished()
        {
            SelectionAnimationID = 0;
        }

        public override void LoadResources(PrireBex.ResourceManager content)
        {
            Font = content.Load<SpriteFont>(PrireBex.ResourcePool.GLOBAL, @"Fonts\Pericles_24");
            SelectionCurve = content.Load<Curve>(PrireBex.ResourcePool.GLOBAL, @"Curves\bounce_in");

            // The origin sits at the left edge and vertical middle of the measured text, so the
            // text starts at Center.X and is centred on Center.Y, and scaling grows it rightward
            // and equally up and down.
            TextSize = Font.MeasureString(Text);
            TextOrigin = Vector2.Zero;
            TextOrigin.Y = TextSize.Y * 0.5f;
        }

        public override void Update(float elapsed)
        {
            base.Update(elapsed);
        }

        public override void Draw(SpriteBatch sb)
        {
            // The exact 0 and 1 cases draw with the plain colors and scales; anything between is
            // blended.
            if (SelectionLerp == 0f)
            {
                // Draw normal
                sb.DrawString(Font, Text, Center, NormalColor, 0, TextOrigin, 1f, SpriteEffects.None, 1f);
            }
            else if (SelectionLerp == 1f)
            {
                // Draw active
                sb.DrawString(Font, Text, Center, ActiveColor, 0f, TextOrigin, C_SELECTION_EFFECT_END_SCALE, SpriteEffects.None, 1f);
            }
            else
            {
                // Draw scaled
                float scale = MathHelper.Lerp(C_SELECTION_EFFECT_START_SCALE, C_SELECTION_EFFECT_END_SCALE, SelectionLerp);
                // Only the red channels are blended, and the result fills all three components, so
                // the in-between color is a gray; with Gray (128) and White (255) at 0.5 it is
                // 191, drawn at scale 1.05.
                byte lerp_color = (byte)MathHelper.Clamp(MathHelper.Lerp((float)NormalColor.R, (float)ActiveColor.R, SelectionLerp), 0f, 255f);
                Color color = new Color(lerp_color, lerp_color, lerp_color, (byte)255);

                sb.DrawString(Font, Text, Center, color, 0f, TextOrigin, scale, SpriteEffects.None, 1f);
            }
        }
    }
}
