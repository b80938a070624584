using System;
using System.Collections.Generic;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using PrireBex.Game;
using PrireBex.Game.Entities;

namespace PrireBex.Effects.Particles
{
    // Allows for s thread safe way implementing a free particle pool and an object pool generically...
    public static class ParticleFactory
    {
        private static Queue<Particle> FreeParticlesQueue = new Queue<Particle>();
        private const int C_BUFFER = 10;
        // Could be made to return a particle and a bool... to tell if it has Max Capacity
        public static Particle GetParticle()
        {
            lock (FreeParticlesQueue)
            {
                ActiveParticles++;
                if (FreeParticlesQueue.Count > C_BUFFER /* This will speed things up... */)
                {
                    return FreeParticlesQueue.Dequeue();
                }
                else return new Particle();
            }

        }
        public static void ReleaseParticle(Particle p)
        {
            if (p == null)
                throw new Exception(); // This shouldn't occur because only the particle manager can release particles
            lock (FreeParticlesQueue)
            {
                ActiveParticles--;
                FreeParticlesQueue.Enqueue(p);
            }
        }
        // Properties
        public static uint ActiveParticles { get; private set; } = 0;
        public static int FreeParticles {
            get { return FreeParticlesQueue.Count; }
        }
    }
}
