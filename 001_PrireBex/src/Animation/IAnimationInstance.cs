/*
 * An empty internal class that holds no state and no behavior.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;

namespace PrireBex.Animation
{
    internal class IAnimationInstance
    {

    }
}
