/*
 * Four status values for a best-times network share, from Idle through Receiving.
 */
using Microsoft.Xna.Framework.Net;

namespace RabidGophers
{
    enum BestTimesNetworkShareStatus
    {
        Idle,
        Connecting,
        Sharing,
        Receiving
    }
}
