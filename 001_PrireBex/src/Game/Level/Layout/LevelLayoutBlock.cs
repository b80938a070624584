/*
 * A placed piece of level art with position, scale, rotation, origin, draw order and parallax. Its
 * world bounds are rebuilt after moves and scaling, and widened to cover any Position animation in
 * its AnimationBatch. Animation drives Position, Scale or Rotation by name through Animate.
 */
using System;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.GamerServices;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using Microsoft.Xna.Framework.Net;
using Microsoft.Xna.Framework.Storage;
using PrireBex.Animation;

using PrireBex.Game.Level.Collision;

namespace PrireBex.Game.Level.Layout
{
    public class LevelLayoutBlock : IMoveable, IScaleable, IAnimationBatchContainer, IAnimatable
    {
        public byte SourceSheet;
        public string SourceImage;
        /// <summary>
        /// SourceRectangle and WorldBounds are skipped by the content serializer and are not stored
        /// in content.
        /// </summary>
        [ContentSerializerIgnore]
        public Rectangle SourceRectangle;
        [ContentSerializerIgnore]
        public RectangleF WorldBounds;
        public bool GenerateCollision = true;

        public enum BlockLocationType
        {
            Background,
            Playfield,
            Foreground,
            Parallax
        };

        private Vector2 m_position;
        public BlockLocationType Order { get; set; }
        public Vector2 Origin { get; set; }
        public Vector2 Scale
        {
            get { return m_scale; }
            set { m_scale = value; }
        }
        public Vector2 Position
        {
            get { return m_position; }
            set { m_position = value; }
        }
        public float Rotation { get; set; }
        public SpriteEffects Effect { get; set; }
        public Vector2 ParallaxStrength
        {
            get { return m_parallax_strength; }
            set { m_parallax_strength = value; }
        }

        private AnimationBatch m_animation_batch;
        

        [ContentSerializer(Optional=true)]
        [DreamReflect(RequireClone=true)]
        public AnimationBatch AnimationBatch
        {
            get { return m_animation_batch; }
            // Replacing the batch first ends every animation on the old one.
            set { if (m_animation_batch != null) m_animation_batch.EndAllAnimations(); m_animation_batch = value; }
        }

        /// <summary>
        /// Scale starts at one, so a block with no scale set keeps its source size.
        /// </summary>
        private Vector2 m_scale = Vector2.One;
        private Vector2 m_parallax_strength = Vector2.Zero;

        /// <summary>
        /// Animate matches names by index into this array (0 Position, 1 Scale, 2 Rotation), so
        /// reordering it changes which property each name sets.
        /// </summary>
        private string[] m_animatable_fields = { "Position", "Scale", "Rotation" };
        public string[] AnimatableFields { get { return m_animatable_fields; } }

        #region IAnimatable Members

        /// <summary>
        /// Only Rotation takes a float; any other name throws.
        /// </summary>
        public void Animate(string property, float value)
        {
            if (property == m_animatable_fields[2]) Rotation = value;
            else throw new NotImplementedException("This property has not been implemented for animation!");
        }

        /// <summary>
        /// Position and Scale are the only Vector2 names, and setting them this way does not
        /// rebuild WorldBounds.
        /// </summary>
        public void Animate(string property, Vector2 value)
        {
            if (property == m_animatable_fields[0]) Position = value;
            else if (property == m_animatable_fields[1]) Scale = value;
            else throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector3 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        public void Animate(string property, Vector4 value)
        {
            throw new NotImplementedException("This property has not been implemented for animation!");
        }

        #endregion

        /// <summary>
        /// The rectangle's corner is Position minus the scaled Origin, and its size is the source
        /// size times Scale. For example, Position (100,50), Origin (16,16), Scale (2,2) and a
        /// 32x32 source give X 68, Y 18 and a size of 64x64.
        /// </summary>
        public void CalculateBounds()
        {
            RectangleF bounds = new RectangleF(
                Position.X - (Origin.X * Scale.X),
                Position.Y - (Origin.Y * Scale.Y),
                SourceRectangle.Width * Scale.X,
                SourceRectangle.Height * Scale.Y
                );

            // Rotation is applied to the base rectangle by RectangleF.TransformToRotation before
            // the animation extents are merged.
            bounds.TransformToRotation(Rotation);

            // Each Position instruction adds rectangles at its start and end values, using the
            // current Origin and Scale and no rotation, so the bounds cover both ends of the
            // motion. The values must be boxed Vector2, or the casts throw.
            if (AnimationBatch != null)
            {
                foreach (AnimationBatchInstruction ainst in AnimationBatch.Instructions)
                {
                    if (ainst.PropertyName != "Position") continue;
                    if (bounds == null)
                    {
                        bounds = new RectangleF(
                            ((Vector2)ainst.StartValue).X - (Origin.X * Scale.X),
                            ((Vector2)ainst.StartValue).Y - (Origin.Y * Scale.Y),
                            SourceRectangle.Width * Scale.X,
                            SourceRectangle.Height * Scale.Y
                            );
                    }
                    else
                    {
                        bounds.CombineWith(new RectangleF(
                            ((Vector2)ainst.StartValue).X - (Origin.X * Scale.X),
                            ((Vector2)ainst.StartValue).Y - (Origin.Y * Scale.Y),
                            SourceRectangle.Width * Scale.X,
                            SourceRectangle.Height * Scale.Y
                            ));
                    }
                    bounds.CombineWith(new RectangleF(
                            ((Vector2)ainst.EndValue).X - (Origin.X * Scale.X),
                            ((Vector2)ainst.EndValue).Y - (Origin.Y * Scale.Y),
                            SourceRectangle.Width * Scale.X,
                            SourceRectangle.Height * Scale.Y
                            ));
                }
            }

            // WorldBounds stays stale until this method runs again; SetScale and Move call it, but
            // the property setters do not.
            WorldBounds = bounds;
        }

        public void SetScale(float x, float y)
        {
            m_scale.X = x;
            m_scale.Y = y;
            CalculateBounds();
        }

        #region IMoveable Members

        /// <summary>
        /// Moves by an offset, not to a position, and then rebuilds the bounds.
        /// </summary>
        public void Move(float x, float y)
        {
            m_position.X += x;
            m_position.Y += y;
            CalculateBounds();
        }

        #endregion
    }
}
