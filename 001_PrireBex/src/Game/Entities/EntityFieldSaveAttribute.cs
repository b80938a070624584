/*
 * Attribute that may tag only properties and fields; DestructableRigidDecoration tags its stored
 * settings with it, setting LocalOnly to false each time.
 */
using System;
using System.Xml.Serialization;

using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Content;

using PrireBex.Game.Entities;
using PrireBex.Game.Damage;

namespace PrireBex.Game.Entities
{
    [AttributeUsageAttribute(AttributeTargets.Property | AttributeTargets.Field)]
    public class EntityFieldSaveAttribute : System.Attribute
    {
        public bool LocalOnly = false;
    }

}
