/*
 * The example's module: loads the mission Levels\Example from content and draws its level layout
 * through a SplitScreenRenderManager, whose camera gives the transform and the clip.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Drawing;
using PrireBex.Game;
using PrireBex.Game.Level;

namespace PrireBex.Example
{
    public class ExampleModule : GameModule
    {
        /// <summary>
        /// Set only in LoadGame; GetWorldSize and RenderScene read it, so neither may run before
        /// LoadGame.
        /// </summary>
        private Mission Mission;

        public ExampleModule(IDreamscapeGame game)
            : base(game)
        {
            // Set in the constructor, so it is in place before LoadGame or any drawing runs.
            PrireBex.Settings.Environment.GameName = "PrireBexExample";
        }

        public override void LoadGame()
        {
            // Loaded from the ResourcePool.Game pool, and then Mission.Load is given this module.
            this.Mission = this.Content.Load<Mission>(ResourcePool.Game, "Levels\\Example");
            this.Mission.Load(this);

            this.RenderManager = new SplitScreenRenderManager(this);
            // RenderScreen in Draw calls RenderScene through this delegate, so it must be assigned
            // before the first Draw.
            this.RenderManager.RenderScene = RenderScene;
        }

        public override Vector2 GetWorldSize()
        {
            return this.Mission.MissionSize;
        }

        private void RenderScene(Camera camera)
        {
            // The camera's transform maps the layout's world coordinates onto the screen, and
            // ScreenClip below bounds what is drawn.
            this.SpriteBatch.Begin(SpriteBlendMode.AlphaBlend, SpriteSortMode.Deferred, SaveStateMode.None, camera.Transform);
            this.Mission.Level.Layout.DrawBackground(this.SpriteBatch, this.Mission.Level.Resources, camera.ScreenClip, true, true);
            this.SpriteBatch.End();
        }

        public override void Draw()
        {
            // The split-screen scene is rendered before base.Draw runs.
            this.RenderManager.RenderScreen();

            base.Draw();
        }
    }
}
