/*
 * Abstract base for game-mode logic run by a RabidGophersModule; it keeps the owning module for
 * subclasses and declares the activate, reset, update and draw steps each mode implements.
 */
using System;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;

using PrireBex.Game.Logic;

namespace RabidGophers.Game.Logic
{
    abstract class RabidGophersLogic : ILogic
    {
        protected RabidGophersModule ParentModule;

        public Single Duration;

        public RabidGophersLogic(RabidGophersModule module)
        {
            ParentModule = module;
        }

        public abstract void Activate();
        public abstract void DeActivate();
        public abstract void Reset(Boolean playEffects);

        public abstract void Update(Single elapsed);
        public abstract void Draw();
    }
}
