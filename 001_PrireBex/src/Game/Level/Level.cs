/*
 * Sets up a level by loading its resources, building the layout from them and registering
 * collision with the physics simulator; Dispose unregisters collision.
 */
using Microsoft.Xna.Framework;

using PrireBex.Game.Level.Layout;
using PrireBex.Game.Level.Collision;
using PrireBex.Game.Entities;

namespace PrireBex.Game.Level
{
    public class Level
    {
        public LevelResources Resources;

        public LevelLayout Layout;

        public LevelCollision Collision;

        public void Initialize(GameModule module, Vector2 missionSize)
        {
            // Resources must load first because Layout.Initialize is handed them.
            Resources.Initialize(module.Content);

            Layout.Initialize(module, true, missionSize, Resources);
            Collision.RegisterCollision(module.PhysicsSimulator);
        }

        public void Dispose()
        {
            Collision.UnRegisterCollision();
        }
    }
}
