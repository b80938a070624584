using System;
using PrireBex;
using PrireBex.Animation;
using PrireBex.Game;
using PrireBex.Menu;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.GamerServices;
using RabidGophers.Game.Effects.Post;

namespace RabidGophers.Game.Interface.Menu
{
  class IntroScreen : Screen, IAnimatable
  {
    #region Enums

    enum IntroductionState
    {
      Introduction,
      StartScreen
    }

    #endregion

    #region Variables

    /// <summary>
    /// Logo sound effect
    /// </summary>
    SoundEffect LogoSoundEffect;

    /// <summary>
    /// Background texture
    /// </summary>
    Texture2D BackgroundTexture;

    /// <summary>
    /// Press A Texture
    /// </summary>
    Texture2D PressATexture;

    /// <summary>
    /// DravoTia Logo
    /// </summary>
    Texture2D DravoTiaLogo;

    /// <summary>
    /// Logo origin
    /// </summary>
    Vector2 DravoTiaLogoOrigin;

    /// <summary>
    /// The Squid's eye
    /// </summary>
    Texture2D DravoTiaEye;

    /// <summary>
    /// Ease-in animation curve
    /// </summary>
    Curve Curve_EaseIn;

    IntroductionState IntroState = IntroductionState.Introduction;

    #endregion

    #region Animation Properties

    /// <summary>
    /// Color used for drawing
    /// </summary>
    Color TextureDrawColor = Color.TransparentWhite;

    /// <summary>
    /// The squid eye's draw color
    /// </summary>
    Color EyeDrawColor = Color.TransparentWhite;

    /// <summary>
    /// The logo scale
    /// </summary>
    float LogoScale = 0.5f;

    /// <summary>
    /// Animatable fields
    /// </summary>
    string[] m_animatable_fields = new string[]
    {
      "LogoScale",
      "TextureDrawColor",
      "EyeDrawColor"
    };

    #endregion

    #region IAnimatable Implementation 

    public string[] AnimatableFields { get { return m_animatable_fields; } }

    public void Animate(string property, float value)
    {
      if (property == m_animatable_fields[0]) LogoScale = value;
      else throw new NotImplementedException("This property has not been implemented for animation!");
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
      if (property == m_animatable_fields[1]) TextureDrawColor = new Color(value);
      else if (property == m_animatable_fields[2]) EyeDrawColor = new Color(value);
      else throw new NotImplementedException("This property has not been implemented for animation!");
    }

    #endregion

    #region Constructor

    /// <summary>
    /// Constructs a new Intro Screen
    /// </summary>
    /// <param name="module">Parent module</param>
    /// <param name="set">Parent screen set</param>
    public IntroScreen(GameModule module, ScreenSet set)
      : base(module, set)
    { }

    #endregion

    #region Initialization Methods

    /// <summary>
    /// Initializes the screen
    /// </summary>
    public override void Initialize()
    {
      // init textures
      BackgroundTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Menu\\MainMenu\\mainmenu_background");
      PressATexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Intro\\pressa");
      LogoSoundEffect = ParentModule.Content.Load<SoundEffect>(ResourcePool.Global, "Sounds\\GUI\\logo_intro");
      DravoTiaLogo = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Intro\\logo_base");
      DravoTiaLogoOrigin = new Vector2(DravoTiaLogo.Width * 0.5f, DravoTiaLogo.Height * 0.5f);
      DravoTiaEye = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Intro\\logo_eye");

      // load curve
      Curve_EaseIn = ParentModule.Content.Load<Curve>(ResourcePool.Level, "Curves\\ease_in");
    }

    #endregion

    #region Overrides

    /// <summary>
    /// Activates the screen
    /// </summary>
    public override void Activate()
    {
      // base
      base.Activate();

      // prevent storage check
      GlobalStorageManager.CanPromptForStorage = false;

      // setting up intro
      if (IntroState == IntroductionState.Introduction)
      {
        // cancel all tasks
        ParentModule.TaskScheduler.CancelAllTasks(false);

        // start the fancy animation
        ParentModule.TaskScheduler.ScheduleTask
        (
          0.5f,
          delegate()
          {
            // play logo sound effect
            LogoSoundEffect.Play();

            // first animate scaling and fading
            ParentModule.Animator.Animate(this, "LogoScale", 0.93f, 1f, 2.8f, null, Curve_EaseIn, false);
            ParentModule.Animator.Animate(this, "TextureDrawColor", Color.TransparentBlack, Color.White, 2.6f,
              delegate()
              {
                // then fade in the eye
                ParentModule.Animator.Animate(this, "EyeDrawColor", Color.TransparentBlack, Color.White, 1f,
                  delegate()
                  {
                    // wait 2 seconds
                    ParentModule.TaskScheduler.ScheduleTask
                    (
                      2,
                      delegate()
                      {
                        // fade out everything at the same time
                        ParentModule.Animator.Animate(this, "TextureDrawColor", Color.White, Color.TransparentBlack, 1.5f);
                        ParentModule.Animator.Animate(this, "EyeDrawColor", Color.White, Color.TransparentBlack, 1.5f,
                          delegate()
                          {
                            // now go to the main menu
                            IntroState = IntroductionState.StartScreen;
                            SongManager.PlaySong(SongManager.MenuSong);

                            // fade in the rest of the screen
                            ParentModule.Animator.Animate(this, "TextureDrawColor", Color.TransparentBlack, Color.White, 2f);
                          }
                        );
                      }
                    );
                  }
                  , Curve_EaseIn
                );
              }
            );
          }
        );
      }

      // otherwise make sure colors are right
      else
      {
        TextureDrawColor = Color.White;
      }
    }

    /// <summary>
    /// Updates the screen
    /// </summary>
    /// <param name="elapsed">Elapsed time</param>
    public override void Update(float elapsed)
    {
      // if guide isnt visible
      if (!Guide.IsVisible)
      {
        // if at start screen
        if (IntroState == IntroductionState.StartScreen)
        {
          // if not fading
          if (TextureDrawColor.A == 255)
          {
            // iterate through players
            for (PlayerIndex i = PlayerIndex.One; i <= PlayerIndex.Four; i++)
            {
              // attempt to get the player
              Player p = ParentModule.Players.GetPlayer(i);

              // if player does not exist
              if (p == null)
              {
                // check for a player attempting to join
                GamePadState state = GamePad.GetState(i);
                if (state.IsConnected && (state.Buttons.A == ButtonState.Pressed || state.Buttons.Start == ButtonState.Pressed))
                {
                  // create the player
                  p = new Player(ParentModule);
                  p.SetPlayerIndex(i);
                  ParentModule.Players.Add(p);
                  GameModule.SetMasterPlayer(p);

                  // go to the main menu
                  (ParentModule as RabidGophersModule).Sensitivity = ControllerSensitivity.Medium;
                  Set.ChangeScreen(typeof(MainMenuRoot));
                }
              }

              // otherwise, if player exists
              else
              {
                // forward input comparisons to inputmanager
                if (p.Input.ButtonA.IsPressed || p.Input.ButtonStart.IsPressed)
                {
                  // go to the main menu
                  GameModule.SetMasterPlayer(p);
                  if (p.LocalGamer == null) (ParentModule as RabidGophersModule).Sensitivity = ControllerSensitivity.Medium;
                  else (ParentModule as RabidGophersModule).Sensitivity = p.LocalGamer.GameDefaults.ControllerSensitivity;
                  Set.ChangeScreen(typeof(MainMenuRoot));
                }
              }
            }
          }
        }
      }
    }

    /// <summary>
    /// Draws the screen
    /// </summary>
    public override void Draw()
    {
      // if at introduction
      if (IntroState == IntroductionState.Introduction)
      {
        ParentModule.SpriteBatch.Draw(DravoTiaLogo, new Vector2(640, 360), null, TextureDrawColor, 0, DravoTiaLogoOrigin, LogoScale, SpriteEffects.None, 1);
        ParentModule.SpriteBatch.Draw(DravoTiaEye, new Vector2(678, 299), null, EyeDrawColor, 0, Vector2.Zero, 1, SpriteEffects.None, 1);
      }

      // otherwise if at start screen
      else
      {
        // draw background
        ParentModule.SpriteBatch.Draw(BackgroundTexture, Vector2.Zero, null, TextureDrawColor);

        // if not fading
        if (TextureDrawColor.A == 255)
        {
          // draw press A
          ParentModule.SpriteBatch.Draw(PressATexture, new Vector2(750, 170), null, new Color(255, 255, 255, (int)DreamMath.Pulsate(ParentModule.ParentGame.TotalElapsedGameTime, 15, 100, 255)));
        }
      }
    }

    #endregion
  }
}
