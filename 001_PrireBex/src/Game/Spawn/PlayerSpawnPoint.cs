/*
 * An editor-placed entity with a team byte and static orientation that skips updates. It is drawn
 * only in the editor, as an icon centered on its position, and every position change flags it for
 * network sync.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Net;
using PrireBex.Networking.Sync;
using PrireBex.Physics;
using PrireBex.Physics.Collisions;
using PrireBex.Game.Entities;

namespace PrireBex.Game.Spawn
{
    public class PlayerSpawnPoint : Entity
    {
        public byte Team { get; set; }

        private Texture2D SpawnPointIcon;

        public PlayerSpawnPoint(GameModule module, Player p, ushort type)
            : base(module, p, type)
        {
            IsTemporary = false;
            IgnoreUpdate = true;
            LockPositionToSimulation = true;
            // The icon is loaded only in the editor, and Draw checks the same flag, so the
            // unloaded icon is never drawn elsewhere.
            if(Settings.Environment.IsEditor)
                SpawnPointIcon = ParentModule.Content.Load<Texture2D>(ResourcePool.Game, "Textures\\Objects\\icon_playerspawn");
        }

        public override void SetPosition(Vector2 position)
        {
            base.SetPosition(position);
            // Flagged after every position change so the new position is included in the next
            // sync.
            DueForSync = true;
        }

        protected override void InitializePhysicsAndCollision()
        {
            OrientationObject = new StaticEntityOrientation();
        }

        public override RectangleF CreateBoundsRectangleF()
        {
            // A fixed 50×50 box centered on Position; at (100, 200) it spans (75, 175) to (125,
            // 225).
            return new RectangleF(Position.X - 25, Position.Y - 25, 50, 50);
        }

        public override void Draw()
        {
            if (Settings.Environment.IsEditor)
            {
                // The origin is the icon's center, so the icon sits centered on Position.
                ParentModule.SpriteBatch.Draw(SpawnPointIcon, Position, null, Color.White, 0.0f, new Vector2(SpawnPointIcon.Width / 2, SpawnPointIcon.Height / 2), 1.0f, SpriteEffects.None, 1.0f);
            }
        }
    }
}
