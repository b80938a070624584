/*
 * Keeps a static list of damage modules and an optional scrolling-text module. Area damage walks
 * the registered modules, tests each one's parent entity bounding box against a circle or an X
 * range, and passes the damage and entity argument to that module's ApplyDamage. The text helpers
 * format a damage or repair number and post it through the text module when one is registered, and
 * otherwise do nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using PrireBex.Drawing;
using Microsoft.Xna.Framework.Graphics;
using PrireBex.Physics.Collisions;
using PrireBex.Game.Entities;

namespace PrireBex.Game.Damage
{
    public static class DamageFramework
    {
        private static List<DamageModule> ActiveModules = new List<DamageModule>();

        /// <summary>
        /// Register the module with the manager
        /// </summary>
        /// <param name="stm"></param>
        public static void RegisterTextModule(ScrollingTextModule stm)
        {
            // Replaces any module registered earlier; passing null turns the text helpers off.
            DamageTextModule = stm;
        }
        public static void DisplayDamageText(UInt16 damage, Vector2 position)
        {
            // Shows 25 as "-25" in red at the given position.
            if (DamageTextModule != null)
                DamageTextModule.PostText(String.Format("-{0}", damage), Color.Red, position);
        }

        public static void DisplayRepairText(UInt16 repair, Vector2 position)
        {
            if (DamageTextModule != null)
                DamageTextModule.PostText(String.Format("+{0}", repair), Color.LimeGreen, position);
        }

        /// <summary>
        /// Register the game module
        /// </summary>
        /// <param name="module"></param>
        public static void RegisterModule(DamageModule module)
        {
            // Duplicates are not rejected, so a module added twice is damaged twice per call.
            ActiveModules.Add(module);
        }

        /// <summary>
        /// Remove the game module from the manager
        /// </summary>
        /// <param name="module"></param>
        public static void UnRegisterModule(DamageModule module)
        {
            // Removes only the first matching entry; an unknown module is ignored.
            ActiveModules.Remove(module);
        }

        public static void ApplyRadiusDamage(UInt16 damage, Vector2 source, float radius, bool enableAttenuation, Entity e)
        {
            // Walks a copy: a module destroyed here may unregister (a trigger and the entities it
            // removes), which would shift the list and skip the next module.
            DamageModule[] modules = ActiveModules.ToArray();
            for (int i = 0; i < modules.Length; i++)
            {
                AABB box = modules[i].GetParentEntityBoundingBox();
                // Clamping the source into the box yields the box's nearest point, so the distance
                // is zero when the source lies inside it.
                Vector2 closestPoint = new Vector2(MathHelper.Clamp(source.X, box.Min.X, box.Max.X), MathHelper.Clamp(source.Y, box.Min.Y, box.Max.Y));
                float distance = Vector2.Distance(source, closestPoint);

                if (distance < radius)
                {
                    if (enableAttenuation)
                    {
                        // Example: damage 100, radius 10, distance 4 gives multiplier 0.6 and 60
                        // damage, rounded to the nearest whole number.
                        float multiplier = MathHelper.Clamp(1 - distance / radius, 0, 1);
                        modules[i].ApplyDamage((UInt16)Math.Round((damage * multiplier)), e);
                    }
                    else
                        modules[i].ApplyDamage(damage, e);
                }
            }
        }

        public static void ApplyDamageBetweenX(float minX, float maxX, UInt16 damage, Entity e)
        {
            for (int i = 0; i < ActiveModules.Count; i++)
            {
                AABB box = ActiveModules[i].GetParentEntityBoundingBox();
                
                // Inclusive overlap test: a box spanning X 5 to 15 is hit by the range 15 to 20,
                // and takes full damage with no attenuation.
                if (box.Max.X >= minX && box.Min.X <= maxX)
                {
                    ActiveModules[i].ApplyDamage(damage, e);
                }
            }
        }

        /// <summary>
        /// Null until RegisterTextModule sets it.
        /// </summary>
        public static ScrollingTextModule DamageTextModule { get; private set; }

    }
}
