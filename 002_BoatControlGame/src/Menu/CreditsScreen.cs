/*
 * Scrolls pairs of credit lines over an animated water background. After a half-second start
 * delay, each pair's title slides from the right edge off to the left while its name slides the
 * opposite way, both over 4 seconds on a loaded curve. The name animation's completion starts the
 * next pair, and after the last pair the screen switches back to the previous screen. The Animator
 * moves the text through the string-keyed Animate(Vector2) overload. LoadResources must run before
 * Update, since it fills CreditsStrings.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex;
using PrireBex.Menu;
using PrireBex.Game;
using PrireBex.Animation;
using BoatControl.Game.Effects;

namespace BoatControl.Game.Menu
{
    class CreditsScreen : Screen, IAnimatable
    {
        private SpriteFont TitleFont;
        private SpriteFont NameFont;
        private Curve TextMovementCurve;

        /// <summary>
        /// Index of the next title; the entries alternate title and name, so this advances by 2.
        /// </summary>
        private int CreditsIndex;
        private string[] CreditsStrings;
        private string CurrentTitleString;
        /// <summary>
        /// Animator handle for the running title animation; 0 means none, which the completion
        /// callback restores.
        /// </summary>
        private uint CurrentTitleAnimation;
        private string CurrentNameString;
        private uint CurrentNameAnimation;
        private float StartDelay = 0f;

        /// <summary>
        /// Set while a pair is on screen and cleared only by the name animation's callback or by
        /// Reset.
        /// </summary>
        private bool IsTextAnimationActive = false;
        private Vector2 CurrentTitlePosition = new Vector2(-200);
        private Vector2 CurrentNamePosition = new Vector2(-200);
        /// <summary>
        /// These strings must match the names passed to Animator.Animate, since Animate(Vector2)
        /// dispatches on them.
        /// </summary>
        private string[] m_animatable_fields =
        {
            "CurrentTitlePosition",
            "CurrentNamePosition",
        };
        public string[] AnimatableFields { get { return m_animatable_fields; } }

        private RenderWaterEffect WaterEffect;
        private Vector2 Wind = new Vector2(0.01f, 0.01f);
        private float WaveHeight = 0.2f, RippleSize = 3;
        private Texture2D WaterTexture, WaterRefractionTexture;

        /// <summary>
        /// Only Vector2 positions are animated; this overload and the Vector3 and Vector4 ones
        /// throw.
        /// </summary>
        public void Animate(String property, float value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(String property, Vector2 value)
        {
            if (property == m_animatable_fields[0])
                CurrentTitlePosition = value;
            else if (property == m_animatable_fields[1])
                CurrentNamePosition = value;
            else
                throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(String property, Vector3 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(String property, Vector4 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public CreditsScreen(GameModule module, ScreenSet set)
            : base(module, set)
        {
        }

        public override void Initialize()
        {
            WaterEffect = new RenderWaterEffect(ParentModule);
            WaterTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.INTERFACE, "Textures\\Interface\\Menu\\menu_water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.INTERFACE, "Textures\\Scene\\water_bump");
        }

        public override void Reset()
        {
            base.Reset();
            IsTextAnimationActive = false;
            // Cancels any animation still running so it cannot move the text after the screen
            // restarts.
            if (CurrentTitleAnimation != 0)
                ParentModule.Animator.CancelAnimation(CurrentTitleAnimation);
            if (CurrentNameAnimation != 0)
                ParentModule.Animator.CancelAnimation(CurrentNameAnimation);
            // Only Y is restored; X is reassigned when the next pair starts.
            CurrentTitlePosition.Y = -200;
            CurrentNamePosition.Y = -200;
            CreditsIndex = 0;
            StartDelay = 0f;
        }

        /// <summary>
        /// The screen has finished loading with the assets it is given.
        /// </summary>
        public override void LoadResources()
        {
            TitleFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.FONTS, "Fonts\\Pericles_72");
            NameFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.FONTS, "Fonts\\Pericles_54");
            TextMovementCurve = ParentModule.Content.Load<Curve>(ResourcePool.CURVES, "Curves\\center_pause");
            CreditsStrings = ParentModule.Content.Load<string[]>(ResourcePool.FONTS, "Data\\Credits");
            for (int i = 0; i < CreditsStrings.Length; ++i)
            {
                // Turns the literal two-character sequence backslash-n in the data into real line
                // breaks.
                CreditsStrings[i] = CreditsStrings[i].Replace("\\n", "\n");
            }
        }

        public override void Update(float elapsed)
        {
            // Accumulates elapsed time and does nothing else until half a second has passed.
            if (StartDelay < 0.5f)
            {
                StartDelay += elapsed;
                return;
            }

            if (!IsTextAnimationActive)
            {
                // Because entries are consumed in pairs, reaching the array length means every
                // pair has been shown. The flag set below then stops ChangeScreen being requested
                // again on later frames until Reset.
                if (CreditsIndex == CreditsStrings.Length)
                {
                    Set.ChangeScreen(PreviousScreen.GetType(), false);
                }
                else
                {
                    CurrentTitleString = CreditsStrings[CreditsIndex];
                    CurrentNameString = CreditsStrings[CreditsIndex + 1];
                    CreditsIndex += 2;

                    // The title starts at x 1280 and ends at minus its own measured width, so it
                    // fully leaves the left edge; a 400-wide title ends at x -400.
                    CurrentTitlePosition = new Vector2(1280, 225);
                    CurrentTitleAnimation = ParentModule.Animator.Animate(
                        this, "CurrentTitlePosition", CurrentTitlePosition,
                        new Vector2(
                            -TitleFont.MeasureString(CurrentTitleString).X,
                            CurrentTitlePosition.Y
                        ), 4f,
                        () =>
                        {
                            CurrentTitleAnimation = 0;
                        },
                        TextMovementCurve, false);

                    // The name mirrors the title, starting one width off the left and ending at x
                    // 1280.
                    CurrentNamePosition = new Vector2(-NameFont.MeasureString(CurrentNameString).X, 325);
                    CurrentNameAnimation = ParentModule.Animator.Animate(
                        this, "CurrentNamePosition", CurrentNamePosition,
                        new Vector2(1280, CurrentNamePosition.Y),
                        4f,
                        () =>
                        {
                            CurrentNameAnimation = 0;
                            // Only the name's callback ends the pair; both animations share the
                            // duration and curve, so they finish together.
                            IsTextAnimationActive = false;
                        },
                        TextMovementCurve, false);
                }

                IsTextAnimationActive = true;
            }
        }

        /// <summary>
        /// Renders the credits screen.
        /// </summary>
        public override void Draw()
        {
            // Ends the caller's sprite batch so the water effect can render on its own, then
            // restarts the batch with alpha blending for the text.
            ParentModule.SpriteBatch.End();
            WaterEffect.Render(WaterTexture,
                        WaterRefractionTexture,
                        ParentModule.ParentGame.TotalElapsedGameTime, WaveHeight, RippleSize, Wind);

            ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend);


            if (IsTextAnimationActive)
            {
                ParentModule.SpriteBatch.DrawString(TitleFont, CurrentTitleString, CurrentTitlePosition, Color.Black);
                ParentModule.SpriteBatch.DrawString(NameFont, CurrentNameString, CurrentNamePosition, Color.White);
            }
        }
    }
}
