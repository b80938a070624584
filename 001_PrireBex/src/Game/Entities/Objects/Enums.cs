/*
 * Door states, plus door option bits 2, 4 and 8 that can be OR-ed together; no member uses 1.
 */
using PrireBex;

namespace PrireBex.Game.Entities.Objects
{
    public enum DoorState
    {
        Closed=0,
        Closing=1,
        Open=2,
        Openning=3
    }

    public enum DoorFlags
    {
        AutoClose = 2,
        TypeSpecific = 4,
        TeamSpecific = 8,
    }
}
