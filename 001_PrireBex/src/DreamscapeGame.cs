/*
 * Hosts the XNA game loop for a single active game module. The constructor requests a 1280x720
 * back buffer and creates the resource manager and gamer services, and LoadContent makes the
 * shared SpriteBatch. Each frame, Update passes elapsed seconds to the module and then to the
 * optional diagnostics, and Draw clears to black before drawing them in the same order.
 * UnloadContent unloads the module and disposes diagnostics and resources.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.GamerServices;
using PrireBex.Game;
using PrireBex.Diagnostics;

namespace PrireBex
{
    public class DreamscapeGame : Microsoft.Xna.Framework.Game, IDreamscapeGame
    {
        #region Active Module

        /// <summary>
        /// Null until SetActiveGame runs; Update, Draw and UnloadContent skip the module while it
        /// is null.
        /// </summary>
        public GameModule ActiveModule { get; private set; }

        #endregion

        #region Set Game

        /// <summary>
        /// Loads the module as soon as it is set. Only the first call is accepted; once a module is
        /// active, any later call throws before touching it.
        /// </summary>
        public void SetActiveGame(GameModule gm)
        {
            // Yea, this isn't done.
            if (this.ActiveModule != null) throw new NotImplementedException("Need to finalize existing game if we are changing games; implement finalization logic!");

            this.ActiveModule = gm;
            this.ActiveModule.LoadGame();
        }

        #endregion

        #region TotalElapsedTime

        /// <summary>
        /// The amount of time the game has been running in seconds.
        /// </summary>
        public float TotalElapsedGameTime { get; private set; }

        #endregion

        #region Diagnostics

        public DiagnosticsManager DiagnosticsManager { get; private set; }

        #endregion

        #region Device Managers

        public GraphicsDeviceManager GraphicsManager { get; private set; }
        public SpriteBatch SpriteBatch { get; private set; }
        /// <summary>
        /// Explicit interface member that hands out the device owned by the XNA Game base class.
        /// </summary>
        GraphicsDevice IDreamscapeGame.GraphicsDevice
        {
            get { return GraphicsDevice; }
        }

        #endregion

        #region Resource Manager

        public ResourceManager ResourceManager { get; private set; }

        #endregion

        #region Constructors

        public DreamscapeGame()
            : base()
        {
            // Create GraphicsDeviceManager from stock library
            this.GraphicsManager = new GraphicsDeviceManager(this);
            this.GraphicsManager.PreferredBackBufferWidth = 1280;
            this.GraphicsManager.PreferredBackBufferHeight = 720;

            // Content is loaded relative to the "Content" folder, using this game's service
            // container.
            this.ResourceManager = new ResourceManager("Content", this.Services);

            // Gamer Services Component
            this.Components.Add(new GamerServicesComponent(this));
        }

        #endregion

        #region Initializers

        protected override void Initialize()
        {
            base.Initialize();
        }

        /// <summary>
        /// Creates diagnostics at most once. Until then it stays null and is skipped by update,
        /// draw and unload.
        /// </summary>
        public virtual void InitializeDiagnostics()
        {
            if (this.DiagnosticsManager == null)
                this.DiagnosticsManager = new DiagnosticsManager(this);
        }

        protected override void LoadContent()
        {
            // Create SpriteBatch using GraphicsDevice
            this.SpriteBatch = new SpriteBatch(GraphicsDevice);
        }

        protected override void UnloadContent()
        {
            if (this.ActiveModule != null)
                this.ActiveModule.UnloadGame();

            if (this.DiagnosticsManager != null)
                this.DiagnosticsManager.Dispose();

            this.ResourceManager.Dispose();
        }

        #endregion

        #region Update and Draw

        protected override void Update(GameTime gameTime)
        {
            // Total game time is cached each frame, and elapsed time is converted to float
            // seconds; for example, a 16.67 ms frame gives about 0.0167.
            this.TotalElapsedGameTime = (float)gameTime.TotalGameTime.TotalSeconds;
            float elapsed = (float)gameTime.ElapsedGameTime.TotalSeconds;

            if (this.ActiveModule != null)
                this.ActiveModule.Update(elapsed);

            if (this.DiagnosticsManager != null)
                this.DiagnosticsManager.Update(elapsed);

            // base.Update runs after the module and diagnostics, so registered components such as
            // gamer services update last.
            base.Update(gameTime);
        }

        protected override void Draw(GameTime gameTime)
        {
            GraphicsDevice.Clear(Color.Black);

            if (this.ActiveModule != null)
                this.ActiveModule.Draw();

            if (this.DiagnosticsManager != null)
                this.DiagnosticsManager.Draw((float)gameTime.ElapsedGameTime.TotalSeconds);

            base.Draw(gameTime);
        }

        #endregion
    }
}
