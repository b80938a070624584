/*
 * Plays the credits as title/name pairs that slide across the screen. After a half-second delay,
 * each title moves right to left along y=225 while its name moves left to right along y=325. The
 * module's animator moves both, writing positions back through the IAnimatable Animate overload.
 * When the name's animation completes it clears IsTextAnimationActive, which lets the next Update
 * start the next pair. Once every pair has been shown, the screen switches back to the previous
 * one, and Reset cancels running animations and rewinds to the first pair.
 */
using System;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;
using PrireBex.Menu;
using PrireBex.Game;
using PrireBex.Animation;

namespace RabidGophers.Game.Interface.Menu
{
    class CreditsScreen : PrireBex.Menu.Screen, PrireBex.Animation.IAnimatable
    {
        #region Constructor

        public CreditsScreen(GameModule module, ScreenSet set)
            : base(module, set) { }

        #endregion

        #region Activation/Deactivation, Input, Update, and Draw

        SpriteFont TitleFont;
        SpriteFont NameFont;

        Curve TextMovementCurve;

        int CreditsIndex;
        /// <summary>
        /// Alternating title and name entries; Update reads index and index+1 together, so the
        /// array must hold an even number of entries.
        /// </summary>
        string[] CreditsStrings;

        /// <summary>
        /// Initializes screen elements.
        /// </summary>
        public override void Initialize()
        {

        }

        /// <summary>
        /// Resets the screen to its default state.
        /// </summary>
        public override void Reset()
        {
            base.Reset();

            IsTextAnimationActive = false;
            // An animation id of 0 means nothing is running; the completion callbacks set these
            // back to 0, so only live animations are cancelled.
            if (CurrentTitleAnimation != 0) ParentModule.Animator.CancelAnimation(CurrentTitleAnimation);
            if (CurrentNameAnimation != 0) ParentModule.Animator.CancelAnimation(CurrentNameAnimation);

            // Parks both texts off screen until Update places the next pair.
            CurrentTitlePosition.Y = -200;
            CurrentNamePosition.Y = -200;

            CreditsIndex = 0;
            // Restarts the half-second wait before the first pair appears.
            StartDelay = 0;
        }

        /// <summary>
        /// Loads resources.
        /// </summary>
        public override void LoadResources()
        {
            TitleFont = ParentModule.Content.Load<SpriteFont>(PrireBex.ResourcePool.Game, "Fonts\\Pericles_72");
            NameFont = ParentModule.Content.Load<SpriteFont>(PrireBex.ResourcePool.Game, "Fonts\\Pericles_54");

            TextMovementCurve = ParentModule.Content.Load<Curve>(PrireBex.ResourcePool.Engine, "Curves\\center_pause");

            CreditsStrings = ParentModule.Content.Load<string[]>(PrireBex.ResourcePool.Game, "Data\\Credits");
            for (int i = 0; i < CreditsStrings.Length; i++)
            {
                // The loaded entries contain literal backslash-n pairs; replacing them with real
                // line breaks lets DrawString show multi-line entries.
                CreditsStrings[i] = CreditsStrings[i].Replace(@"\n", "\n");
            }
        }

        /// <summary>
        /// Seconds waited so far; Update returns early until this reaches 0.5.
        /// </summary>
        float StartDelay = 0;
        /// <summary>
        /// True from the moment a pair starts until the name animation's completion callback clears
        /// it; Draw shows text only while it is set.
        /// </summary>
        bool IsTextAnimationActive = false;

        Vector2 CurrentTitlePosition = new Vector2(-200);
        /// <summary>
        /// Animator id for the title movement, or 0 when none is running.
        /// </summary>
        uint CurrentTitleAnimation;
        string CurrentTitleString;

        Vector2 CurrentNamePosition = new Vector2(-200);
        uint CurrentNameAnimation;
        string CurrentNameString;

        /// <summary>
        /// Updates this object.
        /// </summary>
        /// <param name="elapsed">The amount of time elapsed since the last update.</param>
        public override void Update(float elapsed)
        {
            if (StartDelay < 0.5f)
            {
                StartDelay += elapsed;
                return;
            }

            if (!IsTextAnimationActive)
            {
                // CreditsIndex advances by two per pair, so with 6 strings it equals the length
                // after three pairs and the screen leaves.
                if (CreditsIndex == CreditsStrings.Length)
                    Set.ChangeScreen(PreviousScreen.GetType(), false);
                else
                {
                    CurrentTitleString = CreditsStrings[CreditsIndex];
                    CurrentNameString = CreditsStrings[CreditsIndex + 1];
                    CreditsIndex += 2;

                    // The title starts at x=1280 and ends at minus its measured width, so it
                    // finishes fully past the left edge; 4 is passed as the duration.
                    CurrentTitlePosition = new Vector2(1280, 225);
                    CurrentTitleAnimation = ParentModule.Animator.Animate(this, m_animatable_fields[0],
                        CurrentTitlePosition, new Vector2(-TitleFont.MeasureString(CurrentTitleString).X, 225), 4,
                        () => { CurrentTitleAnimation = 0; }, TextMovementCurve, false);

                    // The name runs the opposite way, starting fully past the left edge and ending
                    // at x=1280.
                    CurrentNamePosition = new Vector2(-NameFont.MeasureString(CurrentNameString).X, 325);
                    // Only this callback clears IsTextAnimationActive, so the next pair waits for
                    // the name; both animations get the same duration and curve.
                    CurrentNameAnimation = ParentModule.Animator.Animate(this, m_animatable_fields[1],
                        CurrentNamePosition, new Vector2(1280, 325), 4,
                        () => { CurrentNameAnimation = 0; IsTextAnimationActive = false; },
                        TextMovementCurve, false);
                }

                // Also set on the exit branch, so no further pair is started after ChangeScreen.
                IsTextAnimationActive = true;
            }
        }

        /// <summary>
        /// Draws all screen elements.
        /// </summary>
        public override void Draw()
        {
            if (IsTextAnimationActive)
            {
                ParentModule.SpriteBatch.DrawString(TitleFont, CurrentTitleString, CurrentTitlePosition,
                    Color.Gray);
                ParentModule.SpriteBatch.DrawString(NameFont, CurrentNameString, CurrentNamePosition,
                    Color.White);
            }
        }

        #endregion

        #region IAnimatable Members

        /// <summary>
        /// Names handed to the animator; Animate(string, Vector2) compares against these same
        /// entries to pick which position to write.
        /// </summary>
        string[] m_animatable_fields = new string[]
        {
            "CurrentTitlePosition", "CurrentNamePosition"
        };
        public string[] AnimatableFields
        {
            get { return m_animatable_fields; }
        }

        /// <summary>
        /// Only Vector2 positions animate on this screen; the float, Vector3 and Vector4 overloads
        /// throw for any name.
        /// </summary>
        public void Animate(string property, float value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector2 value)
        {
            // Called by the animator with each interpolated value; any name other than the two
            // listed throws.
            if (property == m_animatable_fields[0])
                CurrentTitlePosition = value;
            else if (property == m_animatable_fields[1])
                CurrentNamePosition = value;
            else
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
    }
}
