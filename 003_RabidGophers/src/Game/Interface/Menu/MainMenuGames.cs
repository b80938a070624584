/*
 * Builds the "Games" menu page, which has three items that start the Gopher Blast, Gopher Bombs or
 * Gopher Sniper modes, next to a panel listing best times for the selected mode. Each item's Tag
 * holds its game type, and the selection-changed handler turns that into a level number, fetches
 * the fastest times for it from BestTimesManager and rewrites the shared Lines rows in place. Draw
 * only reads those rows. Activate and a ten-second countdown in Update call the same handler, so
 * the panel is refreshed even when the selection doesn't change. In trial mode the Bombs and
 * Sniper items show a promo overlay with a purchase prompt instead of starting the game.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Game;
using PrireBex.Menu;
using PrireBex;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Storage;
using System;
using Microsoft.Xna.Framework.Input;

namespace RabidGophers.Game.Interface.Menu
{
  /// <summary>
  /// Main menu screen for choosing a game
  /// </summary>
  class MainMenuGames : MainMenuBaseScreen
  {
    public MainMenuGames(GameModule module, MainMenu set)
      : base(module, set)
    { }

    /// <summary>
    /// One text row of the best-times panel; both strings start empty, so Draw can output rows that
    /// have no time yet without null checks.
    /// </summary>
    class BestTimesLine
    {
      public string GamerTag = string.Empty;
      public string TimeString = string.Empty;
    }

    /// <summary>
    /// The array has a fixed number of rows, one per time slot the manager keeps for a level.
    /// LoadResources creates the entries, so it must run before the selection handler or Draw
    /// touches them.
    /// </summary>
    private BestTimesLine[] Lines = new BestTimesLine[BestTimesManager.C_MAX_TIMES_PER_LEVEL];

    private string BestTimesTitle;
    private Vector2 BestTimesOrigin;
    private SpriteFont BestTimesFont;
    private Texture2D BestTimesPanel;

    public override void LoadResources()
    {
      base.LoadResources();

      // The promo textures are loaded only in trial mode, which is the only case where the Bombs
      // and Sniper handlers push them as overlays.
      if (Guide.IsTrialMode)
      {
        SnipePromoTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Instructions\\gopher_snipe_promo");
        BombPromoTexture = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Instructions\\gopher_bombs_promo");
      }

      BestTimesPanel = ParentModule.Content.Load<Texture2D>(ResourcePool.Global, "Textures\\Interface\\Menu\\MainMenu\\besttimes");
      BestTimesFont = ParentModule.Content.Load<SpriteFont>(ResourcePool.Level, "Fonts\\Pericles_14");
      BestTimesTitle = "TOP 15 BEST TIMES";
      // Half the measured title size is used as the draw origin, so the title is centred on (915,
      // 209) whatever its length.
      BestTimesOrigin = BestTimesFont.MeasureString(BestTimesTitle) * 0.5f;

      for (int i = 0; i < Lines.Length; i++)
      {
        Lines[i] = new BestTimesLine();
      }
    }

    Texture2D SnipePromoTexture;
    Texture2D BombPromoTexture;

    /// <summary>
    /// Seconds between automatic reloads of the best-times rows; Update counts BestTimesUpdateDelay
    /// down and the selection handler sets it back to this value.
    /// </summary>
    const float C_UPDATE_DELAY = 10f;
    float BestTimesUpdateDelay = C_UPDATE_DELAY;

    /// <summary>
    /// Initializes the screen
    /// </summary>
    public override void Initialize()
    {
      base.Initialize();

      Title = "Games";
      ShowButtons = true;

      // create gopher wack item
      ScalingTextItem gopher_wack = new ScalingTextItem("Gopher Blast");
      gopher_wack.Center = new Vector2(180, 230);
      gopher_wack.OnUse = delegate()
      {
        (ParentModule as RabidGophersModule).StartGame(RabidGophersGameType.GopherWack);
      };
      // The game type stored in Tag is cast to int by the selection handler and used as the level
      // number for the best-times lookup.
      gopher_wack.Tag = RabidGophersGameType.GopherWack;
      Items.Add(gopher_wack);

      // create gopher bombs item
      ScalingTextItem gopher_bombs = new ScalingTextItem("Gopher Bombs");
      gopher_bombs.Center = new Vector2(180, 290);
      gopher_bombs.OnUse = delegate()
      {
        // In trial mode the game does not start; the A binding opens the marketplace only if the
        // master player's pad has a gamer signed in to LIVE who may buy content, and otherwise a
        // message box explains why not.
        if (Guide.IsTrialMode)
        {
          ButtonBindingCollection responses = new ButtonBindingCollection();
          responses.CreateBinding(ButtonType.A, delegate()
          {
            if (Guide.IsTrialMode && !Guide.IsVisible)
            {
              // The signed-in gamer is looked up by the master player's pad index and can be null
              // when no profile is signed in on that pad, which the following test handles.
              SignedInGamer gamer = SignedInGamer.SignedInGamers[GameModule.MasterPlayer.LocalPlayerIndex];
              if (gamer == null || !gamer.IsSignedInToLive || !gamer.Privileges.AllowPurchaseContent)
              {
                Guide.BeginShowMessageBox(GameModule.MasterPlayer.LocalPlayerIndex, "Invalid Account for Purchase", "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.", new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
              }
              else Guide.ShowMarketplace(GameModule.MasterPlayer.LocalPlayerIndex);
            }
          }, null);
          // The overlay is pushed with Start and the A binding, so the promo stays on screen until
          // the overlay manager handles one of those buttons.
          ParentModule.ImageOverlayManager.PushOverlay(BombPromoTexture, ButtonType.Start, responses);
        }
        else
        (ParentModule as RabidGophersModule).StartGame(RabidGophersGameType.GopherBombs);
      };
      gopher_bombs.Tag = RabidGophersGameType.GopherBombs;
      Items.Add(gopher_bombs);

      // create gopher sniper item
      ScalingTextItem gopher_snipe = new ScalingTextItem("Gopher Sniper");
      gopher_snipe.Center = new Vector2(180, 350);
      gopher_snipe.OnUse = delegate()
      {
        if (Guide.IsTrialMode)
        {
          ButtonBindingCollection responses = new ButtonBindingCollection();
          responses.CreateBinding(ButtonType.A, delegate()
          {
            if (Guide.IsTrialMode && !Guide.IsVisible)
            {
              SignedInGamer gamer = SignedInGamer.SignedInGamers[GameModule.MasterPlayer.LocalPlayerIndex];
              if (gamer == null || !gamer.IsSignedInToLive || !gamer.Privileges.AllowPurchaseContent)
              {
                Guide.BeginShowMessageBox(GameModule.MasterPlayer.LocalPlayerIndex, "Invalid Account for Purchase", "Your current account is not allowed to purchase online games. Make sure you are signed into Xbox LIVE and that your parental controls have downloadable content enabled.", new string[] { "Ok" }, 0, MessageBoxIcon.Error, null, null);
              }
              else Guide.ShowMarketplace(GameModule.MasterPlayer.LocalPlayerIndex);
            }
          }, null);
          ParentModule.ImageOverlayManager.PushOverlay(SnipePromoTexture, ButtonType.Start, responses);
        }
        else
        (ParentModule as RabidGophersModule).StartGame(RabidGophersGameType.GopherSnipe);
      };
      gopher_snipe.Tag = RabidGophersGameType.GopherSnipe;
      Items.Add(gopher_snipe);

      // set event
      Items.OnSelectionChanged += new ItemList.SelectionChangedCallback(Items_OnSelectionChanged);

    }

    void Items_OnSelectionChanged(Item newItem)
    {
      // Only items whose Tag is a game type refresh the rows; any other item leaves the panel and
      // the countdown as they are.
      if (newItem.Tag is RabidGophersGameType)
      {
        BestTimesUpdateDelay = C_UPDATE_DELAY;

        int level = (int)newItem.Tag;

        // Rows beyond the returned times are cleared, so a level with fewer times than there are
        // rows shows blank lines below them and no stale entries.
        var array = BestTimesManager.GetFastestTimesForLevel(level);

        int j = 0;
        for (; j < Lines.Length; j++)
        {
          if (j < array.Length)
          {
            Lines[j].GamerTag = array[j].GamerTag;
            TimeSpan s = TimeSpan.FromSeconds(array[j].Time);
            // The third field is hundredths of a second, for example 75.456 s gives Minutes 1,
            // Seconds 15, 456 ms, t = 45 and the string "01:15:45".
            int t = s.Milliseconds / 10;
            Lines[j].TimeString = string.Format("{0:00}:{1:00}:{2:00}", s.Minutes, s.Seconds, t);
          }

          else
          {
            Lines[j].GamerTag = string.Empty;
            Lines[j].TimeString = string.Empty;
          }
        }
      }
    }

    /// <summary>
    /// Activates the screen
    /// </summary>
    public override void Activate()
    {
      // Reloads the panel for whichever item is selected when the screen becomes active.
      Items_OnSelectionChanged(Items[Items.SelectedIndex]);
    }

    /// <summary>
    /// Resets the screen
    /// </summary>
    public override void Reset()
    {
    }

    /// <summary>
    /// Updates the screen
    /// </summary>
    /// <param name="elapsed">Elapsed time</param>
    public override void Update(float elapsed)
    {
      base.Update(elapsed);

      // When the countdown reaches zero, the handler reloads the rows and also resets the delay,
      // so the times are reloaded about every ten seconds while the screen updates.
      BestTimesUpdateDelay -= elapsed;
      if (BestTimesUpdateDelay <= 0)
        Items_OnSelectionChanged(Items[Items.SelectedIndex]);
    }

    /// <summary>
    /// Draws the screen
    /// </summary>
    public override void Draw()
    {
      base.Draw();

      // fix bug that might cause overlay to get stuck on title
      if (ParentModule.ImageOverlayManager.IsOverlayActive && !Guide.IsTrialMode)
        ParentModule.ImageOverlayManager.PopOverlay();

      ParentModule.SpriteBatch.Draw(BestTimesPanel, new Vector2(690, 150), Color.White);
      ParentModule.SpriteBatch.DrawString(BestTimesFont, BestTimesTitle, new Vector2(915, 209), Color.Black, 0, BestTimesOrigin, 1.0f, SpriteEffects.None, 1);
      for (int i = 0; i < Lines.Length; i++)
      {
        // The row whose gamer tag matches the master player's name is drawn in lime green, and
        // other rows are drawn in black.
        Color c = GameModule.MasterPlayer != null && GameModule.MasterPlayer.Name == Lines[i].GamerTag ? Color.LimeGreen : Color.Black;
        // Rows are 26 pixels apart, starting at y = 250, so row 2 is drawn at y = 302, with the
        // tag at x = 735 and the time at x = 1010.
        ParentModule.SpriteBatch.DrawString(BestTimesFont, Lines[i].GamerTag, new Vector2(735, 250 + 26 * i), c);
        ParentModule.SpriteBatch.DrawString(BestTimesFont, Lines[i].TimeString, new Vector2(1010, 250 + 26 * i), c);
      }
    }
  }
}
