/*
 * Three game types numbered from 1, so no member has the default value 0.
 */
using PrireBex;
using PrireBex.Game;
using Microsoft.Xna.Framework;

namespace RabidGophers
{
    enum RabidGophersGameType
    {
        GopherWack = 1,
        GopherBombs = 2,
        GopherSnipe = 3
    }
}
