/*
 * Plain holder for a texture, its size and offset, the sprite draw settings and a refraction
 * strength. It has no behavior, and every field starts at a neutral default, with the strength at
 * 0.05.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects.Post.Refraction
{
    public class RefractionEffectTexture
    {
        public Texture2D Texture = null;
        public Vector2 TextureSize = Vector2.Zero;
        public Vector2 RealOffset = Vector2.Zero;
        // Draw Vars
        public Vector2 Position = Vector2.Zero;
        public Color Color = Color.White;
        public Rectangle? Source = null;
        public Vector2 Origin = Vector2.Zero;
        public Vector2 Scale = Vector2.One;
        public float Rotation = 0.0f;
        public float RefractionStrength = 0.05f;
    }
}
