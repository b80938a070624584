using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Effects.Particles
{
    /// <summary>
    /// Piecewise-Linear property
    /// </summary>
    public class LinearProperty
    {
        public class Reader : ContentTypeReader<LinearProperty>
        {
            protected override LinearProperty Read(ContentReader input, LinearProperty existingInstance)
            {
                if (existingInstance == null) existingInstance = new LinearProperty();
                existingInstance.Values = input.ReadObject<List<Vector2>>();
                return existingInstance;
            }
        }

        public float BoundsUpper;
        public float BoundsLower;
        public List<Vector2> Values;
        public float BoundsSpan { get { return BoundsUpper - BoundsLower; } }

        public string Description;

        /// <summary>
        /// Constructor
        /// </summary>
        public LinearProperty() { }
        public LinearProperty(float value, string desc, float lower, float upper)
        {
            Values = new List<Vector2>();
            Values.Add(new Vector2(0, value));
            Description = desc;
            BoundsLower = lower;
            BoundsUpper = upper;
        }
        

        /// <summary>
        /// Get a linear value with variation
        /// </summary>
        /// <param name="values"></param>
        /// <param name="variations"></param>
        /// <param name="lerpLife"></param>
        /// <returns></returns>
        public static float GetLerpValueWithVariation(
            List<Vector2> values, List<Vector2> variations, float lerpLife)
        {
            return GetLerpValue(values, lerpLife) + 
                GetRandomVariationValue(GetLerpValue(variations, lerpLife));
        }

        /// <summary>
        /// Get a linear value
        /// </summary>
        /// <param name="values"></param>
        /// <param name="life"></param>
        /// <returns></returns>
        public static float GetLerpValue(List<Vector2> values, float life)
        {

            if (values == null || values.Count == 0)
            {
                //If we have no values, return zero
                return 0;
            }
            else if (values.Count == 1)
            {
                //Return the first value only (since we only have one)
                return values[0].Y;
            }
            else
            {
                //When we extend beyond the bounds, use the last one as the lerp factor
                if (life > values[values.Count - 1].X)
                {
                    life = values[values.Count - 1].X;
                }
                //Find the piecewise location and lerp
                for (int j = 0; j < values.Count - 1; j++)
                {
                    if (life <= values[j + 1].X || j == values.Count - 2)
                    {
                        return MathHelper.Lerp(
                            values[j].Y, values[j + 1].Y,
                            (life - values[j].X) / (values[j + 1].X - values[j].X));
                    }
                }
                throw new Exception("Error with the Lerp values request!");
            }
        }
        /// <summary>
        /// Get a random P value between the negative and positive half of the provided value
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        public static float GetRandomVariationValue(float value)
        {
            if (value == 0.0)
                return 0;

            //We don't want to accept negative numbers at the start for the bounds so use the inverse
            if (value < 0)
            {
                value = -value;
            }
            return (DreamRandom.Float(-value / 2, value / 2));
        }
    }
}
