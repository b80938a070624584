/*
 * Parameterless callback type that returns nothing.
 */
using Microsoft.Xna.Framework;

namespace PrireBex.Game
{
    public delegate void ButtonResponseDelegate();
}
