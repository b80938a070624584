/*
 * Pools a fixed set of debris pieces, throws a random burst of them out of an explosion, and
 * updates and draws the pieces in use. Every piece stays in DebrisList for its whole life.
 * FreeDebris holds the pieces available for reuse, and Update puts a piece back there once it is
 * inactive and flagged for removal.
 */
#region Using Directives

using System;
using System.Collections.Generic;
using PrireBex.Game;
using PrireBex.Drawing.Sprites;

#endregion

namespace PrireBex.Effects.Debris
{
    public class DebrisManager : IDisposable
    {
        #region Variables

        /// <summary>
        /// Binds the sheet to every piece, free or active, since DebrisList holds all of them; it
        /// must be called after the constructor.
        /// </summary>
        public void LoadDebrisResources(DynamicSpriteSheet debrisSprites)
        {
            for (int i = 0; i < this.DebrisList.Count; ++i)
                this.DebrisList[i].BindDebrisSheet(debrisSprites);
        }

        private List<Debris> DebrisList { get; set; }
        private Queue<Debris> FreeDebris { get; set; }

        /// <summary>
        /// Only the constructor reads this, so changing it later does not resize the pool.
        /// </summary>
        public int C_DEBRIS_COUNT = 50;

        #endregion

        #region Constructors

        public DebrisManager(GameModule module)
        {
            this.DebrisList = new List<Debris>();
            this.FreeDebris = new Queue<Debris>();

            for (int i = 0; i < C_DEBRIS_COUNT; ++i)
            {
                Debris d = new Debris(module, this);
                this.DebrisList.Add(d);
                this.FreeDebris.Enqueue(d);
            }
        }

        #endregion

        #region Debris Creation

        public void CreateDebris(Microsoft.Xna.Framework.Vector2 position, Explosion exp)
        {
            DebrisInformation i = exp.DebrisInformation;

            // The count is drawn between the explosion's minimum and maximum. Each piece flies at
            // the explosion angle plus a random offset within plus or minus Range, with its speed
            // scaled by the ejection force.
            var debrisNum = DreamRandom.Integer(i.MinNumberDebris, i.MaxNumberDebris);

            for (int j = 0; j < debrisNum; ++j)
            {
                var angle = exp.Angle + DreamRandom.Float(-exp.Range, exp.Range);
                var velocity = DreamMath.RotationToVector(angle) * i.DebrisEjectionForce;

                this.CreateDebris(position, velocity);
            }
        }

        public void CreateDebris(Microsoft.Xna.Framework.Vector2 position, Microsoft.Xna.Framework.Vector2 velocity)
        {
            // When the pool is empty the piece is skipped, so a large burst can produce fewer
            // pieces than were asked for.
            if (this.FreeDebris.Count == 0)
            {
                Console.WriteLine("Debris system does not have any free debris; skipping creation!");
                return;
            }

            var newDebris = this.FreeDebris.Dequeue();
            newDebris.Initialize(0, 2f, 0.5f, DreamRandom.Float(0.5f, 1f));
            newDebris.Velocity = velocity;
            newDebris.Position = position;
            newDebris.Rotation = DreamRandom.AngleInRadians();
            // The spin rate is twenty times the random starting angle, so pieces start at
            // different angles and also spin at different rates.
            newDebris.RotationalVelocity = newDebris.Rotation * 20f;
        }

        #endregion

        #region Update and Draw

        public void Update(float elapsed)
        {
            foreach (Debris d in this.DebrisList)
            {
                if (d.IsActive) d.Update(elapsed);

                // Return deactivated debris to queue.
                if (d.IsFlaggedForRemoval && !d.IsActive)
                {
                    // Clearing the flag right after enqueueing stops an inactive piece from being
                    // queued again on later passes.
                    this.FreeDebris.Enqueue(d);
                    d.IsFlaggedForRemoval = false;
                }
            }
        }

        public void Draw()
        {
            foreach (Debris d in this.DebrisList)
            {
                if (d.IsActive) d.Draw();
            }
        }

        #endregion

        #region Disposal

        public void Dispose()
        {
            this.DebrisList.Clear();
            this.DebrisList = null;

            this.FreeDebris.Clear();
            this.FreeDebris = null;
        }

        #endregion
    }
}
