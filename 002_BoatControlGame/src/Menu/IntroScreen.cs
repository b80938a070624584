/*
 * Plays a timed logo introduction, then shows an animated water start screen that waits for a
 * controller to press A or Start before changing to the main menu. Activate chains scheduled tasks
 * and Animator callbacks that drive LogoScale and two draw colors through the IAnimatable members,
 * and the last step switches IntroState to StartScreen. Draw and Update both branch on IntroState.
 * On the start screen, whether TextureDrawColor has faded fully in decides both whether input is
 * accepted and whether Draw shows the pulsing prompt or a darkening overlay.
 */
using System;
using PrireBex;
using PrireBex.Game;
using PrireBex.Menu;
using PrireBex.Animation;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;

using Microsoft.Xna.Framework.Content;
using BoatControl.Game.Effects;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
namespace BoatControl.Game.Menu
{
    class IntroScreen : Screen, IAnimatable
    {
        private enum IntroductionState
        {
            Introduction,
            StartScreen
        }

        /// <summary>
        /// The Animate overloads compare the property name against entries of this array by index,
        /// so the array order (LogoScale, TextureDrawColor, EyeDrawColor) must stay in step with
        /// those checks.
        /// </summary>
        public string[] AnimatableFields { get { return m_animatable_fields; } }
        public void Animate(string property, float value)
        {
            if (property == m_animatable_fields[0]) // LogoScale
                LogoScale = value;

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

        /// <summary>
        /// Color values arrive here and are rebuilt as Color from the vector components; any other
        /// name throws NotImplementedException.
        /// </summary>
        public void Animate(string property, Vector4 value)
        {
            if (property == m_animatable_fields[1]) // TextureDrawColor
                TextureDrawColor = new Color(value);

            else if (property == m_animatable_fields[2]) // EyeDrawColor
                EyeDrawColor = new Color(value);

            else
                throw new NotImplementedException("This property has not been implemented for animation!");
        }

        /// <summary>
        /// Starts in Introduction so the first Activate runs the logo sequence; once set to
        /// StartScreen it is never reset here, so later activations skip straight to the start
        /// screen.
        /// </summary>
        IntroductionState IntroState = IntroductionState.Introduction;
        Color TextureDrawColor = Color.TransparentWhite;
        Color EyeDrawColor = Color.TransparentWhite;

        SoundEffect LogoSoundEffect, OceanSounds;

        float LogoScale = 0.5f;

        RenderWaterEffect WaterEffect;
        Texture2D WaterTexture, WaterRefractionTexture;
        Vector2 Wind = new Vector2(0.01f, 0.01f);
        float WaveHeight = 0.2f;
        float RippleSize = 3;

        Texture2D BannerTexture;
        Texture2D PressATexture;
        Texture2D OverlayTexture;

        Texture2D DravoTiaLogo;
        Vector2 DravoTiaLogoOrigin;
        Texture2D DravoTiaEye;

        Curve Curve_EaseIn;

        string[] m_animatable_fields = {  "LogoScale",
                                          "TextureDrawColor",
                                          "EyeDrawColor"
                                       };



        public IntroScreen(GameModule module, ScreenSet set) : base(module, set)
        {

        }

        public override void Initialize()
        {           
            // The water resources come from the ROOT and GLOBAL pools, while the banner, prompt,
            // logo and sounds load into PLAYER_1; these must all be loaded before Activate plays
            // the logo sound or Draw runs.
            WaterEffect = new RenderWaterEffect(ParentModule);
            WaterTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.ROOT, "Textures\\Interface\\Menu\\menu_water");
            WaterRefractionTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.ROOT, "Textures\\Scene\\water_bump");

            BannerTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.PLAYER_1, "Textures\\Interface\\Menu\\intro_banner");
            PressATexture = ParentModule.Content.Load<Texture2D>(ResourcePool.PLAYER_1, "Textures\\Interface\\Menu\\intro_pressa");
            OverlayTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.GLOBAL, "Textures\\Interface\\white_1px");

            LogoSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.PLAYER_1, "Sounds\\GUI\\logo_intro");
            OceanSounds = ParentModule.Content.Load<SoundEffect>(ResourcePool.PLAYER_1, "Sounds\\Effects\\ocean");

            DravoTiaLogo = ParentModule.Content.Load<Texture2D>(ResourcePool.PLAYER_1, "Textures\\Interface\\Menu\\intro_logo_base");
            DravoTiaLogoOrigin = new Vector2(DravoTiaLogo.Width * 0.5f, DravoTiaLogo.Height * 0.5f);
            DravoTiaEye = ParentModule.Content.Load<Texture2D>(ResourcePool.PLAYER_1, "Textures\\Interface\\Menu\\intro_logo_eye");

            Curve_EaseIn = ParentModule.Content.Load<Curve>(ResourcePool.GLOBAL, "Curves\\ease_in");
        }

        public override void Activate()
        {
            base.Activate();

            if (IntroState == IntroductionState.Introduction)
            {
                ParentModule.TaskScheduler.CancelAllTasks(false);
                // Timeline in seconds: at 0.5 the sound plays, the logo scales from 0.93 to 1.0
                // over 2.8 and fades in over 2.6. At 3.1 the eye fades in over 1.0. After a 2.0
                // wait, at 6.1 both fade out over 1.5. At 7.6 the state switches, the ocean loop
                // starts, and TextureDrawColor fades in again over 2.0, so input is accepted from
                // about 9.6.
                ParentModule.TaskScheduler.ScheduleTask(0.5f, () =>
                {
                    LogoSoundEffect.Play();
                    ParentModule.Animator.Animate(this, "LogoScale", 0.93f, 1.0f, 2.8f, null, Curve_EaseIn);
                    ParentModule.Animator.Animate(this, "TextureDrawColor", Color.TransparentBlack, Color.White, 2.6f, () =>
                    {
                        ParentModule.Animator.Animate(this, "EyeDrawColor", Color.TransparentBlack, Color.White, 1.0f, () =>
                        {
                            ParentModule.TaskScheduler.ScheduleTask(2.0f, () =>
                            {
                                ParentModule.Animator.Animate(this, "TextureDrawColor", Color.White, Color.TransparentBlack, 1.5f);
                                ParentModule.Animator.Animate(this, "EyeDrawColor", Color.White, Color.TransparentBlack, 1.5f, () =>
                                {
                                    IntroState = IntroductionState.StartScreen;
                                    OceanSounds.Play(0.25f, 0.0f, 0.0f, true);
                                    // Reusing TextureDrawColor drives the start screen's fade from
                                    // black, because Draw covers the screen with an overlay whose
                                    // alpha is 255 minus this color's alpha.
                                    ParentModule.Animator.Animate(this, "TextureDrawColor", Color.TransparentBlack, Color.White, 2.0f);
                                });
                            }, false);
                        }, Curve_EaseIn);
                    });

                });
            }
            else
            {
                // Returning to this screen after the intro skips every fade: full alpha lets
                // Update accept input at once and makes Draw show the prompt instead of the
                // overlay.
                TextureDrawColor = Color.White;
            }
        }

        public override void Update(float elapsed)
        {
            if (!Guide.IsVisible)
            {
                // A press made while the fade is still below alpha 255 is ignored.
                if (IntroState == IntroductionState.StartScreen && TextureDrawColor.A == 255)
                {
                    for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
                    {
                        Player plr = ParentModule.Players.GetPlayer(i);
                        // With no registered player for this index, the raw gamepad is polled. A
                        // or Start on a connected pad creates a Player, registers it and makes it
                        // master. Sensitivity is set to Low because no gamer profile is consulted.
                        if (plr == null)
                        {
                            GamePadState state = GamePad.GetState(i);

                            if (state.IsConnected && (state.Buttons.A == ButtonState.Pressed || state.Buttons.Start == ButtonState.Pressed))
                            {
                                plr = new Player(ParentModule);
                                plr.SetPlayerIndex(i);
                                ParentModule.Players.Add(plr);
                                GameModule.SetMasterPlayer(plr);
                                (ParentModule as BoatModule).Sensitivity = ControllerSensitivity.Low;
                                Set.ChangeScreen(typeof(MainMenuRoot));
                            }
                        }
                        else if (plr.Input.ButtonA.IsPressed || plr.Input.ButtonStart.IsPressed)
                        {
                            // An existing player takes the controller sensitivity from its
                            // LocalGamer's defaults when one is present, otherwise Low.
                            GameModule.SetMasterPlayer(plr);

                            if(plr.LocalGamer == null)
                                (ParentModule as BoatModule).Sensitivity = ControllerSensitivity.Low;
                            else
                                (ParentModule as BoatModule).Sensitivity = plr.LocalGamer.GameDefaults.ControllerSensitivity;

                            Set.ChangeScreen(typeof(MainMenuRoot));
                        }
                    }
                }
            }
        }

        public override void Draw()
        {
            if (IntroState == IntroductionState.Introduction)
            {
                // The logo is centred on the 1280x720 screen and tinted by TextureDrawColor, so
                // its alpha follows the fades; the eye is drawn unscaled at a fixed position and
                // tinted by EyeDrawColor.
                ParentModule.SpriteBatch.Draw(DravoTiaLogo, new Vector2(640, 360), null, TextureDrawColor, 0.0f, DravoTiaLogoOrigin, LogoScale, SpriteEffects.None, 1.0f);
                ParentModule.SpriteBatch.Draw(DravoTiaEye, new Vector2(678, 299), null, EyeDrawColor, 0.0f, Vector2.Zero, 1.0f, SpriteEffects.None, 1.0f);
            }
            else
            {
                // The water shader needs its own SpriteBatch pass, so the open batch is ended here
                // and begun again afterwards, leaving a batch open for the banner and the draws
                // that follow.
                ParentModule.SpriteBatch.End();
                WaterEffect.Render(WaterTexture, WaterRefractionTexture, ParentModule.ParentGame.TotalElapsedGameTime, WaveHeight, RippleSize, Wind);
                ParentModule.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None);

                ParentModule.SpriteBatch.Draw(BannerTexture, new Vector2(205, 150), null, Color.White);

                // Full alpha means the fade has finished, so the prompt's alpha pulses over total
                // game time. Otherwise a black overlay with alpha 255 minus TextureDrawColor.A
                // covers the screen; for example, A = 55 gives an overlay alpha of 200.
                if (TextureDrawColor.A == 255)
                {
                    ParentModule.SpriteBatch.Draw(PressATexture, new Vector2(475, 360), null, new Color((byte)255, (byte)255, (byte)255, (byte)DreamMath.Pulsate(ParentModule.ParentGame.TotalElapsedGameTime, 15, 100, 255)));
                }
                else
                {
                    Color drawColor = new Color(0, 0, 0, 255 - TextureDrawColor.A);
                    ParentModule.SpriteBatch.Draw(OverlayTexture, new Rectangle(0, 0, 1280, 720), null, drawColor);    
                }
            }
        }
    }
}
