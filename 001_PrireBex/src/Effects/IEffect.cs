/*
 * Contract for an effect that is advanced by elapsed time, drawn with a SpriteBatch, and flagged
 * as active or additive.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects
{
    public interface IEffect
    {
        bool IsAdditive { get; }
        bool IsActive { get; }

        void Update(float elapsed);
        void Draw(SpriteBatch sb);
    }
}
