using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects.Particles
{
    public class ParticleTrailInstance
    {
        [System.Flags]
        public enum ParticleTrailFlags
        {
            UseDirectionRotationForEmission = 1
        }

        public ParticleTrailFlags Flags = ParticleTrailFlags.UseDirectionRotationForEmission;

        /// <summary>
        /// Used to see if something is active in the world
        /// </summary>
        public bool IsActive;

        private bool NeedsTrailUpdate;
        /// <summary>
        /// The old position of the trail vertex; The current position
        /// is stored ion position
        /// </summary>
        public Vector2[] OldPosition;

        /// <summary>
        /// The current position of the trail position vertex
        /// </summary>
        public Vector2 Position;

        /// <summary>
        /// The trail that is being used to render a specific object
        /// </summary>
        public ParticleTrail Trail { get; private set; }

        /// <summary>
        /// Particles that are active in that world and still need to render
        /// or update
        /// </summary>
        /// <remarks>A list here because you will need to remove partiles 
        /// in the middle of iteration.</remarks>
        public ParticleList ActiveParticles;

        public ParticleTrailInstance()
        {
            OldPosition = new Vector2[5];
            ActiveParticles = new ParticleList();
        }

        /// <summary>
        /// Resets all the data to give a new ParticleTrail.
        /// </summary>
        /// <param name="t">The trail we want to use</param>
        public void Initialize(ParticleTrail t)
        {
            // One start point per particle type of the trail.
            if (OldPosition.Length < t.ParticleTypes.Count) OldPosition = new Vector2[t.ParticleTypes.Count];
            for (int i = 0; i < OldPosition.Length; i++)
            {
                OldPosition[i].X = 0;
                OldPosition[i].Y = 0;
            }

            IsActive = true;

            Trail = t;
        }

        public void UpdatePosition(Vector2 newPosition)
        {
            Position.X = newPosition.X;
            Position.Y = newPosition.Y;

            NeedsTrailUpdate = true;
        }

        /// <summary>
        /// Updats the trail and any other particle related problems
        /// </summary>
        /// <param name="elapsed">Time since last update</param>
        public void Update(float elapsed)
        {
            // If the position of the trail object has changed make sure the
            // trail is updated
            if (NeedsTrailUpdate)
            {
                //set all the data in the trail based on the new position
                Trail.Update(this);

                NeedsTrailUpdate = false;
            }

            int i = 0;
            for (; i < ActiveParticles.NormalParticles.Count; i++)
            {
                ActiveParticles.NormalParticles[i].Update(elapsed, 1.0f);

                if (!ActiveParticles.NormalParticles[i].IsAlive)
                {
                    Particle p = ActiveParticles.NormalParticles[i];
                    ActiveParticles.Remove(p);
                    ParticleFactory.ReleaseParticle(p);
                    i--;
                }
            }

            i = 0;
            for (; i < ActiveParticles.AdditiveParticles.Count; i++)
            {
                ActiveParticles.AdditiveParticles[i].Update(elapsed, 1.0f);

                if (!ActiveParticles.AdditiveParticles[i].IsAlive)
                {
                    Particle p = ActiveParticles.AdditiveParticles[i];
                    ActiveParticles.Remove(p);
                    ParticleFactory.ReleaseParticle(p);
                    i--;
                }
            }
        }

        public void SetPosition(Vector2 position)
        {
            this.Position.X = position.X;
            this.Position.Y = position.Y;

            //init trail
            for (int i = 0; i < OldPosition.Length; i++)
            {
                OldPosition[i].X = position.X;
                OldPosition[i].Y = position.Y;
            }
        }

        /// <summary>
        /// Draws all the normal partiles
        /// </summary>
        /// <param name="sb">Sprite batch to aid in the drawing of the particle.</param>
        public void DrawNormal(SpriteBatch sb)
        {
            lock (ActiveParticles.NormalParticles)
            {
                for (int i = 0; i < ActiveParticles.NormalParticles.Count; i++)
                {
                    ActiveParticles.NormalParticles[i].Draw(sb);
                }
            }
        }


        /// <summary>
        /// Draws all the additive partiles
        /// </summary>
        /// <param name="sb">Sprite batch to aid in the drawing of the particle.</param>
        public void DrawAdditive(SpriteBatch sb)
        {
            lock (ActiveParticles.AdditiveParticles)
            {
                for (int i = 0; i < ActiveParticles.AdditiveParticles.Count; i++)
                {
                    ActiveParticles.AdditiveParticles[i].Draw(sb);
                }
            }
        }
    }
}
